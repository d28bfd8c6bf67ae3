/*
 * Shows a scrollable list of battle log rows for one showdown. Init stores the board and hides the
 * loading wheel. Open hides every existing row, then asks the parent's battle log leaderboard for
 * that showdown's data. If the request reports completion, rows are filled at once; otherwise a
 * Cocos2D rotation spins the wheel until OnRequestComplete fills the rows and stops it.
 * UpdateRegisters reuses row children in order, instantiates prefab rows for extra entries, and
 * hides leftover children.
 */
using Cocos2D;
using UnityEngine;
using UnityEngine.UI;

public class GUIShowdownBattleLogLeaderboardView : MonoBehaviour
{
    public GameObject BattleLogRegisterViewPrefab;
    public ScrollRect ScrollRect;
    public Image LoadingWheelImage;

    private ShowdownBattleLogLeaderboard _board;
    private RectTransform _rect;
    private bool _requestingData;

    public void Init(ShowdownBattleLogLeaderboard board)
    {
        _board = board;
        _rect = GetComponent<RectTransform>();
        LoadingWheelImage.enabled = false;
    }


    public void Close()
    {
        enabled = false;
        gameObject.SetActive(false);
    }

    public void Open(ShowdownLogData data = null)
    {
        enabled = true;
        this.gameObject.SetActive(true);
        // With no argument, the parent's current showdown data is used.
        ShowdownLogData showdownData = data == null ? _board.Parent.Current.Data : data;
        // dacticate all images 
        RectTransform content = ScrollRect.content;
        int childCount = content.childCount;
        for (int i = 0; i < childCount; i++)
        {
            content.GetChild(i).gameObject.SetActive(false);
        }

        // A true result is taken as data already being available, so rows are built now; on false,
        // OnRequestComplete is left to build them when the callback fires.
        bool didRequestComplete = _board.Parent.ShowdownBattleLogLeaderboard.Request(showdownData.Id, OnRequestComplete);
        if (didRequestComplete)
        {
            UpdateRegisters();
        }
        else
        {
            _requestingData = true;
            LoadingWheelImage.enabled = true;

            // One full turn per second, repeated with no end; the action stays on the wheel's
            // transform until OnRequestComplete removes every action from it.
            var action = new CCRotateBy(1.0f, 360f);
            var rt = new CCRepeatForever(action);
            Singleton<CCActionManager>.Instance.AddAction(rt, LoadingWheelImage.transform, false);
        }
    }

    private void OnRequestComplete()
    {
        UpdateRegisters();
        _requestingData = false;
        LoadingWheelImage.enabled = false;
        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(LoadingWheelImage.transform);
    }

    private void UpdateRegisters()
    {
        RectTransform content = ScrollRect.content;

        var battleLogData = _board.LeaderboardData;
        string playerId = _board.Parent.Player.getPlayerInfo().getPlayerID();
        // With no data the component disables itself, and the rows stay hidden as Open left them.
        if (battleLogData == null)
        {
            enabled = false;
            return;
        }
        int childCount = content.childCount;
        var playerDataArray = battleLogData.Battles;
        var playerCount = playerDataArray.Count;

        // build content
        int i = 0;

        // Rows map to children by index: with 3 battles and 5 children, children 0 to 2 are reused
        // and shown and this loop's sibling hides 3 and 4; with 7 battles and 5 children, 2 new
        // prefab rows are added.
        for (; i < playerCount; i++)
        {
            GUIShowdownBattleLogRegisterView registerView = null;

            var showdownLog = playerDataArray[i];
            if (i < childCount)
            {
                // re-utilize 1 ImageWidget
                registerView = content.GetChild(i).GetComponent<GUIShowdownBattleLogRegisterView>();

                registerView.gameObject.SetActive(true);
            }
            else
            {
                // build 1 new ImageWidget
                GameObject instance = Instantiate(BattleLogRegisterViewPrefab, content);
                instance.transform.localScale = new Vector3(1f, 1f, 1f);
                registerView = instance.GetComponent<GUIShowdownBattleLogRegisterView>();
            }
            // The pivot is centred on both reused and new rows before the row fills itself from
            // its log.
            registerView.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            registerView.Init(showdownLog);
        }
        for (; i < childCount; i++)
        {
            content.GetChild(i).gameObject.SetActive(false);
        }
    }

    public ShowdownBattleLogLeaderboard ShowdownBattleLogLeaderboard
    {
        get
        {
            return _board;
        }
    }
}
