/*
 * Shows one clan's details and its member list, and lets the player join, leave, promote, demote,
 * kick, scout or donate to members. The host dialog calls init once, then updateData each time the
 * tab opens; updateData puts the tab into its loading state and starts a short timer that calls
 * finishFadeIn, which sends RequestClanInfo. onClanAnswer parses the reply, sorts the members,
 * works out the join flags and then fills the header through updateTopInfo and the rows through
 * updatePlayerListInfo. The join flags and _myRole are shared with the click handlers, and most
 * handlers mark the dialog as requesting and call forceUpdate on success.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;
using TMPro;
using Prot2D.Game;
using SimpleJSON;

public class GUIClanInfoTab : MonoBehaviour
{
    private const int LEADER_BOARD_CAPACITY = 100;

    private GUIClanDialog _clanDialog;

    private Image _clanHonorImage;
    private Image _clanIconBg;
    private Image _clanIconSymbol;
    private TextMeshProUGUI _clanTagAndName;
    private TextMeshProUGUI _honorAmountText;
    private TextMeshProUGUI _totalCrownsText;
    private TextMeshProUGUI _countryText;
    private TextMeshProUGUI _crownsReqText;
    private TextMeshProUGUI _numMembersText;
    private TextMeshProUGUI _clanTypeText;
    private TextMeshProUGUI _descriptionText;
    private GameObject _clanSettingsButton;
    private GameObject _clanJoinButton;
    private GameObject _clanLeaveButton;
    /// <summary>
    /// Row components found under the scroll content; the number of rows is fixed by the scene
    /// hierarchy, not by the member count.
    /// </summary>
    private List<GUIClanUserInfo> _allUserInfo;
    private UIInfiniteScroll _scroll;
    private GameObject _data;
    private GameObject _botData;

    private GUIPlayerInfoMenu _playerInfoMenu;

    /// <summary>
    /// Id of the clan to show; set through setClanIdRequesting, cleared by hide, and replaced with
    /// the player's own clan id by updateData when empty.
    /// </summary>
    private string _clanIdRequesting;

    private ClanInfo _clanInfo;
    private Countries _countries;
    private List<ClanInfo.ClanMemberInfo> _clanMembers;
    private ClanRoleModel _myRole;
    /// <summary>
    /// Member picked in clickInKickOut, kept across the confirmation dialog so confirmKickOut and
    /// onAnswerKickOut act on the same member.
    /// </summary>
    private ClanInfo.ClanMemberInfo _clanMemberTemp;
    /// <summary>
    /// Seconds updateData waits before finishFadeIn sends the request.
    /// </summary>
    private float _delay = 0.2f;
    /// <summary>
    /// The four join flags are set in onClanAnswer; updateTopInfo uses them to grey the Join button
    /// and clickInJoinClan uses them to pick the refusal message.
    /// </summary>
    private bool _hasClan;
    private bool _enoughCrowns;
    private bool _clanFull;
    private bool _clanClosed;

    /// <summary>
    /// Row chosen for promotion to role 4, kept until the confirmation dialog is accepted.
    /// </summary>
    private GUIClanUserInfo _userInfoToPromote;

    /// <summary>
    /// Refreshed in updateData and compared in updateUserInfo to mark the player's own row.
    /// </summary>
    private string _myId;

    /// <summary>
    /// Must run before any other method. Each transform.Find path must match the prefab hierarchy,
    /// or the following GetComponent call fails on a null result.
    /// </summary>
    public void init(GUIClanDialog clanDialog)
    {
        _clanDialog = clanDialog;

        _clanTagAndName = transform.Find("Top/Data/ClanName").GetComponent<TextMeshProUGUI>();
        _clanHonorImage = transform.Find("Top/Data/ClanIcon/ClanHonorIcon").GetComponent<Image>();
        _clanIconBg = transform.Find("Top/Data/ClanIcon/ClanIconBackground").GetComponent<Image>();
        _clanIconSymbol = transform.Find("Top/Data/ClanIcon/ClanIconSymbol").GetComponent<Image>();
        _honorAmountText = transform.Find("Top/Data/Rank/Honor/HonorAmount").GetComponent<TextMeshProUGUI>();
        _totalCrownsText = transform.Find("Top/Data/Rank/Crowns/CrownsAmount").GetComponent<TextMeshProUGUI>();
        _countryText = transform.Find("Top/Data/Rank/Country/CountryAmount").GetComponent<TextMeshProUGUI>();
        _crownsReqText = transform.Find("Top/Data/Rank/CrownsReq/CrownsReqAmount").GetComponent<TextMeshProUGUI>();
        _numMembersText = transform.Find("Top/Data/Rank/Members/MembersAmount").GetComponent<TextMeshProUGUI>();
        _clanTypeText = transform.Find("Top/Data/Rank/ClanType/ClanTypeAmount").GetComponent<TextMeshProUGUI>();
        _descriptionText = transform.Find("Top/Data/DescAndButtons/Description").GetComponent<TextMeshProUGUI>();
        _clanSettingsButton = transform.Find("Top/Data/DescAndButtons/ClanSettingButton").gameObject;
        _clanJoinButton = transform.Find("Top/Data/DescAndButtons/JoinButton").gameObject;
        _clanLeaveButton = transform.Find("Top/Data/DescAndButtons/LeaveButton").gameObject;
        _scroll = transform.Find("Bot/Scroll").GetComponent<UIInfiniteScroll>();

        _playerInfoMenu = transform.Find("Bot/PlayerInfoMenu").GetComponent<GUIPlayerInfoMenu>();
        _playerInfoMenu.init(this);

        _data = transform.Find("Top/Data").gameObject;
        _botData = transform.Find("Bot").gameObject;

        _countries = new Countries();

        initClanUserInfo();
    }

    /// <summary>
    /// Collects every child of the scroll content in sibling order and calls init on each. Every
    /// child must carry a GUIClanUserInfo, or t is null and t.init throws.
    /// </summary>
    public void initClanUserInfo()
    {
        _allUserInfo = new List<GUIClanUserInfo>();
        GUIClanUserInfo t;
        foreach (Transform child in _scroll.content.transform)
        {
            t = child.GetComponent<GUIClanUserInfo>();
            t.init();
            _allUserInfo.Add(t);
        }
    }

    /// <summary>
    /// Used when the window is shown again or after a new player join or other.
    /// </summary>
    public void updateData()
    {
        // Refreshed before the request so the own-row check in updateUserInfo matches the current
        // player.
        _myId = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        setLoading(true);
        // With no clan chosen, the tab falls back to the player's own clan.
        if (string.IsNullOrEmpty(_clanIdRequesting))
        {
            _clanIdRequesting = Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo().id;
        }

        // The request is deferred by _delay through a one-shot timer with a fresh id, so it is
        // sent from finishFadeIn.
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delay, new InvokeTimeFinish(finishFadeIn));
    }

    private void finishFadeIn()
    {
        // Checked again because the fallback in updateData may still leave the id empty.
        if (!string.IsNullOrEmpty(_clanIdRequesting))
        {
            Client.sendCmd(CMD.RequestClanInfo, onClanAnswer, _clanIdRequesting);
        }
        else
        {
            Debug.LogError("not clan id setted");
        }
    }

    private void onClanAnswer(ClientAction clientAction)
    {
        if (clientAction.success())
        {
            setLoading(false);

            // The response body is JSON, and the clan object sits under the key "c".
            JSONNode node = JSONNode.Parse(clientAction.Response.Result);

            // An empty or unparsable reply counts as "clan not found": the dialog's requested id
            // is cleared, the search view opens, and a failure message is shown.
            if (node == null || node.Count == 0)
            {
                _clanDialog.setClanIdToRequest(string.Empty);
                _clanDialog.clickSearchClan(true);

                SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_REQUEST_FAILED, Color.red);
                return;
            }

            _clanInfo = new ClanInfo(node["c"]);

            // When the fetched clan is the player's own, the fresh data replaces the stored copy.
            if (Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan())
            {
                if (_clanInfo.id == Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo().id)
                {
                    Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().setClanInfo(_clanInfo);
                }
            }

            _clanMembers = _clanInfo.members;
            // _clanMembers is the same list object as _clanInfo.members, so sorting here also
            // reorders what isInClan and updateUserInfo read.
            _clanMembers.Sort(sortByRoleAndCrown);

            _hasClan = Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan();
            _enoughCrowns = _clanInfo.reqCrowns <= Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
            // Full when the member count reaches the CLAN_MAX_MEMBERS global; for example, a limit
            // of 50 with 50 members gives true.
            _clanFull = _clanInfo.numMembers >= BaseModel<GlobalsModel>.FindByName("CLAN_MAX_MEMBERS").NumberValue;
            _clanClosed = _clanInfo.type == ClanInfo.EClanType.Closed;

            // The flags above must be set first, because updateTopInfo reads them to colour the
            // Join button.
            updateTopInfo();
            updatePlayerListInfo();
        }
        else
        {
            setLoading(false);
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_REQUEST_FAILED, Color.red);
        }
    }

    /// <summary>
    /// Comparer for List.Sort that puts a higher role first and then more crowns. For example,
    /// (role 4, 10), (1, 300) and (1, 200) sort in that order. Ties return 0, and List.Sort is not
    /// stable, so tied members may come out in any order.
    /// </summary>
    private int sortByRoleAndCrown(ClanInfo.ClanMemberInfo u1, ClanInfo.ClanMemberInfo u2)
    {
        if (u1.role > u2.role)
        {
            return -1;
        }
        else if (u1.role < u2.role)
        {
            return 1;
        }
        else
        {
            if (u1.crowns > u2.crowns)
            {
                return -1;
            }
            else if (u1.crowns < u2.crowns)
            {
                return 1;
            }
            else
            {
                return 0;
            }
        }
    }

    /// <summary>
    /// Fills the clan header and decides which of the Settings, Join and Leave buttons are visible
    /// and how they are tinted.
    /// </summary>
    private void updateTopInfo()
    {
        // A null honor model hides the badge entirely.
        ClanHonorModel honor = ClanHonorModel.getHonorModel(_clanInfo.honor);
        if (honor != null)
        {
            _clanHonorImage.gameObject.SetActive(true);
            _clanHonorImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(honor.LevelBadgeExportName);
            _clanHonorImage.SetNativeSize();
            // Each icon is drawn at twice its sprite's native size.
            _clanHonorImage.rectTransform.sizeDelta *= 2;
            // Offsets the badge vertically by OffsetY times the badge's world y scale divided by
            // its parent's local y scale; for example, OffsetY 10, lossy scale 0.5 and parent
            // scale 1 give y = 5.
            _clanHonorImage.transform.localPosition = Vector3.up * honor.OffsetY * _clanHonorImage.transform.lossyScale.y / _clanHonorImage.transform.parent.localScale.y;

        }
        else
        {
            _clanHonorImage.gameObject.SetActive(false);
        }

        _clanIconBg.color = ClanFlagModel.getColor(_clanInfo.iconBannerColor);
        _clanIconBg.SetNativeSize();
        _clanIconBg.rectTransform.sizeDelta *= 2;
        _clanIconSymbol.sprite = ClanFlagModel.getIconUI(_clanInfo.iconSymbol);
        _clanIconSymbol.color = ClanFlagModel.getColor(_clanInfo.iconSymbolColor);
        _clanIconSymbol.SetNativeSize();
        _clanIconSymbol.rectTransform.sizeDelta *= 2;

        // Tag in a rich-text colour tag, then the name, for example "[ABC] Name".
        _clanTagAndName.text = "<color=#CB95FFFF>[" + _clanInfo.tag + "]</color> " + _clanInfo.name;
        _honorAmountText.text = _clanInfo.honor.ToString();
        _totalCrownsText.text = _clanInfo.crowns.ToString();
        _countryText.text = _countries.getCountries()[_clanInfo.country];
        _crownsReqText.text = _clanInfo.reqCrowns.ToString();
        int numMembers = BaseModel<GlobalsModel>.FindByName("CLAN_MAX_MEMBERS").NumberValue;
        // Shown as count over limit, for example "12/50".
        _numMembersText.text = _clanInfo.numMembers.ToString() + "/" + numMembers;
        _clanTypeText.text = ClanInfo.EClanTypeToString(_clanInfo.type);

        _descriptionText.text = _clanInfo.description;

        string myId = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        int myRoleId;
        // Membership is decided by scanning the fetched member list for the player's id.
        if (isInClan(myId, _clanInfo.members, out myRoleId))
        {
            _myRole = ClanRoleModel.getRoleByID(myRoleId);
            if (!_clanLeaveButton.activeSelf)
            {
                _clanLeaveButton.SetActive(true);
            }
            // Role 4 with other members present gets a grey Leave button, matching the refusal in
            // clickInLeaveClan; the button still stays active.
            if (_clanInfo.numMembers > 1 && myRoleId == 4)
            {
                _clanLeaveButton.GetComponent<Image>().color = Color.grey;
            }
            else
            {
                _clanLeaveButton.GetComponent<Image>().color = Color.white;
            }
            if (_clanJoinButton.activeSelf)
            {
                _clanJoinButton.SetActive(false);
            }

            // The Settings button follows the role's CanModifySettings flag.
            if (_myRole.CanModifySettings)
            {
                if (!_clanSettingsButton.activeSelf)
                {
                    _clanSettingsButton.SetActive(true);
                }
            }
            else
            {
                if (_clanSettingsButton.activeSelf)
                {
                    _clanSettingsButton.SetActive(false);
                }
            }
        }
        else
        {
            // Non-members have a null _myRole, which clickInLeaveClan and the player info menu
            // receive as is.
            _myRole = null;
            if (_clanSettingsButton.activeSelf)
            {
                _clanSettingsButton.SetActive(false);
            }
            if (_clanLeaveButton.activeSelf)
            {
                _clanLeaveButton.SetActive(false);
            }
            if (!_clanJoinButton.activeSelf)
            {
                _clanJoinButton.SetActive(true);
            }
            // The Join button stays visible but greyed when any flag blocks joining; clicking it
            // then shows the reason.
            if (_hasClan || !_enoughCrowns || _clanFull || _clanClosed)
            {
                _clanJoinButton.GetComponent<Image>().color = Color.gray;
            }
            else
            {
                _clanJoinButton.GetComponent<Image>().color = Color.white;
            }
        }
    }

    /// <summary>
    /// Scans from the end of the list and returns the first match's role; role is -1 when the id is
    /// absent.
    /// </summary>
    private bool isInClan(string playerId, List<ClanInfo.ClanMemberInfo> members, out int role)
    {
        role = -1;
        for (int i = members.Count - 1; i >= 0; i--)
        {
            if (members[i].id == playerId)
            {
                role = members[i].role;
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Activates and fills one row per member, up to the pool size, and hides the rest. It then
    /// tells the scroll the element count (from + 1 equals the member count, so 0 members gives 0)
    /// and scrolls back to the top.
    /// </summary>
    private void updatePlayerListInfo()
    {
        for (int i = 0; i < _allUserInfo.Count; i++)
        {
            if (i < _clanMembers.Count)
            {
                if (!_allUserInfo[i].gameObject.activeSelf)
                {
                    _allUserInfo[i].gameObject.SetActive(true);
                }
                updateUserInfo(_allUserInfo[i].gameObject, i);
            }
            else
            {
                if (_allUserInfo[i].gameObject.activeSelf)
                {
                    _allUserInfo[i].gameObject.SetActive(false);
                }
            }
        }

        int from = _clanMembers.Count - 1;

        _scroll.SetNumElements(from + 1);

        _scroll.moveTop(Vector2.zero);
    }

    /// <summary>
    /// Fills one row from the member at posData. The rank shown is posData + 1, so the first sorted
    /// member gets 1, and the last argument marks the player's own row. An index past the list end
    /// hides the row.
    /// </summary>
    public void updateUserInfo(GameObject userInfo, int posData)
    {
        if (_clanInfo.members.Count > posData)
        {
            if (!userInfo.gameObject.activeSelf)
            {
                userInfo.gameObject.SetActive(true);
            }
            userInfo.GetComponent<GUIClanUserInfo>().updateData(this, _clanInfo.members[posData], posData + 1, _myId == _clanInfo.members[posData].id);
        }
        else
        {
            if (userInfo.gameObject.activeSelf)
            {
                userInfo.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// Hide the dialog.
    /// </summary>
    public void hide()
    {
        // Clearing _clanIdRequesting makes the next updateData fall back to the player's own clan.
        SingletonMono<BothGUIManager>.Instance.getLoading().hide();
        _playerInfoMenu.hide();
        _clanIdRequesting = string.Empty;
        gameObject.SetActive(false);
    }

    public void onDisable()
    {
        // Resets the vertical position to 1.
        _scroll.verticalNormalizedPosition = 1;
    }

    public void clickInBack()
    {
        hide();
    }

    public void clickInClanSettings()
    {
        _clanDialog.clickInClanSettings();
    }

    /// <summary>
    /// Uses the same condition that greys the Join button. Only one message is shown, checked in
    /// this order: already in a clan, not enough crowns, full, closed. A clan that is both full and
    /// closed therefore reports full.
    /// </summary>
    public void clickInJoinClan()
    {
        if (_hasClan || !_enoughCrowns || _clanFull || _clanClosed)
        {
            if (_hasClan)
            {
                SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_LEAVE_CLAN_FIRST, Color.red);
            }
            else if (!_enoughCrowns)
            {
                SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_CLAN_NOT_ENOUGH_CROWN, Color.red);
            }
            else if (_clanFull)
            {
                SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_MESSAGE_CLAN_FULL, Color.red);
            }
            else if (_clanClosed)
            {
                SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_MESSAGE_CLAN_CLOSED, Color.red);
            }
            return;
        }

        // Nothing is sent while the dialog already has a request in flight; setRequesting(true)
        // below raises that flag, and onJoinClan lowers it.
        if (_clanDialog.isRequesting())
        {
            return;
        }

        setLoading(true);
        // Sends the clan id with the player's id, name, crowns, honor and level, each as a string.
        Client.sendCmd(CMD.JoinClan, onJoinClan, _clanInfo.id, Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName(),
        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns().ToString(), Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getHonor().ToString(),
        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel().ToString());

        _clanDialog.setRequesting(true);
    }

    /// <summary>
    /// On success, stores the shown clan as the player's clan, refreshes the experience counter,
    /// forces the dialog to update, confirms with a message and opens the clan chat. The loading
    /// state is lifted here only on failure, and the requesting flag is cleared in both cases.
    /// </summary>
    private void onJoinClan(ClientAction cl)
    {
        if (cl.success())
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().setClanInfo(_clanInfo);

            GameObject.Find("ExpCounter").GetComponent<PlayerExpCounter>().updateData(SingletonMono<SceneManager>.Instance.getCurScene());
            _clanDialog.forceUpdate();
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_JOIN, Color.white, "<current>", _clanInfo.name);

            SingletonMono<GUIManager>.Instance.getChat().specialMsgJoinToClan();
            SingletonMono<GUIManager>.Instance.getChat().openHalf(false);
            SingletonMono<GUIManager>.Instance.getChat().clickInClanChat(false);
        }
        else
        {
            setLoading(false);
        }
        _clanDialog.setRequesting(false);
    }

    public void clickInLeaveClan()
    {
        // Role 4 may leave only when the clan has a single member.
        if (_clanInfo.numMembers > 1 && _myRole != null && _myRole.RoleID == 4)
        {
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_LEADER_LEAVE_MESSAGE, Color.red);
            return;
        }
        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.headerText = TID.TID_LEAVE_CLAN_CONFIRMATION_HEADER;
        info.mainText = TID.TID_LEAVE_CLAN_CONFIRMATION;
        // The leave request is sent only if the confirmation is accepted.
        info.acceptMethod = leaveClanConfirmation;
        info.oneButton = false;
        SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
    }

    private void leaveClanConfirmation()
    {
        // The leaving flag stays raised while the request is out, and onLeaveClan lowers it
        // whatever the outcome.
        Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().setLeavingClan(true);
        _clanDialog.showLoading(true);
        string myId = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        Client.sendCmd(CMD.LeaveClan, onLeaveClan, _clanInfo.id, myId);

        _clanDialog.setRequesting(true);

        _playerInfoMenu.hide();
    }

    /// <summary>
    /// On success, posts the chat notice, clears the stored clan info and refreshes the counter and
    /// dialog. The requesting flag, the leaving flag and the loading state are reset on every
    /// answer.
    /// </summary>
    private void onLeaveClan(ClientAction cl)
    {
        if (cl.success())
        {
            SingletonMono<GUIManager>.Instance.getChat().specialMsgLeftToClan();

            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_LEAVE, Color.white, "<current>", _clanInfo.name);
            Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().setClanInfo(null);

            GameObject.Find("ExpCounter").GetComponent<PlayerExpCounter>().updateData(SingletonMono<SceneManager>.Instance.getCurScene());
            _clanDialog.forceUpdate();
        }
        _clanDialog.setRequesting(false);
        Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().setLeavingClan(false);
        _clanDialog.showLoading(false);
    }

    /// <summary>
    /// Ignored during a scene transition. Otherwise it clears the dialog's requested clan and loads
    /// the member's base in Scout mode.
    /// </summary>
    public void clickInScout(GUIClanUserInfo userInfo)
    {
        if (SingletonMono<SceneManager>.Instance.getTransition().isTransitionOn())
        {
            return;
        }

        _playerInfoMenu.hide();

        _clanDialog.setClanIdToRequest(string.Empty);

        SingletonMono<SceneManager>.Instance.loadScene(new BattleMapScene(userInfo.getUserInfo().id, EScene.Scout));
    }

    /// <summary>
    /// Hides the global loading indicator and every panel of the clan dialog.
    /// </summary>
    private void onSuccessfulMoveTo(Point point)
    {
        SingletonMono<BothGUIManager>.Instance.getLoading().hide();
        _clanDialog.hideAll();
    }

    /// <summary>
    /// The donate dialog is opened only when it exists, with the member's name and id; the player
    /// menu closes either way.
    /// </summary>
    public void clickInDonate(GUIClanUserInfo userInfo)
    {
        GUIDialogContent troopDonateDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.DonateTroopDialog);
        if (troopDonateDialog != null)
        {
            troopDonateDialog.GetComponent<GUIDonateTroopDialog>().setPlayerNameAndIdToRequest(userInfo.getUserInfo().name, userInfo.getUserInfo().id);
            SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.DonateTroopDialog);
        }
        _playerInfoMenu.hide();
    }

    /// <summary>
    /// The target role is the current role plus one; for example, role 2 becomes 3 if canPromote
    /// allows it. Reaching role 4 goes through a confirmation dialog instead. confirmChangeLeader
    /// reads _userInfoToPromote, so the field must be set before the dialog is accepted.
    /// </summary>
    public void clickInPromote(GUIClanUserInfo userInfo)
    {
        _playerInfoMenu.hide();
        int nextRole = userInfo.getUserInfo().role + 1;

        if (nextRole == 4)
        {
            replaceLeaderConfirmation();
            _userInfoToPromote = userInfo;
        }
        else
        {
            if (_clanInfo.canPromote(nextRole))
            {
                SingletonMono<GUIManager>.Instance.getChat().specialMsgPromotedClan(userInfo.getUserInfo().name, nextRole);

                // The command is sent without a callback, and the row's role is updated locally
                // right away instead of after the answer.
                Client.sendCmd(CMD.ChangeClanRole, _clanInfo.id, userInfo.getUserInfo().id, nextRole.ToString());
                userInfo.updateRole(nextRole);
                SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_PROMOTE, Color.white, "<current>", userInfo.getUserInfo().name, "<count>",
                 ClanRoleModel.getRoleByID(nextRole).Name);
            }
            else
            {
                SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_REACH_MAX_THIS_ROLE, Color.white);
            }
        }
    }

    private void replaceLeaderConfirmation()
    {
        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.headerText = TID.TID_CONFIRMATION_PROMOTE_LEADER_HEADER;
        info.mainText = TID.TID_CONFIRMATION_PROMOTE_LEADER_MAIN;
        info.oneButton = false;
        info.acceptMethod = confirmChangeLeader;
        SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
    }

    /// <summary>
    /// Sends two role changes without waiting for answers: the chosen member to role 4 and the
    /// current player to role 3. Then it forces the dialog to update.
    /// </summary>
    private void confirmChangeLeader()
    {
        SingletonMono<GUIManager>.Instance.getChat().specialMsgPromotedClan(_userInfoToPromote.getUserInfo().name, 4);

        Client.sendCmd(CMD.ChangeClanRole, _clanInfo.id, _userInfoToPromote.getUserInfo().id, 4.ToString());
        string myId = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        Client.sendCmd(CMD.ChangeClanRole, _clanInfo.id, myId, 3.ToString());

        _clanDialog.forceUpdate();

        SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_PROMOTE, Color.white, "<current>", _userInfoToPromote.getUserInfo().name, "<count>",
                 ClanRoleModel.getRoleByID(4).Name);
    }

    /// <summary>
    /// Starts one role below the current one and steps further down while canPromote rejects the
    /// candidate. The guard is decremented only on a rejection and allows at most five extra steps;
    /// for example, role 3 gives 2, and if 2 is rejected and 1 accepted, the result is 1.
    /// </summary>
    public void clickInDemote(GUIClanUserInfo userInfo)
    {
        _playerInfoMenu.hide();
        int nextRole = userInfo.getUserInfo().role - 1;
        int guard = 4;

        while (!_clanInfo.canPromote(nextRole) && guard-- >= 0)
        {
            nextRole--;
        }
        SingletonMono<GUIManager>.Instance.getChat().specialMsgDemotedClan(userInfo.getUserInfo().name, nextRole);

        Client.sendCmd(CMD.ChangeClanRole, _clanInfo.id, userInfo.getUserInfo().id, nextRole.ToString());
        userInfo.updateRole(nextRole);

        SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_DEMOTE, Color.white, "<current>", userInfo.getUserInfo().name, "<count>",
         ClanRoleModel.getRoleByID(nextRole).Name);
    }

    /// <summary>
    /// Stores the member and asks for confirmation; confirmKickOut does the work.
    /// </summary>
    public void clickInKickOut(GUIClanUserInfo userInfo)
    {
        _clanMemberTemp = userInfo.getUserInfo();
        _playerInfoMenu.hide();

        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.headerText = TID.TID_KICK_OUT_CLAN_CONFIRMATION_HEADER;
        info.mainText = TID.TID_KICK_OUT_CLAN_CONFIRMATION;
        info.oneButton = false;
        info.acceptMethod = confirmKickOut;
        SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
    }

    /// <summary>
    /// Kicking reuses the LeaveClan command with the member's id in place of the player's own.
    /// </summary>
    public void confirmKickOut()
    {
        Client.sendCmd(CMD.LeaveClan, onAnswerKickOut, _clanInfo.id, _clanMemberTemp.id);

        _clanDialog.setRequesting(true);

        _playerInfoMenu.hide();
    }

    /// <summary>
    /// On success, announces the kick in chat and in a message and refreshes the dialog. The
    /// requesting flag is cleared on every answer.
    /// </summary>
    private void onAnswerKickOut(ClientAction cl)
    {
        if (cl.success())
        {
            SingletonMono<GUIManager>.Instance.getChat().specialMsgKickOutClan(_clanMemberTemp.name);
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_CLAN_CONFIRMATION_KICK, Color.white, "<current>", _clanMemberTemp.name);

            _clanDialog.forceUpdate();
        }
        _clanDialog.setRequesting(false);
    }

    /// <summary>
    /// Closes the player menu when the vertical scroll speed exceeds 1 in either direction, unless
    /// the menu is already closing.
    /// </summary>
    public void onScrollMove(Vector2 scroll)
    {
        if (_scroll.velocity.y < -1 || _scroll.velocity.y > 1)
        {
            if (_playerInfoMenu.isVisible() && !_playerInfoMenu.isHidding())
            {
                _playerInfoMenu.hide();
            }
        }
    }

    /// <summary>
    /// Clicking the player's own row does nothing; other rows open the menu with _myRole, which is
    /// null for non-members.
    /// </summary>
    public void clickInClanUserInfo(GUIClanUserInfo infoUser)
    {
        if (infoUser.getUserInfo().id == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID())
        {
            return;
        }
        _playerInfoMenu.show();
        _playerInfoMenu.updateData(_myRole, infoUser);
    }

    /// <summary>
    /// Takes effect on the next updateData.
    /// </summary>
    public void setClanIdRequesting(string clanId)
    {
        _clanIdRequesting = clanId;
    }

    /// <summary>
    /// True disables the Join button, hides the header and list panels and shows the dialog's
    /// loading indicator; false reverses each of these. The player menu is closed in both cases.
    /// </summary>
    private void setLoading(bool loading)
    {
        if (loading)
        {
            _clanJoinButton.GetComponent<UIButton>().interactable = false;
            _playerInfoMenu.hide();
            _data.SetActive(false);
            _clanDialog.showLoading(true);
            _botData.SetActive(false);
        }
        else
        {
            _clanJoinButton.GetComponent<UIButton>().interactable = true;
            _playerInfoMenu.hide();
            _data.SetActive(true);
            _clanDialog.showLoading(false);
            _botData.SetActive(true);
        }
    }

    /// <summary>
    /// Returns the last fetched clan, or null before the first successful answer.
    /// </summary>
    public ClanInfo getClanInfo()
    {
        return _clanInfo;
    }
}
