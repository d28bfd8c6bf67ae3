/*
 * Shows the crown leaderboard tab: the local player's rank, a live countdown to the end of the
 * current season, last season's top three, and a scrollable list of ranked players with a pop-up
 * menu for scouting or viewing a clan. The LeaderBoard object is created once the battle map scene
 * is available. updateData issues a request, and after a short delay either handles the reply at
 * once or waits for OnReqArrived. Rendering then fills the header, the pooled list rows and the
 * player's own row. The selected row index and entry are shared state between the row click and
 * the menu buttons.
 */
using System;
using System.Collections.Generic;
using Cocos2D;
using Prot2D.LeaderBoard;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
public class GUIRankTabTopPlayers : MonoBehaviour
{
    private const int LEADER_BOARD_CAPACITY = 100;

    public GameObject RegisterPrefabRef;
    public LoadingImg _loadingImage;

    TextMeshProUGUI _rankText;
    TextMeshProUGUI _unRankText;
    GameObject _rankImage;
    TextMeshProUGUI _currSeasonRemainingTime;
    TextMeshProUGUI _currSeasonEndTime;
    TextMeshProUGUI _lastSeasonEndTime;
    TextMeshProUGUI _topPlayer01Name;
    TextMeshProUGUI _topPlayer02Name;
    TextMeshProUGUI _topPlayer03Name;
    TextMeshProUGUI _topPlayer01Rank;
    TextMeshProUGUI _topPlayer02Rank;
    TextMeshProUGUI _topPlayer03Rank;
    List<GUIRankPlayerInfo> _allRankInfo;
    CanvasGroup _leaderBoardMenu;
    LBEntry _playerSelected;
    Transform _list;
    ScrollRect _scroll;
    LeaderBoard _leaderBoard = null;
    LBEntry[] _listPlayers = null;
    /// <summary>
    /// Set by clickInViewClan and cleared on each new row selection, so a second menu action is
    /// ignored until another row is clicked.
    /// </summary>
    bool _clickInBubble = false;
    GUIRankDialog _rankDialog;
    GameObject _data;
    LoadingImg _noData;
    GameObject _botData;
    float _leaderBoardMenuAnimationTime = 0.2f;
    GUIRankPlayerInfo _playerRankInfo;
    /// <summary>
    /// Seconds to wait after requesting before checking whether the reply has arrived.
    /// </summary>
    float _delay = 0.2f;
    /// <summary>
    /// Index into _listPlayers of the selected row; -1 means nothing is selected, and Scout returns
    /// early in that case.
    /// </summary>
    int _registerClick = -1;
    public void init(GUIRankDialog parent)
    {
        _rankDialog = parent;

        _rankText = transform.Find("Top/Data/MyRank/RankText").GetComponent<TextMeshProUGUI>();
        _rankImage = transform.Find("Top/Data/MyRank/RankText/RewardImage").gameObject;
        _currSeasonEndTime = transform.Find("Top/Data/MyRank/CurrentSeasonEndTimeText").GetComponent<TextMeshProUGUI>();    // Day
        _currSeasonRemainingTime = transform.Find("Top/Data/MyRank/CurrentSeasonRemainingTimeText").GetComponent<TextMeshProUGUI>(); // Hour / Min / Seg
        _lastSeasonEndTime = transform.Find("Top/Data/LastWeek/LastSeasonTimeText").GetComponent<TextMeshProUGUI>();
        _topPlayer01Name = transform.Find("Top/Data/LastWeek/Player01NameText").GetComponent<TextMeshProUGUI>();
        _topPlayer02Name = transform.Find("Top/Data/LastWeek/Player02NameText").GetComponent<TextMeshProUGUI>();
        _topPlayer03Name = transform.Find("Top/Data/LastWeek/Player03NameText").GetComponent<TextMeshProUGUI>();
        _topPlayer01Rank = transform.Find("Top/Data/LastWeek/Player01RankText").GetComponent<TextMeshProUGUI>();
        _topPlayer02Rank = transform.Find("Top/Data/LastWeek/Player02RankText").GetComponent<TextMeshProUGUI>();
        _topPlayer03Rank = transform.Find("Top/Data/LastWeek/Player03RankText").GetComponent<TextMeshProUGUI>();

        _list = transform.Find("Bot/Scroll/Content");
        _data = transform.Find("Top/Data").gameObject;
        _noData = transform.Find("Top/NoData").GetComponent<LoadingImg>();
        _botData = transform.Find("Bot").gameObject;
        _scroll = transform.Find("Bot/Scroll").GetComponent<ScrollRect>();
        // Any scroll movement closes the row menu, which is positioned on a row and would
        // otherwise drift away from it.
        _scroll.onValueChanged.AddListener((Vector2 a) =>
        {
            OnScroll();
        });

        // While the game is still starting, leaderboard creation waits for the battle map load
        // event; otherwise the current scene is passed in directly.
        if (SingletonMono<SceneManager>.Instance.isStartingTheGame())
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += this.battleMapLoaded;
        else
            battleMapLoaded(SingletonMono<SceneManager>.Instance.getCurScene());

        _leaderBoardMenu = transform.Find("Bot/LeaderBoardMenu").GetComponent<CanvasGroup>();

        _playerRankInfo = transform.Find("Bot/PlayerRankInfo").GetComponent<GUIRankPlayerInfo>();
        _playerRankInfo.init();

    }

    private void battleMapLoaded(GameScene gameScene)
    {
        // Unsubscribes itself, so the handler runs once per subscription whether it was reached
        // through the event or called directly.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;
        // Holds at most 100 entries.
        _leaderBoard = new LeaderBoard(LEADER_BOARD_CAPACITY);
        generateRankInfo();
    }

    public void generateRankInfo()
    {
    }

    public void updateData()
    {
        // Resets to the loading state: header data and the list are hidden and the NoData
        // placeholder animates until leaderboardUpdated swaps them back.
        if (_leaderBoardMenu.gameObject.activeSelf)
            _leaderBoardMenu.gameObject.SetActive(false);

        _data.SetActive(false);
        _noData.gameObject.SetActive(true);
        _noData.show();
        _botData.SetActive(false);

        // Covers the case where updateData runs before the battle map load event has fired.
        if (_leaderBoard == null)
            battleMapLoaded(SingletonMono<SceneManager>.Instance.getCurScene());

        _leaderBoard.reqLeaderBoard();
        // finishFadeIn runs once, after _delay seconds, so the reply is never handled before the
        // loading state has been shown.
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delay, finishFadeIn, 0.2f, 1);


        _loadingImage.show();
    }

    private void finishFadeIn()
    {
        if (_leaderBoard.doesReqArrived())
            leaderboardUpdated();
        else
        {
            // Removing before adding keeps at most one leaderboardUpdated subscription from this
            // path, even when updateData is called repeatedly before a reply arrives.
            _leaderBoard.OnReqArrived -= leaderboardUpdated;
            _leaderBoard.OnReqArrived += leaderboardUpdated;
        }
    }

    private void leaderboardUpdated()
    {
        _loadingImage.hide();
        // Loads the arrived data synchronously before the header, list and own row are read from
        // _leaderBoard.
        _leaderBoard.loadLeaderBoardSync();
        _data.SetActive(true);
        _noData.hide();
        _noData.gameObject.SetActive(false);
        _botData.SetActive(true);

        updateTopInfo();
        updateRankInfo();
        updatePlayerRankInfo();
    }

    private void updateRankInfo()
    {
        // Rows are pooled: existing children of the content are reused and new prefab instances
        // are added only past the pooled count. For example, 3 children and 5 entries reuse rows 0
        // to 2 and create 2 more, while 5 children and 3 entries reuse 0 to 2 and hide 3 and 4.
        _listPlayers = _leaderBoard.getPlayers();
        int count = _listPlayers.Length;
        int countChild = _scroll.content.childCount;
        RectTransform content = _scroll.content;
        int i = 0;
        for (; i < count; i++)
        {
            GUIRankPlayerInfo r = null;
            LBEntry entry = _listPlayers[i];
            // The first entry with an empty playerId ends the list, and every row from that index
            // on is hidden by the second loop.
            if(string.IsNullOrEmpty(entry.playerId))
                break;
            if (i < countChild)
            {
                r = content.GetChild(i).GetComponent<GUIRankPlayerInfo>();
                r.gameObject.SetActive(true);
            }
            else
            {
                GameObject rankInfoGO = Instantiate(RegisterPrefabRef, content);
                rankInfoGO.transform.localScale = new Vector3(1, 1, 1);
                r = rankInfoGO.GetComponent<GUIRankPlayerInfo>();
            }
            // Displayed rank is one-based, so the entry at index 0 shows rank 1.
            r.updateData(this, entry, i+1);
            r.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);

            Button btn = r.GetComponent<Button>();
            // Pooled rows keep earlier listeners, so they are cleared before the current index is
            // bound.
            btn.onClick.RemoveAllListeners();
            // i is declared outside the loop and shared by every lambda; copying it into j gives
            // each button its own index.
            int j = i;
            btn.onClick.AddListener(()=> OnRegisterClick(j));
        }

        for (; i < countChild; i++)
        {
            content.GetChild(i).gameObject.SetActive(false);
        }
    }

    public void OnRegisterClick(int index)
    {
        LBEntry entry = _listPlayers[index];
        string entryID = entry.playerId;

        // Clicking the local player's own row closes the menu instead of offering to scout
        // yourself.
        if (entryID == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID()) 
        {
            _leaderBoardMenu.gameObject.SetActive(false);
            return;
        }

        _registerClick = index;
        _playerSelected = entry;
        _clickInBubble = false;
        RectTransform content = _scroll.content;
        Transform  child = content.GetChild(index);
        // The menu is moved to the clicked row's world position before it is shown.
        _leaderBoardMenu.transform.position = child.position;
        _leaderBoardMenu.gameObject.SetActive(true);
    }

    public void OnScroll()
    {
        if (_leaderBoardMenu.gameObject.activeSelf)
            _leaderBoardMenu.gameObject.SetActive(false);
    }
    
    public void Scout()
    {
        if (_registerClick == -1)
            return;

        // Re-reads the player array using the index saved by OnRegisterClick, then clears the
        // selection so a repeated call does nothing until another row is chosen.
        LBEntry entry = _leaderBoard.getPlayers()[_registerClick];
        string entryID = entry.playerId;

        SingletonMono<SceneManager>.Instance.loadScene(new BattleMapScene(entryID, EScene.Scout));

        _registerClick = -1;
    }

    public void updateRankInfo(GameObject rankInfo, int posData)
    {
        // Positions at or beyond the loaded list leave the row unchanged.
        if (_listPlayers.Length > posData)
            rankInfo.GetComponent<GUIRankPlayerInfo>().updateData(this, _listPlayers[posData], posData + 1);
    }

    void updateTopInfo()
    {
        // getPlayerRank appears to be zero-based; after adding one, a result of 0 or less hides
        // the rank text and its image.
        System.Int32 rank = _leaderBoard.getPlayerRank() + 1;

        GUIDialogContent dialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.HonorPayoutDialog);
        // Passes the same one-based rank to the honor payout dialog whenever that dialog exists.
        if (dialog != null)
            dialog.GetComponent<GUIHonorPayoutDialog>().setLastLeague(rank);
        
        if (rank <= 0)
        {
            _rankText.gameObject.SetActive(false);
            _rankImage.gameObject.SetActive(false);
        }
        else
        {
            _rankText.gameObject.SetActive(true);
            _rankImage.gameObject.SetActive(true);
        }

        // Starts the once-per-second season countdown; hide cancels it.
        InvokeRepeating("updateTime", 0.0f, 1.0f);

        // Relies on getLastTopThreePlayers returning at least three entries.
        LBEntry[] entryArray = _leaderBoard.getLastTopThreePlayers();
        _topPlayer01Name.text = "1) " + entryArray[0].name;
        _topPlayer02Name.text = "2) " + entryArray[1].name;
        _topPlayer03Name.text = "3) " + entryArray[2].name;
        _topPlayer01Rank.text = entryArray[0].crows.ToString();
        _topPlayer02Rank.text = entryArray[1].crows.ToString();
        _topPlayer03Rank.text = entryArray[2].crows.ToString();

        DateTime lastSeasonTime = TimeUtils.ConvertFromUnixTimestamp(_leaderBoard.LastSeasonCT);
        DateTime currSeasonTime = TimeUtils.ConvertFromUnixTimestamp(_leaderBoard.CurrSeasonCT);

        // Formats as full month name, two-digit day and four-digit year, for example "March, 07,
        // 2021".
        _lastSeasonEndTime.text = lastSeasonTime.ToString("MMMM, dd, yyyy");
        _currSeasonEndTime.text = currSeasonTime.ToString("MMMM, dd, yyyy");
    }

    private void updatePlayerRankInfo()
    {
        // Builds an LBEntry from the local player's data so their own row uses the same row
        // component as the list.
        System.Int32 rank = _leaderBoard.getPlayerRank() + 1;
        Player localPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        LBEntry entry = new LBEntry();
        entry.playerId = localPlayer.getPlayerInfo().getPlayerID();
        entry.name = localPlayer.getPlayerInfo().getPlayerName();
        entry.level = localPlayer.getPlayerInfo().getPlayerLevel();
        entry.leagueTID = localPlayer.getPlayerInfo().getLeague();
        entry.leagueLevel = localPlayer.getPlayerInfo().getLeagueLevel();
        entry.cell = localPlayer.getPlayerInfo().getMapCell();
        entry.crows = localPlayer.getPlayerInfo().getCrowns();
        entry.honor = localPlayer.getPlayerInfo().getHonor();

        if (localPlayer.getClanSys().hasClan())
        {
            var clanInfo = localPlayer.getClanSys().getClanInfo();
            entry.clanId = clanInfo.id;
            entry.clanName = clanInfo.name;
            entry.clanTag = clanInfo.tag;

            var role = -1;
            var members = clanInfo.members;
            // Searches the clan member list from the end and stops at the first id matching the
            // local player; if there is no match the role stays -1 and is stored as "-1".
            for (var j = members.Count - 1; role < 0 && j >= 0; j--)
            {
                if (members[j].id == localPlayer.getPlayerInfo().getPlayerID())
                {
                    role = members[j].role;
                }
            }
            entry.clanRole = role.ToString();

            entry.clanMembers = localPlayer.getClanSys().getClanInfo().numMembers;
            entry.clanHonor = localPlayer.getClanSys().getClanInfo().honor;
            entry.clanBannerColor = localPlayer.getClanSys().getClanInfo().iconBannerColor;
            entry.clanIconSymbol = localPlayer.getClanSys().getClanInfo().iconSymbol;
            entry.clanIconSymbolColor = localPlayer.getClanSys().getClanInfo().iconSymbolColor;
            entry.clanCrownRequired = localPlayer.getClanSys().getClanInfo().reqCrowns;
            entry.clanCountry = localPlayer.getClanSys().getClanInfo().country;
            entry.clanDescription = localPlayer.getClanSys().getClanInfo().description;
        }


        _playerRankInfo.updateData(this, entry, rank);
    }

    private void updateTime()
    {
        // Seconds left until the current season's CurrSeasonCT timestamp, rendered with up to four
        // time units.
        double seconds = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_leaderBoard.CurrSeasonCT);

        _currSeasonRemainingTime.text = TimeUtils.getTimeString(seconds, false, 4);
    }

    public void hide()
    {
        CancelInvoke("updateTime");
    }

    /// <summary>
    /// Lower-case name, so Unity does not call this on disable; callers invoke it to reset the tab
    /// and scroll the list back to the top (a normalized position of 1).
    /// </summary>
    public void onDisable()
    {
        _data.SetActive(false);
        _noData.gameObject.SetActive(true);
        _botData.SetActive(false);
        _list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
        _leaderBoardMenu.gameObject.SetActive(false);
    }

    public void clickInHonorPayout()
    {
        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.HonorPayoutDialog, null);
    }

    public void clickInRankObject(LBEntry playerData, Vector3 position)
    {
    }

    public void onScrollMove(Vector2 scroll)
    {
    }

    private void hideLeaderBoarMenu()
    {
        // Fades only when the menu is visible and has no running action on it, so repeated calls
        // do not stack fades; the sequence deactivates the menu once the fade completes.
        if (_leaderBoardMenu.alpha > 0 && Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_leaderBoardMenu) <= 0)
        {
            CCActionFadeOutCanvasGroup fade = new CCActionFadeOutCanvasGroup(_leaderBoardMenuAnimationTime, 1.0f, 0.0f);
            CCCallFunc callFunction = new CCCallFunc(disableLeaderBoardMenu);
            CCSequence seq = new CCSequence(fade, callFunction);
            Singleton<CCActionManager>.Instance.AddAction(seq, _leaderBoardMenu, false);
        }
    }

    void disableLeaderBoardMenu()
    {
        _leaderBoardMenu.gameObject.SetActive(false);
    }

    public void clickInScoutButton()
    {
        // Ignored after a clan view has been opened from the same selection, or while a scene
        // transition is running.
        if (_clickInBubble)
            return;

        if (SingletonMono<SceneManager>.Instance.getTransition().isTransitionOn())
            return;

        SingletonMono<SceneManager>.Instance.loadScene(new BattleMapScene(_playerSelected.playerId, EScene.Scout));
    }

    private void onSuccessfulMoveTo(Point obj)
    {
        SingletonMono<BothGUIManager>.Instance.getLoading().hide();
        // Hides the global loading indicator and then the whole rank dialog.
        _rankDialog.hide();
    }

    public void clickInViewClan()
    {
        if (_clickInBubble)
            return;
        // Marked before opening the clan dialog, so Scout and View Clan stay blocked until another
        // row is selected.
        _clickInBubble = true;

        var dialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ClanDialog);
        if (dialog != null)
        {
            dialog.GetComponent<GUIClanDialog>().setClanIdToRequest(_playerSelected.clanId);
            SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ClanDialog);
        }
    }
}
