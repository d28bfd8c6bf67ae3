/*
 * Drives the clan leaderboard tab of the rank dialog: it builds a leaderboard cache once the
 * battle map scene is ready, then on each updateData shows a loading image, requests clan rankings
 * and, after a short timed delay, fills the header and the scrolling list. The header shows the
 * player's clan rank with its honor payout reward, a countdown to the next payout refreshed every
 * second, and last week's top three clans. Rows are pooled GUIRankClanInfo children of the scroll
 * content, shown or hidden by whether their leaderboard entry has a clan id. Clicking a row opens
 * a small fading menu whose button opens the clan dialog for the selected entry.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

using System.Collections.Generic;

using Cocos2D;
using TMPro;

using Prot2D.LeaderBoard;

public class GUIRankTabTopClans : MonoBehaviour
{
    // max capacity of the cache of the leaderBoard data
    private const int LEADER_BOARD_CAPACITY = 100;

    /// <summary>
    /// Fade duration in seconds for the leaderboard row menu, used for both fade in and fade out.
    /// </summary>
    private float _leaderBoardMenuAnimationTime = 0.2f;
    /// <summary>
    /// Seconds updateData waits before finishFadeIn checks whether the leaderboard request has
    /// arrived.
    /// </summary>
    private float _delay = 0.2f;

    /// <summary>
    /// The serialized references here and below are overwritten by the transform.Find lookups in
    /// init, so the hierarchy paths there must match the prefab.
    /// </summary>
    [SerializeField]
    private TextMeshProUGUI _rankText;
    [SerializeField]
    private TextMeshProUGUI _unRankText;

    [SerializeField]
    private GameObject _rankImage;

    [SerializeField]
    private TextMeshProUGUI _rankTime;

    [SerializeField]
    private TextMeshProUGUI _topClan01Name;
    [SerializeField]
    private TextMeshProUGUI _topClan02Name;
    [SerializeField]
    private TextMeshProUGUI _topClan03Name;

    [SerializeField]
    private TextMeshProUGUI _topClan01Rank;

    [SerializeField]
    private TextMeshProUGUI _topClan02Rank;

    [SerializeField]
    private TextMeshProUGUI _topClan03Rank;

    // pointer to the List of all rankInfo's
    private List<GUIRankClanInfo> _allRankInfo;

    [SerializeField]
    private CanvasGroup _leaderBoardMenu;
    /// <summary>
    /// Entry from the last clickInRankObject call; clickInViewClan reads its clanId.
    /// </summary>
    private LBEntry _clanSelected;

    private Transform _list;
    private UIInfiniteScroll _scroll;

    private LeaderBoard _leaderBoard;
    // 0 - the first in the leaderBoard
    private LBEntry[] _listClans;


    private GameObject _data;
    // loadingImage
    private LoadingImg _noData;
    private GameObject _botData;

    public void init(GUIRankDialog parent)
    {
        _rankText = transform.Find("Top/Data/MyClanRank/RankText").GetComponent<TextMeshProUGUI>();
        _unRankText = transform.Find("Top/Data/MyClanRank/UnRankText").GetComponent<TextMeshProUGUI>();
        _rankImage = transform.Find("Top/Data/MyClanRank/RankText/RewardImage").gameObject;
        _rankTime = transform.Find("Top/Data/MyClanRank/NextHonorTimeText").GetComponent<TextMeshProUGUI>();

        _topClan01Name = transform.Find("Top/Data/LastWeek/Clan01NameText").GetComponent<TextMeshProUGUI>();
        _topClan02Name = transform.Find("Top/Data/LastWeek/Clan02NameText").GetComponent<TextMeshProUGUI>();
        _topClan03Name = transform.Find("Top/Data/LastWeek/Clan03NameText").GetComponent<TextMeshProUGUI>();

        _topClan01Rank = transform.Find("Top/Data/LastWeek/Clan01RankText").GetComponent<TextMeshProUGUI>();
        _topClan02Rank = transform.Find("Top/Data/LastWeek/Clan02RankText").GetComponent<TextMeshProUGUI>();
        _topClan03Rank = transform.Find("Top/Data/LastWeek/Clan03RankText").GetComponent<TextMeshProUGUI>();


         _list = transform.Find("Bot/Scroll/Content");

         _data = transform.Find("Top/Data").gameObject;
         _noData = transform.Find("Top/NoData").GetComponent<LoadingImg>();
         _botData = transform.Find("Bot").gameObject;

         _scroll = transform.Find("Bot/Scroll").GetComponent<UIInfiniteScroll>();


         // While the game is still starting, leaderboard creation waits for the battle map event;
         // otherwise it runs at once for the current scene.
         if (SingletonMono<SceneManager>.Instance.isStartingTheGame())
         {
             SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += battleMapLoaded;
         }
         else
         {
            this.battleMapLoaded(SingletonMono<SceneManager>.Instance.getCurScene());
         }
                
         _leaderBoardMenu = transform.Find("Bot/LeaderBoardMenu").GetComponent<CanvasGroup>();
    }

    private void battleMapLoaded(GameScene gameScene)
    {
        // Unsubscribes first so the handler runs once per subscription, including when called
        // directly from init or updateData.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= battleMapLoaded;

        // Any earlier cache is disposed before a new one replaces it, so only one LeaderBoard is
        // held at a time.
        if (_leaderBoard != null)
        {
            _leaderBoard.dispose();
        }
        _leaderBoard = new LeaderBoard(LEADER_BOARD_CAPACITY);

        generateRankInfo();  

    }

    /// <summary>
    /// Collects and initialises one GUIRankClanInfo per child of the scroll content, in child
    /// order; that order is the row index used in updateRankInfo.
    /// </summary>
    public void generateRankInfo()
    {
        _allRankInfo = new List<GUIRankClanInfo>();
        GUIRankClanInfo rankInfo;

        foreach (Transform child in _list.transform)
        {
            rankInfo = child.GetComponent<GUIRankClanInfo>();
            rankInfo.init();
            _allRankInfo.Add(rankInfo);
        }
    }


    public void updateData()
    {
        if (_leaderBoardMenu.gameObject.activeSelf)
        {
            _leaderBoardMenu.gameObject.SetActive(false);
        }

        // Switches to the loading state: data panels hidden, loading image shown until
        // leaderboardUpdated runs.
        _data.SetActive(false);
        _noData.gameObject.SetActive(true);
        _noData.show(true);
        _botData.SetActive(false);


        // Lazily creates the cache if init's deferred creation has not happened yet.
        if (_leaderBoard == null)
        {
            battleMapLoaded(SingletonMono<SceneManager>.Instance.getCurScene());
        }
        _leaderBoard.reqClanLeaderBoard();


        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _delay, new InvokeTimeFinish(finishFadeIn), 0.2f, 1f);
    }

    /// <summary>
    /// Runs once the delay ends; if the reply is not in yet, it waits on OnClanReqArrived instead.
    /// </summary>
    private void finishFadeIn()
    {
        if (_leaderBoard.doesReqArrived())
        {
            leaderboardUpdated();
        }
        else
        {
            // Removing before adding keeps at most one subscription of this handler even if
            // updateData is called repeatedly before a reply.
            _leaderBoard.OnClanReqArrived -= leaderboardUpdated;
            _leaderBoard.OnClanReqArrived += leaderboardUpdated;
        }
    }

    private void leaderboardUpdated()
    {
        // Loads the arrived data into the cache before any getClans or rank query reads it.
        _leaderBoard.loadClanLeaderBoardSync();

        _data.SetActive(true);
        _noData.hide();
        _noData.gameObject.SetActive(false);
        _botData.SetActive(true);

        updateTopInfo();
        updateRankInfo();
    }

    /// <summary>
    /// Indexes _listClans by row position, so it needs at least as many entries as there are pooled
    /// rows.
    /// </summary>
    private void updateRankInfo()
    {
        _listClans = _leaderBoard.getClans();

        // 0 - the first in the leaderBoard
        for (int i = 0; i < _allRankInfo.Count; ++i)
        {
            if (!string.IsNullOrEmpty(_listClans[i].clanId))
            {
                if (!_allRankInfo[i].gameObject.activeSelf)
                {
                    _allRankInfo[i].gameObject.SetActive(true);
                }

                updateRankInfo(_allRankInfo[i].gameObject, i);
            }
            else if (_allRankInfo[i].gameObject.activeSelf)
                _allRankInfo[i].gameObject.SetActive(false);
        }

         // Scans backward for the last entry with a clan id; the loop still decrements after
         // finding it, so the index ends one below it.
         int listClansLength = _listClans.Length - 1;
         bool exit = false;
         while (!exit && listClansLength >= 0)
         {
             if (!string.IsNullOrEmpty(_listClans[listClansLength].clanId))
             {
                exit = true;
             }
             listClansLength--;
         }

  
         // Example: with the last filled entry at index 42, the scan leaves 41 and 41 + 2 = 43
         // elements, entries 0 to 42; with no filled entry the count is 0.
         _scroll.SetNumElements(exit ? listClansLength + 2 : 0);


        _scroll.moveTop(Vector2.zero);
    }

    /// <summary>
    /// Fills one row from the entry at posData, passing posData + 1 as the displayed 1-based rank;
    /// out-of-range or empty entries leave the row unchanged.
    /// </summary>
    public void updateRankInfo(GameObject rankInfo, int posData)
    {
        if (_listClans.Length > posData && !string.IsNullOrEmpty(_listClans[posData].clanId))
        {
            rankInfo.GetComponent<GUIRankClanInfo>().updateData(this, _listClans[posData], posData+1);
        }
    }

    private void updateTopInfo()
    {
        // The rank is also passed to the honor payout dialog when that dialog's content exists,
        // whether or not the clan is ranked.
        int clanRank = _leaderBoard.getClanRank(); 
        GUIDialogContent dialogContent = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ClanHonorPayoutDialog);
        if (dialogContent != null)
        {
            dialogContent.GetComponent<GUIClanHonorPayoutDialog>().setLastLeague(clanRank);
        }


        // A rank of zero or less counts as unranked: only the unranked text shows and no reward
        // lookup is done.
        if (clanRank > 0)
        {
            HonorPayoutModel smallModel = HonorPayoutModel.getHonorPayout(clanRank);

            // The localised reward text has its <current> and <level> placeholders replaced with
            // the rank and that rank's honor payout.
            KeyValuePair<string, string> currentRank = new KeyValuePair<string, string>("<current>", clanRank.ToString());
            KeyValuePair<string, string> headshotAmount = new KeyValuePair<string, string>("<level>", smallModel.HonorPayout.ToString());


            _rankText.gameObject.SetActive(true);
            _rankText.text = TextModel.findByNameAndReplaceLbs(TID.TID_RANK_CLAN_RANK_REWARD, currentRank, headshotAmount);

            _unRankText.gameObject.SetActive(false);
            _rankImage.gameObject.SetActive(true);

        }
        else
        {
            _unRankText.gameObject.SetActive(true);
            _rankText.gameObject.SetActive(false);
            _rankImage.gameObject.SetActive(false);
        }

        // Starts the once-per-second countdown at once; hide stops it with CancelInvoke.
        InvokeRepeating("updateTime", 0.0f, 1.0f);

        // Reads exactly three entries, indices 0 to 2, so the returned array must hold at least
        // three.
        LBEntry[] LBRankArray = _leaderBoard.getLastTopThreeClans();

        _topClan01Name.text = "1) " + LBRankArray[0].clanName;
        _topClan02Name.text = "2) " + LBRankArray[1].clanName;
        _topClan03Name.text = "3) " + LBRankArray[2].clanName;

        _topClan01Rank.text = LBRankArray[0].crows.ToString();
        _topClan02Rank.text = LBRankArray[1].crows.ToString();
        _topClan03Rank.text = LBRankArray[2].crows.ToString();
    }

    private void updateTime()
    {
        // Formats the remaining seconds until the leaderboard's next honor payout time.
        _rankTime.text = TimeUtils.getTimeString(SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_leaderBoard.getNextHonorPayoutCt()));      
    }

    public void hide()
    {
        CancelInvoke("updateTime");    
    }

    /// <summary>
    /// Resets the tab to its loading state, scrolls the list back to the top (a normalized vertical
    /// position of 1) and hides the row menu.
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

        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ClanHonorPayoutDialog);
    }

    public void clickInRankObject(LBEntry playerData, Vector3 position)
    {
        // Rows of other clans are only actionable once the main player reaches the level stored
        // under TID_UNLOCK_CLANS_LEVEL.
        int reqLevel = BaseModel<GlobalsModel>.FindByName("TID_UNLOCK_CLANS_LEVEL").NumberValue;
        if (DataPersistent.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel() >= reqLevel)
        {

            // An entry with no clan id only hides the view button and does not open the menu.
            if (string.IsNullOrEmpty(playerData.clanId))
            {
                _leaderBoardMenu.transform.Find("Bg/ViewClanButton").gameObject.SetActive(false);
            }
            else
            {

                // Places the menu at the clicked position, then fades its CanvasGroup alpha from 0
                // to 1.
                _leaderBoardMenu.transform.position = position;
                _leaderBoardMenu.gameObject.SetActive(true);

                CCActionManager.Instance.AddAction(new CCActionFadeInCanvasGroup(_leaderBoardMenuAnimationTime, 0, 1), _leaderBoardMenu);
                _leaderBoardMenu.transform.Find("Bg/ViewClanButton").gameObject.SetActive(true);
            }

        }
        else
        {
            _leaderBoardMenu.transform.Find("Bg/ViewClanButton").gameObject.SetActive(false);
        }

        // Stored in every branch, even when the menu is not shown.
        _clanSelected = playerData;
    }

    /// <summary>
    /// Scrolling faster than 0.1 vertically fades out a visible menu; the running-action check
    /// avoids stacking a new fade on one already playing.
    /// </summary>
    public void onScrollMove(Vector2 scroll)
    {
        if (_scroll.velocity.y < -0.1f || _scroll.velocity.y > 0.1f)
        {
            if (_leaderBoardMenu.alpha > 0 && CCActionManager.Instance.NumberOfRunningActionsInTarget(_leaderBoardMenu) <= 0)
            {
                CCActionManager.Instance.AddAction(new CCActionFadeOutCanvasGroup(_leaderBoardMenuAnimationTime, 1, 0), _leaderBoardMenu);
            }
        }
    }

    public void clickInViewClan()
    {
        // Nothing happens if the clan dialog content cannot be found; otherwise it is given the
        // selected clan id before it opens.
        GUIDialogContent dialogContent = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ClanDialog);
        if (dialogContent != null)
        {
            dialogContent.GetComponent<GUIClanDialog>().setClanIdToRequest(_clanSelected.clanId);
            SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ClanDialog);

            if (_leaderBoardMenu.alpha > 0 && CCActionManager.Instance.NumberOfRunningActionsInTarget(_leaderBoardMenu) <= 0)
            {
                CCActionManager.Instance.AddAction(new CCActionFadeOutCanvasGroup(_leaderBoardMenuAnimationTime, 1, 0), _leaderBoardMenu);
            }
        }
    }

    /// <summary>
    /// Releases the leaderboard cache when this component is destroyed.
    /// </summary>
    void OnDestroy()
    {
        if (_leaderBoard != null)
        {
            _leaderBoard.dispose();
        }
    }
   
}
