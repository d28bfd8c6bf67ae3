/*
 * Builds and highlights a table of honor payouts by leaderboard rank. `init` starts
 * `generateRankPayoutInfoCo` on the battle map's coroutine runner, which makes one row per payout
 * model and records each row in `_honorPayouts`. `setMaxCo` raises the rows-per-frame budget once
 * the battle map scene is ready. `updateLeagueInfo` then looks up the model for the stored
 * leaderboard position and moves the gray highlight to its row. It relies on that dictionary being
 * filled first.
 */
#region using

using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

#endregion

public class GUIHonorPayoutDialog : GUIDialogContent
{
    public GUIHonorPayoutInfo _prefabHonotPayoutInfo;

    private UIList _list;

    /// <summary>
    /// The model whose row is currently highlighted. It is null until the first highlight, so there
    /// is no old row to clear on that pass.
    /// </summary>
    private HonorPayoutModel _lastRank;

    private Dictionary<HonorPayoutModel, GUIHonorPayoutInfo> _honorPayouts;
    private int _lastLeaderBoardPos;

    /// <summary>
    /// `_currentCo` counts down the rows left before the coroutine yields a frame. `_maxCo` is the
    /// budget it resets to.
    /// </summary>
    private int _currentCo;
    private int _maxCo = 5;

    public GUIHonorPayoutDialog()
    {
    }

    protected override void init()
    {
        base.init();
        _list = transform.Find("Bot/Scroll/UIList").GetComponent<UIList>();
        // the rows are made over the next frames on the map's coroutine (the page waits inactive)
        SingletonMono<BattleMap>.Instance.StartCoroutine(generateRankPayoutInfoCo());
        if (SingletonMono<SceneManager>.Instance.isStartingTheGame())
        {
            // While the game is still starting, the larger budget waits for the battle map scene
            // to load. Otherwise it is applied at once.
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += setMaxCo;
        }
        else
        {
            setMaxCo(SingletonMono<SceneManager>.Instance.getCurScene());
        }
    }

    public void setMaxCo(GameScene gameScene)
    {
        // Unsubscribes itself, so the handler runs at most once per subscription.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= setMaxCo;
        _maxCo = 9999;
    }

    public IEnumerator generateRankPayoutInfoCo()
    {
        // `_maxCo` is read only here and at each reset, so a change made by `setMaxCo` applies
        // from the next reset. With a budget of 5, the first frame builds 4 rows, because the 5th
        // decrement hits 0 and yields. Later frames build 5 rows each.
        _currentCo = _maxCo;

        _honorPayouts = new Dictionary<HonorPayoutModel, GUIHonorPayoutInfo>();
        int index = 0;
        var childCount = _list.transform.childCount;

        foreach (var model in HonorPayoutModel.getAllExcelRows())
        {
            if (--_currentCo <= 0)
            {
                yield return null;
                _currentCo = _maxCo;
            }

            GUIHonorPayoutInfo temp;

            // Existing children of the list are reused by index before new ones are instantiated.
            // Children beyond the last model stay as they are.
            if (index < childCount)
            {
                temp = _list.transform.GetChild(index).GetComponent<GUIHonorPayoutInfo>();
            }
            else
            {
                temp = Instantiate(_prefabHonotPayoutInfo);
                temp.transform.SetParent(_list.transform);
                temp.transform.localScale = Vector3.one;

            }
            temp.init(model);

            // `Add` throws if the same model key is added twice.
            _honorPayouts.Add(model,temp);

            index++;
        }
        _list.Reposition();
        _list.resize(0, 0);
    }

    protected override void updateData()
    {
        updateLeagueInfo();
    }

    public void updateLeagueInfo()
    {
        HonorPayoutModel cur = HonorPayoutModel.getHonorPayout(_lastLeaderBoardPos);

        // Only a change of rank touches the rows: the old row goes back to white and the new one
        // turns gray.
        if (cur != _lastRank)
        {
            if (_lastRank != null)
            {
                HonorPayoutModel _temp = _lastRank;
                _honorPayouts[_temp].updateData();
            }

            _lastRank = cur;
            HonorPayoutModel _temp1 = _lastRank;
            _honorPayouts[_temp1].updateData(true);
        }

    }

    public override void clickInExit()
    {
        SingletonMono<GUIManager>.Instance.hideAllDialogs();
    }

    public override void clickInBackgrond()
    {
        SingletonMono<GUIManager>.Instance.hideAllDialogs();
    }

    public override void hide()
    {
        base.hide();
        // A normalized vertical position of 1 scrolls back to the top, so the list reopens at the
        // first rank.
        _list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1;
    }

    /// <summary>
    /// Only stores the position. The highlight moves on the next `updateData`.
    /// </summary>
    public void setLastLeague(int lastLeaderBoardPos)
    {
        _lastLeaderBoardPos = lastLeaderBoardPos;
    }
}
