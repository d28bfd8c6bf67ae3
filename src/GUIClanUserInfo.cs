/*
 * Displays one clan member as a row in a member list. init looks up the row's child UI elements by
 * hierarchy path and caches them, and it must run before updateData or updateRole because both
 * write to those cached fields. updateData fills the row from a member record and the row's list
 * position. It also derives an activity label from how long ago the member was online. click
 * passes the row back to the owning tab, which can read the record through getUserInfo.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIClanUserInfo : MonoBehaviour
{
    /// <summary>
    /// Set at the end of init, so later calls skip the repeated Find lookups.
    /// </summary>
    private bool _initialized;
    private TextMeshProUGUI _position;
    private Image _bg;
    private Image _playerLeague;
    private Image _playerBadge;
    private TextMeshProUGUI _playerName;
    private TextMeshProUGUI _playerLevel;
    private TextMeshProUGUI _playerTitle;
    private TextMeshProUGUI _clanRole;
    private Image _clanRoleIcon;
    private TextMeshProUGUI _loginTime;
    private TextMeshProUGUI _troopSentAmount;
    private TextMeshProUGUI _troopReceivedAmount;
    private TextMeshProUGUI _crownsAmount;
    private GUIClanInfoTab _parent;
    private ClanInfo.ClanMemberInfo _userInfo;

    public void init()
    {
        if (_initialized) return;

        // Paths are relative to this row's transform. A child that is missing makes Find return
        // null, and the chained GetComponent call then throws.
        _bg = transform.Find("BG").GetComponent<Image>();
        _position = transform.Find("Position").GetComponent<TextMeshProUGUI>();

        _playerLeague = transform.Find("Player/LeagueIcon").GetComponent<Image>();
        _playerBadge = transform.Find("Player/BadgeIcon").GetComponent<Image>();
        _playerName = transform.Find("Player/PlayerName").GetComponent<TextMeshProUGUI>();
        _playerLevel = transform.Find("Player/PlayerLevel").GetComponent<TextMeshProUGUI>();
        _playerTitle = transform.Find("Player/PlayerTitle").GetComponent<TextMeshProUGUI>();

        _clanRole = transform.Find("ClanRole/ClanRoleText").GetComponent<TextMeshProUGUI>();
        _clanRoleIcon = transform.Find("ClanRole/ClanRoleIcon").GetComponent<Image>();
        
        _loginTime = transform.Find("ClanLogin/ClanLoginTimeText").GetComponent<TextMeshProUGUI>();
        _troopSentAmount = transform.Find("TropSent/TropSentAmount").GetComponent<TextMeshProUGUI>();
        _troopReceivedAmount = transform.Find("TropReceived/TropReceivedAmount").GetComponent<TextMeshProUGUI>();
        
        _crownsAmount = transform.Find("Crowns/CrownsAmount").GetComponent<TextMeshProUGUI>();

        _initialized = true;
    }

    /// <summary>
    /// The caller chooses the background shade through dark, for example to alternate row colours.
    /// A position of 3 is shown as "3.".
    /// </summary>
    public void updateData(GUIClanInfoTab gUIClanInfoDialog, ClanInfo.ClanMemberInfo clanMemberInfo, int position, bool dark)
    {
        _parent = gUIClanInfoDialog;
        _userInfo = clanMemberInfo;

        _position.text = position + ".";

        if (dark)
        {
            _bg.color = Color.gray;
        }
        else
        {
            _bg.color = Color.white;
        }

        //League icon
        LeaguesModel leagueModel = LeaguesModel.getByTID(_userInfo.league, 1);
        _playerLeague.sprite = Prot2DSpriteCache.Instance.getGUISprite(leagueModel.ExportName);

        //Badge icon
        HonorModel honorModel = HonorModel.getHonorModel(_userInfo.honor);
        _playerBadge.sprite = Prot2DSpriteCache.Instance.getGUISprite(honorModel.LevelBadgeExportName);
        // The badge ends up at 1.2 times its native size: SetNativeSize, then doubled, then scaled
        // by 0.6. A 50x50 sprite becomes 100x100 and then 60x60.
        _playerBadge.SetNativeSize();
        _playerBadge.rectTransform.sizeDelta *= 2;

        float Multiplier2 = 0.6f;
        RectTransform rt2 = _playerBadge.GetComponent<RectTransform>();
        rt2.sizeDelta = new Vector2(rt2.sizeDelta.x * Multiplier2, rt2.sizeDelta.y * Multiplier2);

        _playerName.text = _userInfo.name;
        _playerLevel.text = _userInfo.level.ToString();

        //Title
        if (!string.IsNullOrEmpty(honorModel.TitleText))
        {
            _playerTitle.text = TextModel.findByNameAndReplaceLbs(honorModel.TitleText);
            // Honor colour channels are on a 0–255 scale and are divided by 255 to fit Unity's 0–1
            // range. For example, 255,128,0 becomes about (1, 0.502, 0).
            _playerTitle.color = new Color(honorModel.RedColor / 255.0f, honorModel.GreenColor / 255.0f, honorModel.BlueColor / 255.0f);
        }
        else
        {
            // Cleared so that calling updateData again never leaves a title from earlier data.
            _playerTitle.text = string.Empty;
        }

        //Role
        updateRole(_userInfo.role);

        //Login Time
        if (_userInfo.onlineCompletionTime == 0)
        {
            // A completion time of zero means there is no online data, so the member is labelled
            // unavailable instead of being put in an activity bracket.
            _loginTime.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_UNAVAILABLE);
            _loginTime.color = ColorExtensions.lightGray;
        }
        else
        {
            // Negating the remaining time gives the seconds since the completion time passed. A
            // remaining time of -7200 means 7200 seconds, or two hours, offline.
            double timeOffline = -SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_userInfo.onlineCompletionTime);
            // The hour settings are converted to seconds by multiplying by 3600. With 24 and 72
            // hours, anything under 86400 s counts as active and anything over 259200 s as
            // inactive. A value in between, such as 100000 s, is semi-active.
            if (timeOffline < 3600 * BaseModel<GlobalsModel>.FindByName("CLAN_ACTIVE_HOURS").NumberValue)
            {
                _loginTime.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_ACTIVE);
                _loginTime.color = ColorExtensions.green;
            }
            else if (timeOffline > 3600 * BaseModel<GlobalsModel>.FindByName("CLAN_INACTIVE_HOURS").NumberValue)
            {
                _loginTime.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_INACTIVE);
                _loginTime.color = ColorExtensions.lightRed;
            }
            else
            {
                _loginTime.text = TextModel.findByNameAndReplaceLbs(TID.TID_WORD_SEMI_ACTIVE);
                _loginTime.color = ColorExtensions.skyBlue;
            }
        }

        _troopReceivedAmount.text = _userInfo.troopReceivedHousingSpace.ToString();
        _troopSentAmount.text = _userInfo.troopSentHousingSpace.ToString();

        _crownsAmount.text = _userInfo.crowns.ToString();

    }

    public void updateRole(int role)
    {
        // Stores the role in the held record before redrawing, so getUserInfo reflects the new
        // role.
        _userInfo.role = role;
        var text = TextModel.findByNameAndReplaceLbs(ClanRoleModel.getRoleByID(role).ClanRoleName);
        _clanRole.text = text;
        _clanRoleIcon.sprite = Prot2DSpriteCache.Instance.getGUISprite(ClanRoleModel.getRoleByID(role).IconSWF);
    }

    public void click()
    {
        // The tab receives the row itself, not only the record, so it can call updateRole on this
        // row.
        _parent.clickInClanUserInfo(this);
    }

    public ClanInfo.ClanMemberInfo getUserInfo()
    {
        return _userInfo;
    }
}
