/*
 * Displays a showdown leaderboard: bracket name and image, a completion countdown, player rows, a
 * pop-up menu per row, and attack and battle log buttons. Init stores the board and wires
 * scrolling to close the menu. Open resets state, hides rows and requests the leaderboard by
 * showdown id. An immediate result fills the rows and enables the buttons; otherwise the buttons
 * are disabled and a wheel spins until OnRequestComplete does the same. Update refreshes the
 * countdown each frame once data exists. A row click records _registerClick, which Scout then
 * uses.
 */
using Cocos2D;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

public class GUIShowdownLeaderboardView : MonoBehaviour
{
    public GameObject ShowdownRegisterViewPrefab;
    public bool IsInRankDialog;
    public TextMeshProUGUI CompleteTimeText;
    public TextMeshProUGUI BracketText;
    public TextMeshProUGUI CompletedTimeTitle;
    public Image BracketImage;
    public ScrollRect ScrollRect;
    public bool ShowdownTextAtNewLine;
    public Image LoadingWheelImage;
    public GameObject LeaderboardMenu;
    /// <summary>
    /// Index of the player row whose menu is open; -1 means none. OnRegisterClick sets it, and
    /// Scout reads and resets it.
    /// </summary>
    public int _registerClick;
    /// <summary>
    /// Index of the first row whose player id matches the main player; it is reset to -1 on each
    /// rebuild and stays -1 when the player is absent.
    /// </summary>
    int _mainPlayerAt;
    public Button AttackButton;
    public Button BattleLogButton;
    public TextMeshProUGUI AttackTextButton;

    private ShowdownLeaderboard _board;
    private RectTransform _rect;
    private bool _requestingData;

    public void Init(ShowdownLeaderboard board)
    {
        _board = board;
        _rect = GetComponent<RectTransform>();
        LoadingWheelImage.enabled = false;
        // The dialog calls Init on every data update, so the listeners are cleared first. The
        // lambda ignores the scroll position and only closes the menu.
        ScrollRect.onValueChanged.RemoveAllListeners();
        ScrollRect.onValueChanged.AddListener((Vector2 a) =>
        {
            OnScroll(null);
        });
    }
    public void Close()
    {
        enabled = false;
        gameObject.SetActive(false);
    }


    /// <summary>
    /// Makes the switch to "Completed:" and the attack button disable happen once per Open, even
    /// though Update runs every frame.
    /// </summary>
    bool didComplete = false;

    public void Open(ShowdownLogData data = null)
    {
        didComplete = false;
        this.gameObject.SetActive(true);
        enabled = true;
        LeaderboardMenu.gameObject.SetActive(false);
        // The attack label is reset only when an attack button is assigned, because views without
        // one have nothing to count.
        if (AttackButton != null)
        {
            AttackTextButton.text = string.Empty;
            AttackTextButton.color = Color.white;
        }

        ShowdownLogData showdownData = data == null ? _board.Parent.Current.Data : data;
        // dacticate all images 
        RectTransform content = ScrollRect.content;
        int childCount = content.childCount;
        for (int i = 0; i < childCount; i++)
        {
            content.GetChild(i).gameObject.SetActive(false);
        }

        // True means the data is already loaded, so rows, buttons and the attack count are set
        // now. False defers that work to OnRequestComplete, with the buttons locked meanwhile.
        bool didRequestComplete = _board.Parent.ShowdownLeaderboard.Request(showdownData.Id, OnRequestComplete);
        if (didRequestComplete)
        {
            UpdateRegisters();
            SnapToPlayer();
            EnableAttackButton();
            EnableBattleLogButton();
            UpdateAttackButton();
        }
        else
        {
            DisableAttackButton();
            DisableBattleLogButton();

            _requestingData = true;
            LoadingWheelImage.enabled = true;

            // One full turn per second, repeated; OnRequestComplete removes every action from the
            // wheel transform to stop it.
            var action = new CCRotateBy(1.0f, 360f);
            var rt = new CCRepeatForever(action);
            Singleton<CCActionManager>.Instance.AddAction(rt, LoadingWheelImage.transform, false);
        }

        var showdownId = showdownData.Bracket;
        // The bracket id from the showdown data selects the model that supplies both the bracket
        // name text and the sprite.
        var showdownModel = BaseModel<ShowdownModel>.FindByName(showdownId);

        BracketText.text = TextModel.findByNameAndReplaceLbs(showdownModel.BracketName);
        BracketImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(showdownModel.ExportName);

        // A finished showdown shows the time elapsed since completion. Otherwise a "-" placeholder
        // stays until Update writes the countdown.
        if (SingletonMono<GlobalTimePlanner>.Instance.isComplete(showdownData.CompleteCt))
        {
            var time = -SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(showdownData.CompleteCt);
            CompleteTimeText.text = TimeUtils.getTimeString(time, false, 2) + " Ago";
            CompletedTimeTitle.text = "Completed:";
        }
        else
        {
            CompletedTimeTitle.text = "Time Remaining:";
            CompleteTimeText.text = "-";
        }
    }

    private void EnableAttackButton()
    {
        if (AttackButton != null)
        {
            var image = AttackButton.GetComponent<Image>();

            var color = image.color;
            color = new Color(1, 1, 1, 1);
            // Restores opaque white, which undoes the darkening applied by DisableAttackButton.
            image.color = color;
            AttackButton.interactable = true;
        }
    }

    private void EnableBattleLogButton()
    {
        if (BattleLogButton != null)
        {
            var image = BattleLogButton.GetComponent<Image>();

            var color = image.color;
            color = new Color(1, 1, 1, 1);
            image.color = color;
            BattleLogButton.interactable = true;
        }
    }


    private void DisableAttackButton()
    {
        if (AttackButton != null)
        {
            var image = AttackButton.GetComponent<Image>();

            var color = image.color;
            // Multiplying darkens the colour, and alpha is forced back to 1: white (1,1,1,1)
            // becomes (0.65,0.65,0.65,1).
            color *= 0.65f;
            color.a = 1;
            image.color = color;
            AttackButton.interactable = false;
        }
    }

    private void DisableBattleLogButton()
    {
        if (BattleLogButton != null)
        {
            var image = BattleLogButton.GetComponent<Image>();

            var color = image.color;
            // Same darkening as the attack button: each channel is scaled by 0.65 and alpha is
            // kept at 1.
            color *= 0.65f;
            color.a = 1;
            image.color = color;
            BattleLogButton.interactable = false;
        }
    }

    private void UpdateAttackButton()
    {
        if (AttackButton == null) return;

        // The count shows only once the player has joined and the showdown has started.
        if (_board.Parent.IsJoininedShowdown && _board.Parent.Current.IsStarted)
        {

            var leaderBoardData = _board.ShowdownLeaderboardData;
            // Attacks left equal the players minus the player themself minus the opponents already
            // attacked. With 8 players and 3 attacked, 8 - 1 - 3 = 4; a result of 0 turns the
            // label red.
            var left = leaderBoardData.Players.Count - 1 - _board.Parent.Current.Data.OpponentsAttackedArr.Length;
            AttackTextButton.text = left.ToString();

            if (left == 0)
            {
                AttackTextButton.color = Color.red;
            }
            else
            {
                AttackTextButton.color = Color.white;
            }
        }
    }

    /// <summary>
    /// This mirrors the immediate-result path in Open: it unlocks the buttons, builds the rows,
    /// stops the wheel and updates the attack count.
    /// </summary>
    private void OnRequestComplete()
    {
        EnableAttackButton();
        EnableBattleLogButton();
        UpdateRegisters();
        _requestingData = false;
        LoadingWheelImage.enabled = false;

        Singleton<CCActionManager>.Instance.RemoveAllActionsFromTarget(LoadingWheelImage.transform);

        SnapToPlayer();
        UpdateAttackButton();
    }

    private void UpdateRegisters()
    {
        RectTransform content = ScrollRect.content;
        var showdownLeaderboardData = _board.ShowdownLeaderboardData;
        string playerId = _board.Parent.Player.getPlayerInfo().getPlayerID();
        // Without leaderboard data the rows stay hidden as Open left them, and no click listeners
        // are added.
        if (showdownLeaderboardData == null)
        {
            return;
        }
        int childCount = content.childCount;
        var playerDataArray = showdownLeaderboardData.Players;
        var playerCount = playerDataArray.Count;

        ShowdownModel showdown = BaseModel<ShowdownModel>.FindByName(showdownLeaderboardData.ShowdownData.Bracket);

        _mainPlayerAt = -1;
        // build content
        int i = 0;

        for (; i < playerCount; i++)
        {
            GUIShowdownPlayerRegisterView registerView = null;

            var player = playerDataArray[i];
            if (i < childCount)
            {
                // re-utilize 1 ImageWidget
                registerView = content.GetChild(i).GetComponent<GUIShowdownPlayerRegisterView>();

                registerView.gameObject.SetActive(true);
            }
            else
            {
                // build 1 new ImageWidget
                GameObject instance = Instantiate(ShowdownRegisterViewPrefab, content);
                instance.transform.localScale = new Vector3(1f, 1f, 1f);
                registerView = instance.GetComponent<GUIShowdownPlayerRegisterView>();
            }
            bool isMainPlayer = false;
            // Only the first row matching the main player id is flagged; later duplicates are not.
            if (_mainPlayerAt == -1)
            {
                isMainPlayer = player.Id == playerId;
                if (isMainPlayer) { _mainPlayerAt = i; }
            }

            registerView.GetComponent<RectTransform>().pivot = new Vector2(0.5f, 0.5f);
            registerView.Init(player, this, isMainPlayer);

            // Register buttons

            registerView.Button.onClick.RemoveAllListeners();
            // Each lambda captures its own copy of the index. Capturing i directly would make
            // every listener see the loop's final value, playerCount.
            int arg = i;
            registerView.Button.onClick.AddListener(() => OnRegisterClick(arg));
        }
        // recycle unused ImageWidget
        for (; i < childCount; i++)
        {
            content.GetChild(i).gameObject.SetActive(false);
        }
    }

    public ShowdownLeaderboard ShowdownLeaderboard
    {
        get
        {
            return _board;
        }
    }

    void Update()
    {
        // No countdown runs while a request is in flight or before any leaderboard data exists.
        if (_requestingData)
        {
            return;
        }

        if (_board.ShowdownLeaderboardData == null)
        {
            return;
        }

        var completeTime = _board.ShowdownLeaderboardData.ShowdownData.CompleteCt;
        int time = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(completeTime);
        // Once remaining time reaches zero or below, the title flips and the attack button is
        // disabled once. From then on, the text counts up the time elapsed.
        if (time <= 0)
        {
            if (!didComplete)
            {
                didComplete = true;
                CompletedTimeTitle.text = "Completed:";
                DisableAttackButton();
            }
            CompleteTimeText.text = TimeUtils.getTimeString(-time, false, 2) + " Ago";
        }
        else
        {
            CompleteTimeText.text = TimeUtils.getTimeString(time, false, 4);
        }
    }

    /// <summary>
    /// Opens the league dialog.
    /// </summary>
    public void ClickBracketInfo()
    {
        SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.LeagueDialog);
    }

    public void ClickBattlesLog()
    {
        if (_board.ShowdownLeaderboardData != null)
        {
            var remainingSeconds = SingletonMono<GlobalTimePlanner>.Instance.
                remainingTimeSec(_board.ShowdownLeaderboardData.ShowdownData.ExpireCt);
            // A negative remaining time means the expiry moment has passed. In that case, and when
            // no data is loaded, an expiry message replaces the dialog.
            if (remainingSeconds < 0)
            {
                SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_SHOWDOWN_EXPIRE_TEXT, Color.red);
            }
            else
            {
                if (this.IsInRankDialog)
                {
                    // Inside the rank dialog, this flag is set on the active object named
                    // "RankDialog" before the battle log dialog opens.
                    GameObject.Find("RankDialog").GetComponent<GUIRankDialog>().ShowShowdownOnOpenStart = true;
                }
                SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ShowdownBatteLogDialog);
            }
        }
        else
        {
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_SHOWDOWN_EXPIRE_TEXT, Color.red);
        }
    }

    public void OnRegisterClick(int index)
    {
        var data = _board.ShowdownLeaderboardData.Players[index];
        string playerId = data.Id;
        // Clicking your own row never opens the menu and clears the selection.
        if (playerId == Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID())
        {
            LeaderboardMenu.SetActive(false);
            _registerClick = -1;
            return;
        }

        // Clicking the same row while its menu is open toggles the menu closed.
        if (_registerClick == index && LeaderboardMenu.activeSelf)
        {
            LeaderboardMenu.SetActive(false);
            _registerClick = -1;
            return;
        }


        _registerClick = index;

        RectTransform content = ScrollRect.content;
        Transform cTransform = content.GetChild(index);

        // The menu moves to the clicked row's world position; the row is found by index among the
        // content's children.
        LeaderboardMenu.transform.position = cTransform.position;
        LeaderboardMenu.gameObject.SetActive(true);
    }

    /// <summary>
    /// The event data is not read; Init's scroll listener calls this with null.
    /// </summary>
    public void OnScroll(PointerEventData data)
    {
        if (LeaderboardMenu.activeSelf)
        {
            LeaderboardMenu.SetActive(false);
        }
    }

    public void ClickInAttackButton()
    {
        if (_board.ShowdownLeaderboardData != null)
        {
            // The expiry check matches ClickBattlesLog; only a showdown that has not expired
            // starts scouting from the first opponent.
            var remainingSeconds = SingletonMono<GlobalTimePlanner>.Instance.
                remainingTimeSec(_board.ShowdownLeaderboardData.ShowdownData.ExpireCt);
            if (remainingSeconds < 0)
            {
                SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_SHOWDOWN_EXPIRE_TEXT, Color.red);
            }
            else
            {
                ShowdownLeaderboard.Parent.ShowdownPlayerAttackOrder.FirstScout();
            }
        }
        else
        {
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_SHOWDOWN_EXPIRE_TEXT, Color.red);
        }
    }

    public void Scout()
    {
        // Scouting needs a row chosen through OnRegisterClick; the index is cleared afterwards, so
        // each menu choice scouts once.
        if (_registerClick == -1) return;

        var data = _board.ShowdownLeaderboardData.Players[_registerClick];
        string playerId = data.Id;
        ShowdownLeaderboard.Parent.ShowdownPlayerAttackOrder.Scout(playerId);
        _registerClick = -1;
    }

    public void SnapToPlayer()
    {
    }

    public void SnapTo(RectTransform target)
    {
        // The canvas layout is forced first, so the positions read below reflect the current
        // layout.
        Canvas.ForceUpdateCanvases();

        // This offset, in the scroll rect's local space, moves the content so the target lands
        // where the content's origin was. Only the y axis is used.
        Vector2 anchoredPosition = (Vector2)ScrollRect.transform.InverseTransformPoint(ScrollRect.content.position)
            - (Vector2)ScrollRect.transform.InverseTransformPoint(target.position);

        anchoredPosition.x = ScrollRect.content.anchoredPosition.x; // Anchoring only on y axis.

        // This is the full viewport height; the next lines shift the content down by half of it,
        // for example 300 units when the viewport is 600 tall.
        var halfRectHeight = ScrollRect.GetComponent<RectTransform>().rect.height;

        ScrollRect.content.anchoredPosition = anchoredPosition;
        ScrollRect.content.localPosition += new Vector3(0, -halfRectHeight / 2, 0);

        // The normalized position is clamped to the range 0 to 1 so the content cannot be scrolled
        // past either end.
        if (ScrollRect.verticalNormalizedPosition > 1)
        {
            ScrollRect.verticalNormalizedPosition = 1;
        }
        else if (ScrollRect.verticalNormalizedPosition < 0)
        {
            ScrollRect.verticalNormalizedPosition = 0;
        }
    }
}
