/*
 * Builds the list of clan honor payout rows, one per payout table row, and highlights the row that
 * matches the clan's last leaderboard position. init starts a coroutine on the battle map that
 * fills the list a few rows per frame. The coroutine reuses rows already under the list,
 * instantiates the prefab for the rest, and records each row in _honorPayouts by its model.
 * updateLeagueInfo uses that dictionary to move the highlight from the previous rank to the rank
 * for the position given to setLastLeague.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIClanHonorPayoutDialog : GUIDialogContent
{
    private UIList _list;
    public GUIClanHonorPayoutInfo _prefabHonotPayoutInfo;

    /// <summary>
    /// Row currently highlighted; null when none is highlighted or the player has no clan.
    /// </summary>
    private HonorPayoutModel _lastRank;
    private Dictionary<HonorPayoutModel, GUIClanHonorPayoutInfo> _honorPayouts;

    private int _lastLeaderBoardPos;

    private int _currentCo;
    /// <summary>
    /// Rows built per frame by the coroutine; setMaxCo raises it to 9999 once the battle map scene
    /// is up.
    /// </summary>
    private int _maxCo = 5;

    protected override void init()
    {
        base.init();
        
        _list = transform.Find("Bot/Scroll/UIList").GetComponent<UIList>();
        // the rows are made over the next frames on the map's coroutine (the page waits inactive)
        SingletonMono<BattleMap>.Instance.StartCoroutine(generateRankPayoutInfoCo());

        // While the game is still starting, the larger batch waits until the battle map scene has
        // loaded; otherwise it applies at once.
        if (SingletonMono<SceneManager>.Instance.isStartingTheGame() == true)
        {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += setMaxCo;
        }
        else
        {
            setMaxCo(SingletonMono<SceneManager>.Instance.getCurScene());
        }
    }

    public void setMaxCo(GameScene gameScene)
    {
        // The handler unsubscribes itself, so one subscription runs it once.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= setMaxCo;
        _maxCo = 9999;
    }

    public IEnumerator generateRankPayoutInfoCo()
    {
        _honorPayouts = new Dictionary<HonorPayoutModel, GUIClanHonorPayoutInfo>();

        int index = 0;
        int childCount = _list.transform.childCount;
        foreach (HonorPayoutModel model in HonorPayoutModel.getAllExcelRows())
        {
            // _currentCo starts at 0, so the first row waits a frame; with _maxCo 5 the next wait
            // comes before row 6, giving five rows per frame.
            if (--_currentCo <= 0)
            {
                yield return null;
                _currentCo = _maxCo;
            }

            GUIClanHonorPayoutInfo temp;
            // Children already under the list are reused by position before new rows are
            // instantiated.
            if (index < childCount)
            {
                temp = _list.transform.GetChild(index).GetComponent<GUIClanHonorPayoutInfo>();
            }
            else
            {
                temp = Instantiate(_prefabHonotPayoutInfo);
                temp.transform.SetParent(_list.transform);
                temp.transform.localScale = Vector3.one;
            }

            temp.init(model);
            // Add throws if the same model appears twice in the table.
            _honorPayouts.Add(model, temp);
            index++;
        }

        // Layout runs once, after all rows exist.
        _list.Reposition(false);
        _list.resize(0f, 0f);
    }

    protected override void updateData()
    {
        updateLeagueInfo();
    }

    public void updateLeagueInfo()
    {
        // The dictionary lookups below rely on the coroutine having already added a row for each
        // rank they touch.
        HonorPayoutModel newRank = HonorPayoutModel.getHonorPayout(_lastLeaderBoardPos);
        if (Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan())
        {
            if (newRank != _lastRank)
            {
                if (_lastRank != null)
                    _honorPayouts[_lastRank].updateData();
                _lastRank = newRank;
                _honorPayouts[_lastRank].updateData(true);
            }
        }
        else
        {
            if (_lastRank != null)
                _honorPayouts[_lastRank].updateData();
            _lastRank = null;
        }
    }

    public override void clickInExit()
    {
        SingletonMono<GUIManager>.Instance.hideAllDialogs(false);
    }

    public override void clickInBackgrond()
    {
        SingletonMono<GUIManager>.Instance.hideAllDialogs(false);
    }

    public override void hide()
    {
        base.hide();
        // The scroll view is the list's parent; it is reset so the next opening starts at the
        // first row.
        _list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }

    public void setLastLeague(int lastLeaderBoardPos)
    {
        _lastLeaderBoardPos = lastLeaderBoardPos;
    }
}
