/*
 * Hosts a ranking screen that switches between per-tab content panels. init looks up tab header
 * images and content components by fixed hierarchy paths, hands each tab this dialog, and then
 * calls the base init. Each click handler ignores a click on the current tab; otherwise it records
 * _currentTab, refreshes that tab and calls disableTabs, which shows only the chosen panel and
 * whitens its header. _currentTab also routes hide and back handling, and ShowBack and HideBack
 * share _showBackButtonTemp with disableTabs and hide.
 */
using UnityEngine;
using UnityEngine.UI;

public class GUIRankDialog : GUIDialogContent
{
    /// <summary>
    /// Values stored in _currentTab; disableTabs toggles panels only for MyLeague, TopPlayers,
    /// MyHonor and TopClans.
    /// </summary>
    private enum ERankTabs
    {
        MyLeague,
        TopPlayers,
        Tournament,
        TopClans,
        MyHonor,
        ClanHonor,
        Showdown
    }

    public bool ShowShowdownOnOpenStart
    {
        get; set;
    }

    private GUIRankTabMyLeague _tabMyLeague;

    private GUIRankTabTopPlayers _tabTopPlayers;

    private GUIRankTabMyHonor _tabMyHonor;

    private GUIRankTabTopClans _tabTopClans;

    /// <summary>
    /// The tournament and showdown tabs are public and not looked up in init, so they must be
    /// assigned before init runs; disableTabs never toggles their panels.
    /// </summary>
    public GUIRankTabTournament _tabTournament;

    public GUIRankTabShowdown _tabShowdown;

    private Image _tabMyLeagueImage;

    private Image _tabTopPlayersImage;

    private Image _tabTopClansImage;

    private Image _tabMyHonorImage;

    private Image _tabTournamentImage;

    private Image _tabShowdownImage;

    private TMPro.TextMeshProUGUI _notificationBadgeText;

    public GameObject ShowdownBadge;

    public GameObject TournamentBadge;

    private ERankTabs _currentTab;


    protected override void init()
    {
        // A missing child makes Find return null, and the chained GetComponent call then throws.
        _tabMyLeagueImage = this.transform.Find("Tabs/TabMyLeague/TabMyLeague").GetComponent<Image>();
        _tabTopPlayersImage = this.transform.Find("Tabs/TabTopPlayer/TabTopPlayer").GetComponent<Image>();
        // Every header except My League starts gray, matching the white/gray scheme disableTabs
        // applies.
        _tabTopPlayersImage.color = Color.gray;
        _tabTopClansImage = this.transform.Find("Tabs/TabTopClans/TabTopClans").GetComponent<Image>();
        _tabTopClansImage.color = Color.gray;
        _tabMyHonorImage = this.transform.Find("Tabs/TabMyHonor/TabMyHonor").GetComponent<Image>();
        _tabMyHonorImage.color = Color.gray;
        _tabMyLeague = this.transform.Find("Content/TabMyLeague").GetComponent<GUIRankTabMyLeague>();
        _tabMyLeague.init(this);
        _tabTopPlayers = this.transform.Find("Content/TabTopPlayers").GetComponent<GUIRankTabTopPlayers>();
        _tabTopPlayers.init(this);
        _tabMyHonor = this.transform.Find("Content/TabMyHonor").GetComponent<GUIRankTabMyHonor>();
        _tabMyHonor.init(this);
        // The honor and clan panels start inactive; the league and top-player panels keep their
        // scene state until disableTabs runs.
        _tabMyHonor.gameObject.SetActive(false);
        _tabTopClans = this.transform.Find("Content/TabTopClans").GetComponent<GUIRankTabTopClans>();
        _tabTopClans.init(this);
        _tabTopClans.gameObject.SetActive(false);
        _tabTournament.init(this);
        _tabShowdown.init(this);

        _notificationBadgeText = this.transform.Find("Tabs/TabMyHonor/NotificationBadge/Text").GetComponent<TMPro.TextMeshProUGUI>();

        _currentTab = ERankTabs.Tournament;

        base.init();
    }

    protected override void updateData()
    {
        // Every refresh resets the selection to Top Players, whatever tab was open before.
        _currentTab = ERankTabs.TopPlayers;
        _tabTopPlayers.updateData();
        updateNotificationBadge();
        disableTabs(_currentTab);
    }

    public void updateNotificationBadge()
    {
        // Badges mirror the main player's pending finish-details flags; the click handlers that
        // reset those flags don't call this, so a badge keeps its state until this runs again.
        Tournament tournament = Singleton<DataPersistent>.Instance.getMainPlayer().Tournament;
        TournamentBadge.SetActive(tournament.IsAnyTournamentFinishDetails);

        Showdown showdown = Singleton<DataPersistent>.Instance.getMainPlayer().Showdown;
        ShowdownBadge.SetActive(showdown.IsAnyShowdownFinishDetails);
    }

    public void clickInHonorPayoutButton()
    {
        GUIManager.Instance.openDialog(GUIManager.EDialogs.HonorPayoutDialog);
    }

    public void clickInClanHonorPayoutButton()
    {
        GUIManager.Instance.openDialog(GUIManager.EDialogs.ClanHonorPayoutDialog);
    }

    public void clickMyLeague()
    {
        // Reselecting the current tab returns early, so the panel is not refreshed again.
        if(_currentTab == ERankTabs.MyLeague)
        {
            return;
        }

        _currentTab = ERankTabs.MyLeague;
        _tabMyLeague.updateData();
        disableTabs(_currentTab);
    }

    public void clickTopPlayerTab()
    {
        if(_currentTab == ERankTabs.TopPlayers)
        {
            return;
        }

        _currentTab = ERankTabs.TopPlayers;
        _tabTopPlayers.updateData();
        disableTabs(_currentTab);
    }

    public void clickTournamentTab()
    {
        if (_currentTab == ERankTabs.Tournament)
        {
            return;
        }

        Tournament tournament = Singleton<DataPersistent>.Instance.getMainPlayer().Tournament;
        // Pending finish details take priority: the result dialog opens and the flag is reset, but
        // _currentTab is unchanged, so a first click shows the result and a second click, with the
        // flag now false, switches to the tab.
        if (tournament.IsAnyTournamentFinishDetails)
        {
            GUIManager.Instance.openDialog(GUIManager.EDialogs.FinishTournamentDialog);
            tournament.ResetFinishTournamentStatus();
        }
        else
        {
            _currentTab = ERankTabs.Tournament;
            _tabTournament.updateData();
            disableTabs(_currentTab);
        }
    }

    public void clickShowdownTab()
    {
        if (_currentTab == ERankTabs.Showdown)
        {
            return;
        }

        Showdown showdown = Singleton<DataPersistent>.Instance.getMainPlayer().Showdown;
        // Same two-step pattern as the tournament tab: the first click shows the finish dialog and
        // clears the flag, and the next click opens the showdown tab.
        if (showdown.IsAnyShowdownFinishDetails)
        {
            GUIManager.Instance.openDialog(GUIManager.EDialogs.FinishShowdownDialog);
            showdown.ResetFinishShowdownStatus();
        }
        else
        {
            _currentTab = ERankTabs.Showdown;
            _tabShowdown.updateData();
            disableTabs(_currentTab);
        }
    }

    public void clickMyHonor()
    {
        if(_currentTab == ERankTabs.MyHonor)
        {
            return;
        }

        _currentTab = ERankTabs.MyHonor;
        _tabMyHonor.updateData();
        disableTabs(_currentTab);
    }

    public void clickTopClanTab()
    {
        if (_currentTab == ERankTabs.TopClans)
        {
            return;
        }
		
        _currentTab = ERankTabs.TopClans;
        _tabTopClans.updateData();
        disableTabs(_currentTab);
    }

    /// <summary>
    /// Passing Tournament or Showdown deactivates all four listed panels and grays all four
    /// headers, since neither is among them.
    /// </summary>
    private void disableTabs(ERankTabs except)
    {
        _tabMyLeague.gameObject.SetActive(except == ERankTabs.MyLeague);
        _tabTopPlayers.gameObject.SetActive(except == ERankTabs.TopPlayers);
        _tabMyHonor.gameObject.SetActive(except == ERankTabs.MyHonor);
        _tabTopClans.gameObject.SetActive(except == ERankTabs.TopClans);

        _tabMyLeagueImage.color = except == ERankTabs.MyLeague ? Color.white : Color.gray;
        _tabTopPlayersImage.color = except == ERankTabs.TopPlayers ? Color.white : Color.gray;
        _tabMyHonorImage.color = except == ERankTabs.MyHonor ? Color.white : Color.gray;
        _tabTopClansImage.color = except == ERankTabs.TopClans ? Color.white : Color.gray;

        // Any tab switch drops a back button previously shown through ShowBack.
        if(_showBackButtonTemp)
        {
            HideBack();
        }
    }

    public override void hide()
    {
        // Only the current tab's panel gets hide; Tournament and Showdown get no hide call here.
        if(_currentTab == ERankTabs.MyLeague)
        {
            _tabMyLeague.hide();
        }
        if (_currentTab == ERankTabs.TopPlayers)
        {
            _tabTopPlayers.hide();
        }
        if (_currentTab == ERankTabs.MyHonor)
        {
            _tabMyHonor.hide();
        }
        if (_currentTab == ERankTabs.TopClans)
        {
            _tabTopClans.hide();
        }
        base.hide();

        // These cleanup calls run after base.hide for the league, top-player and clan tabs,
        // whatever tab is current.
        _tabMyLeague.onDisable();
        _tabTopPlayers.onDisable();
        _tabTopClans.onDisable();
        _showBackButtonTemp = false;
    }

    public override void clickInBack()
    {
        // Tournament and showdown tabs handle back themselves; other tabs fall through to the
        // dialog's default back behavior.
        if (_currentTab == ERankTabs.Tournament )
        {
            _tabTournament.ClickInBack();
        } 
        else if (_currentTab == ERankTabs.Showdown)
        {
            _tabShowdown.ClickInBack();
        }
        else
        {
            base.clickInBack();
        }
    }

    /// <summary>
    /// ShowBack and HideBack set the shared flag, then refresh the header so the change shows at
    /// once.
    /// </summary>
    public void ShowBack()
    {
        _showBackButtonTemp = true;
        updateHeaderObjects();
    }

    public void HideBack()
    {
        _showBackButtonTemp = false;
        updateHeaderObjects();
    }
}
