/*
 * Runs the in-game chat panel: it connects to a ChatSystem, shows global or clan messages in a
 * small recycled list and a full scrolling list, and builds the JSON chat messages the player
 * sends. Start hooks scene and player-load events so that init creates the ChatSystem once, and
 * its connect and receive events feed initChat and messageReceive. Panel state lives in
 * _chatStatus and moves between HIDE, OPEN_HALF and OPEN_FULL through openHalf, openFull and
 * hideAll. Each of these starts timed animations and registers a delayed callback that finishes
 * the change once the animation time has passed. The _globalChat flag picks which message list
 * every view reads from, and the tab choice is saved once _openFirtsTime is set.
 */
using System.Collections.Generic;
using Cocos2D;
using Prot2D.Replay;
using EvtaDor.Messages;
using SimpleJSON;
using UnityEngine;
using UnityEngine.UI;

public class GUIChat : MonoBehaviour
{
    /// <summary>
    /// The three panel states: the full list with the input field, the small list of the last few
    /// messages, or everything collapsed.
    /// </summary>
    public enum EChatStatus
    {
        OPEN_FULL,
        OPEN_HALF,
        HIDE,
    }

    /// <summary>
    /// Rich-text colour strings in RGBA hex, public and static so other chat views can share them.
    /// </summary>
    public static string CHAT_PLAYER_COLOR = "#00AAFFFF";
    public static string CHAT_CLAN_COLOR = "#B87BCBFF";
    public static string CHAT_CLAN_STATUS_COLOR = "#D7C82FFF";
    public static string CHAT_CLAN_DONATION_COLOR = "#B87BCBFF";
    /// <summary>
    /// Values stored under the saved-tab key; setTabFirstTimeOpen compares the saved string against
    /// CHAT_CLAN.
    /// </summary>
    private const string CHAT_CLAN = "CLAN";
    private const string CHAT_GLOBAL = "GLOBAL";
    private int _test;
    [Header("Movement Vars")]
    public int _maxInputCharacter = 150;
    public EChatStatus _chatStatus;
    public int _fullSize;
    public int _halfSize;
    [Header("Assing Vars")]
    public GameObject _content;
    public GameObject _contentBG;
    public Image _closeButton;
    public InputField _textInput;
    public Image _sendButton;
    public RectTransform _chatSmall;
    public UIInfiniteScroll _chatSmallScroll;
    public RectTransform _chatFull;
    public UIInfiniteScroll _chatFullScroll;
    public GameObject _enableArea;
    public RectTransform _chatBG;
    public GUIChatBubble _chatBubble;
    public Image _tabGlobal;
    public Image _tabClan;
    /// <summary>
    /// Only declared; none of the code here reads or writes it.
    /// </summary>
    private UIInfiniteScroll _currentChat;
    private TextFilter _textFilter;
    private ChatSystem _chatSystem;
    /// <summary>
    /// Number of rows the small list fills; the small scroll is given one element more than this in
    /// initChat.
    /// </summary>
    private int _numMsgsSmallChat = 7;
    /// <summary>
    /// True while the global tab is active; every list refresh and every incoming-message handler
    /// reads it to decide between the global and the clan message lists.
    /// </summary>
    private bool _globalChat = true;
    public bool _init;
    [Header("Movement Vars")]
    public float _timeAnimation = 0.2f;
    /// <summary>
    /// Set by setTabFirstTimeOpen; while it is false, a tab click does not save the choice, and
    /// openHalf runs setTabFirstTimeOpen first.
    /// </summary>
    private bool _openFirtsTime;
    /// <summary>
    /// Set by clickInReport and read by clickInReportConfirm after the player accepts the dialog.
    /// </summary>
    private ChatMessageInfo _messageToReport;
    /// <summary>
    /// Vertical offset of the show and hide moves, multiplied by the content's world scale in
    /// openHalf and hideAll.
    /// </summary>
    public float _distanceGoingDown = 0.2f;
    public float _charBoxMoveUp = 0.2f;
    /// <summary>
    /// Content position captured in Start; hideAllDelayed snaps back to it so repeated up and down
    /// moves cannot drift.
    /// </summary>
    private Vector3 _originalPos;

    public void Start()
    {
        // Captured before any move is queued, so it is the resting hidden position.
        _originalPos = _content.transform.position;
        // All three handlers run on every battle-map load; init removes itself after the first
        // run, while onBattleMapLoaded and checkMessagesInQueue stay subscribed.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += init;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += checkMessagesInQueue;
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerLoad;
        // If the main player already loaded before this component started, the load event has
        // passed, so the handler is called directly.
        if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
            onPlayerLoad(Singleton<DataPersistent>.Instance.getMainPlayer(), true);

        SingletonMono<GUIManager>.Instance.setGUIChat(this);
    }

    /// <summary>
    /// Event-signature adapter; the scene argument is ignored.
    /// </summary>
    public void init(GameScene gameScence)
    {
        init();
    }

    /// <summary>
    /// Creates the filter and ChatSystem exactly once; _init blocks a second run, so the ChatSystem
    /// handlers are never added twice. It is reached both from the scene event and from
    /// onPlayerLoad.
    /// </summary>
    public void init()
    {
        // Without the scene manager the method cannot unsubscribe, so it stops before creating
        // anything.
        if (SingletonMono<SceneManager>.Instance == null)
            return;

        if (_init)
        {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= init;
            return;
        }
        _textInput.characterLimit = _maxInputCharacter;
        _textInput.shouldHideMobileInput = false;
        _textFilter = new TextFilter();
        _chatSystem = new ChatSystem();
        // The global and clan handlers each check _globalChat, so events for the hidden tab are
        // dropped.
        _chatSystem.OnChatMessageReceived += onMessageReceive;
        _chatSystem.OnChatConnected += onChatConnected;
        _chatSystem.OnClanChatMessageReceived += onClanMessageReceive;
        _chatSystem.OnClanChatConnected += onClanChatConnected;
        _chatBubble.init(this);
        // Row components may not be ready yet; initAllChatMsgs keeps retrying until they are.
        initAllChatMsgs();

        // The panel starts collapsed, so openHalf later takes its HIDE branch and moves the
        // content into view.
        _chatStatus = EChatStatus.HIDE;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= init;
        _init = true;
    }

    /// <summary>
    /// On village loads it re-runs the main-player setup and, if the panel is hidden, reselects the
    /// saved tab.
    /// </summary>
    private void onBattleMapLoaded(GameScene gameScene)
    {
        if (gameScene.isVillage())
        {
            // The call below runs with _openFirtsTime cleared, and the old value is put back
            // afterwards so the flag ends up unchanged.
            bool tmpBool = _openFirtsTime;
            _openFirtsTime = false;
            if (Singleton<DataPersistent>.Instance.getMainPlayer() != null)
                onPlayerLoad(Singleton<DataPersistent>.Instance.getMainPlayer(), true);
            _openFirtsTime = tmpBool;
            // setTabFirstTimeOpen sets _openFirtsTime to true, so tab clicks made after this point
            // are saved.
            if (_chatStatus == EChatStatus.HIDE)
                setTabFirstTimeOpen();
        }
    }

    /// <summary>
    /// Only main-player loads matter; the handler makes sure init has run, then subscribes to
    /// clan-info changes and pushes the current clan info once.
    /// </summary>
    private void onPlayerLoad(Player p, bool mainP)
    {
        if (mainP)
        {
            init(null);
            // Removing before adding keeps a single subscription, even though this handler can run
            // once from Start and again on every village load.
            p.getClanSys().OnClanInfoChangeEvent -= onClanInfoChange;
            p.getClanSys().OnClanInfoChangeEvent += onClanInfoChange;
            onClanInfoChange(Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().getClanInfo());

            // During the tutorial the subscription is kept, so later player loads still reach this
            // handler.
            if (!SingletonMono<GameInfo>.Instance.playingTutorial)
                Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onPlayerLoad;
            if (p.getClanSys().hasClan())
                onClanInfoChange(p.getClanSys().getClanInfo());
        }
    }

    private void onClanInfoChange(ClanInfo clanInfo)
    {
    }

    /// <summary>
    /// Initialises rows from last to first; if any row throws, for example because it has no
    /// GUIChatFullMessage yet, the whole pass is retried 0.02 seconds later until it completes.
    /// </summary>
    private void initAllChatMsgs()
    {
        int i = 0;
        try
        {
            for (i = _chatFullScroll.content.childCount - 1; i >= 0; i--)
            {
                _chatFullScroll.content.GetChild(i).GetComponent<GUIChatFullMessage>().init(this);
            }
        }
        catch
        {
            SingletonMono<GlobalTimePlanner>.Instance.callInXSeconds(initAllChatMsgs, 0.02f);
        }
    }

    /// <summary>
    /// Send-button handler: the trimmed text goes to clan chat when the clan tab is active, and
    /// blank or whitespace-only input sends nothing.
    /// </summary>
    public void clickInSend()
    {
        string msg = _textInput.text.Trim();

        if (string.IsNullOrEmpty(msg))
            return;

        sendMsg(msg, !_globalChat);
        _textInput.text = string.Empty;
        _textInput.DeactivateInputField();
        activateInput();
    }

    /// <summary>
    /// Builds the normal message envelope, escapes the text, adds the sender's player node, sends
    /// it, and scrolls the full list to the bottom.
    /// </summary>
    public void sendMsg(string msg, bool clanMsg = false, TID typeMsg = TID.TID_TYPE_CHAT_MSG_NORMAL)
    {
        _chatFullScroll.moveBot();
        string toSend = msg;
        // Backslashes are doubled before quotes are escaped; with the opposite order the backslash
        // added before each quote would be doubled again. For example a"b becomes a\"b, and a\b
        // becomes a\\b.
        toSend = toSend.Replace("\\", "\\\\");
        toSend = toSend.Replace("\"", "\\\"");
        JSONNode jsonToSend = getMsgAlwaysInfo(typeMsg);
        jsonToSend["payload"]["text"] = toSend;
        jsonToSend["payload"]["player"] = getPlayerNodeInfo();
        _chatSystem.sendMessage(jsonToSend, clanMsg);
        _chatBubble.hide();
    }

    /// <summary>
    /// Sends a prebuilt JSON message; clanMsg defaults to true, so the specialMsg builders post to
    /// clan chat unless they pass false.
    /// </summary>
    public void sendSpecialMsg(JSONNode jsonToSend, bool clanMsg = true)
    {
        _chatFullScroll.moveBot();
        _chatSystem.sendMessage(jsonToSend, clanMsg);
        _chatBubble.hide();
    }

    /// <summary>
    /// The full list gets one element per message; the small list gets a fixed count of
    /// _numMsgsSmallChat + 1, whatever the message count.
    /// </summary>
    private void initChat(List<ChatMessageInfo> listMessages)
    {
        _chatFullScroll.SetNumElements(listMessages.Count);
        _chatSmallScroll.SetNumElements(_numMsgsSmallChat + 1);
    }

    private void initClanChat(List<ChatMessageInfo> listMessages)
    {
        initChat(listMessages);
        // Forces the clan tab so its lists are refreshed even when _globalChat is already false.
        clickInClanChat(true);
    }

    /// <summary>
    /// Updates whichever view is open after a new message arrives; nothing happens while the panel
    /// is hidden.
    /// </summary>
    public void messageReceive(ChatMessageInfo message)
    {
        if (_chatStatus == EChatStatus.OPEN_HALF)
        {
            //Scroll automatically the chat
            Transform lastMessage = _chatSmallScroll.content.GetChild(0);
            // The first child holds the oldest shown message; it is moved to the end and reused
            // for the new one, so the small list scrolls without creating objects.
            lastMessage.SetAsLastSibling();
            if (!lastMessage.gameObject.activeSelf)
                lastMessage.gameObject.SetActive(true);
            lastMessage.GetComponent<GUIChatSimpleMessage>().updateData(message, _textFilter);
        }
        else if (_chatStatus == EChatStatus.OPEN_FULL)
        {
            //If is Bottom, auto scroll
            if (_chatFullScroll.isInBotBorder())
            {
                // The bubble's message is found again by its timestamp, because moving the list to
                // the bottom can move or rebind its row.
                double idMsgInBubble = 0;
                if (_chatBubble.isOpen())
                    idMsgInBubble = _chatBubble.getChatMessage().getMessage().timeMsg;

                _chatFullScroll.moveBot();

                if (_chatBubble.isOpen())
                {
                    GUIChatFullMessage msg;
                    for (int i = _chatFullScroll.content.childCount - 1; i >= 0; i--)
                    {
                        msg = _chatFullScroll.content.GetChild(i).GetComponent<GUIChatFullMessage>();
                        if (msg.getMessage().timeMsg == idMsgInBubble)
                        {
                            // The bubble follows its row only while the row's anchored y is below
                            // -800; otherwise the bubble is hidden. The loop stops at the first
                            // row with a matching timestamp.
                            if (msg.GetComponent<RectTransform>().anchoredPosition.y < -800)
                                _chatBubble.updateData(msg);
                            else
                                _chatBubble.hide();
                            return;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Fills the small list from the end of the active message list: slot i takes the child at
    /// childCount - 1 - i and message Count - 1 - i. With 3 messages and 7 slots, the last three
    /// children show messages 2, 1 and 0 and the other four are turned off.
    /// </summary>
    private void updateAllSingleMsgs()
    {
        List<ChatMessageInfo> messages = _globalChat
            ? _chatSystem.getAllMessages()
            : _chatSystem.getAllClanMessages();
        // Index of the newest message; it is only used after the null check below.
        int pos = messages?.Count - 1 ?? 0;
        if (messages == null)
            return;
        int i = 0;
        for (; i < _numMsgsSmallChat; i++)
        {
            if (i < messages.Count)
            {
                _chatSmallScroll.content.GetChild(_chatSmallScroll.content.childCount - i - 1).gameObject.SetActive(true);
                GUIChatSimpleMessage chatSimpleMessage = _chatSmallScroll.content.GetChild(_chatSmallScroll.content.childCount - i - 1)
                    .GetComponent<GUIChatSimpleMessage>();
                chatSimpleMessage.updateData(messages[pos - i], _textFilter);
            }
            else
                _chatSmallScroll.content.GetChild(_chatSmallScroll.content.childCount - i - 1).gameObject.SetActive(false);
        }
        if (i < _numMsgsSmallChat)
            Debug.Log("less " + (_numMsgsSmallChat - i));
    }

    /// <summary>
    /// Turns off full-list children that have no message, counted from the end of the list, then
    /// sets the element count and jumps to the bottom; a null list leaves the rows unchanged.
    /// </summary>
    private void updateAllFullMsgs()
    {
        List<ChatMessageInfo> messages = _globalChat ? _chatSystem.getAllMessages() : _chatSystem.getAllClanMessages();
        // Extra clean if origin chat change !!!
        if (messages != null)
        {
            // When the other tab's list is shorter, rows left from the previous tab would
            // otherwise stay visible.
            for (int i = 0; i < _chatFullScroll.content.childCount; i++)
            {
                if (i >= messages.Count)
                {
                    _chatFullScroll.content.GetChild(_chatFullScroll.content.childCount - i - 1).gameObject.SetActive(false);
                }
            }
            _chatFullScroll.SetNumElements(messages.Count);
            _chatFullScroll.moveBot();
        }
    }

    /// <summary>
    /// Binds one full-list row to the message at index pos in the active list, and hides the row
    /// when pos is past the end.
    /// </summary>
    public void moveScroll(GameObject message, int pos)
    {
        List<ChatMessageInfo> messages = _globalChat ? _chatSystem.getAllMessages() : _chatSystem.getAllClanMessages();
        if (messages.Count > pos)
        {
            if (!message.activeSelf)
                message.SetActive(true);
            message.GetComponent<GUIChatFullMessage>().updateData(messages[pos], _textFilter);
        }
        else
        {
            if (message.activeSelf)
                message.SetActive(false);
        }
    }


    public void activateInput()
    {
    }

    /// <summary>
    /// Shows the full list and input field, fades out the small list, marks a popup as open and
    /// refreshes the full list; the small list is turned off later by openFullDelayed.
    /// </summary>
    public void openFull()
    {
        _chatBG.GetComponent<Image>().enabled = true;
        // Grows the list only when it is shorter than the target, so repeated calls add no resize.
        if (_chatFull.sizeDelta.y < _fullSize)
            Singleton<CCActionManager>.Instance.AddAction(new CCResizeTo(_timeAnimation,
                                                              _chatFull.sizeDelta.x,
                                                              _fullSize), _chatFull);
        if (!_contentBG.activeSelf)
            _contentBG.SetActive(true);

        if (_enableArea.activeSelf)
            _enableArea.SetActive(false);

        // The background grows to _fullSize + 120 whenever it is under _fullSize + 100; with
        // _fullSize 600, a height of 650 grows to 720, and a height of 720 is left alone.
        if (_chatBG.sizeDelta.y < _fullSize + 100)
            Singleton<CCActionManager>.Instance.AddAction(new CCResizeTo(_timeAnimation,
                                                              _chatBG.sizeDelta.x,
                                                              _fullSize + 120), _chatBG);

        if (!_chatFull.gameObject.activeSelf)
            _chatFull.gameObject.SetActive(true);
        // Alpha is set to 0 first so the fade-in starts from invisible even if the list was
        // already showing.
        _chatFull.GetComponent<CanvasGroup>().alpha = 0;
        Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0, 1), _chatFull.GetComponent<CanvasGroup>());
        foreach (Transform t in _chatFullScroll.content)
        {
            Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0, 1), t.GetComponent<CanvasGroup>());
        }
        Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1, 0), _chatSmall.GetComponent<CanvasGroup>());
        if (!_textInput.gameObject.activeSelf)
            _textInput.gameObject.SetActive(true);
        Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0, 1), _textInput.GetComponent<CanvasGroup>());
        if (!_sendButton.gameObject.activeSelf)
            _sendButton.gameObject.SetActive(true);
        Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0, 1), _sendButton.GetComponent<CanvasGroup>());
        activateInput();
        SingletonMono<GUIManager>.Instance.setSomePopUpOpen(true);

        _chatStatus = EChatStatus.OPEN_FULL;


        // Asks the planner, using _timeAnimation, to call openFullDelayed so the small list is
        // turned off only after its fade-out.
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeAnimation, openFullDelayed, _timeAnimation, 1f);
        updateAllFullMsgs();
    }

    private void openFullDelayed()
    {
        // The status check stops a late callback from hiding the small list if the panel has
        // already changed to another state.
        if (_chatStatus == EChatStatus.OPEN_FULL && _chatSmall.gameObject.activeSelf)
        {
            _chatSmall.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Shows the small list. From HIDE it slides the content up into view; from OPEN_FULL it fades
    /// out the full list and input. Either way the lists are shrunk and the tabs are shown if the
    /// player has a clan. A second call while already half open is ignored unless force is set.
    /// </summary>
    public void openHalf(bool force = false)
    {
        if (!force && _chatStatus == EChatStatus.OPEN_HALF)
            return;

        // The saved tab is applied on the first open only, because setTabFirstTimeOpen sets
        // _openFirtsTime.
        if (!_openFirtsTime)
            setTabFirstTimeOpen();

        _chatBG.GetComponent<Image>().enabled = true;

        if (_chatStatus == EChatStatus.HIDE)
        {
            // Moves up by _distanceGoingDown scaled by the content's world y-scale, the same
            // distance hideAll moves down.
            Singleton<CCActionManager>.Instance.AddAction(new CCMoveTo(_timeAnimation,
                (Vector2)_content.transform.position + Vector2.up * _distanceGoingDown * _content.transform.lossyScale.y), _content.transform);
            _closeButton.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_chat_arrow");
        }
        else
        {
            if (_contentBG.activeSelf)
                _contentBG.SetActive(false);

            Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1, 0), _chatFull.GetComponent<CanvasGroup>());
            foreach (Transform t in _chatFullScroll.content)
            {
                Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1, 0), t.GetComponent<CanvasGroup>());
            }
            if (_textInput.gameObject.activeSelf)
            {
                CanvasGroup a = _textInput.GetComponent<CanvasGroup>();
                Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1, 0), a);
            }
            

            if (_sendButton.gameObject.activeSelf)
            {
                CanvasGroup a = _sendButton.GetComponent<CanvasGroup>();
                Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1, 0), a);
            }
        }
        // Shrinks only when more than 100 units above the target; with _halfSize 300, a 720-high
        // background shrinks to 300, while one at 350 is left as it is.
        if (_chatBG.sizeDelta.y > _halfSize + 100)
            Singleton<CCActionManager>.Instance.AddAction(new CCResizeTo(_timeAnimation,
                _chatBG.sizeDelta.x,
                _halfSize), _chatBG);
        // The full list shrinks to 100 below _halfSize while it fades out.
        if (_chatFull.sizeDelta.y > _halfSize + 100)
            Singleton<CCActionManager>.Instance.AddAction(new CCResizeTo(_timeAnimation,
                _chatFull.sizeDelta.x,
                _halfSize - 100), _chatFull);

        if (!_chatSmall.gameObject.activeSelf)
            _chatSmall.gameObject.SetActive(true);
        _chatSmall.GetComponent<CanvasGroup>().alpha = 0;
        Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0, 1), _chatSmall.GetComponent<CanvasGroup>()); 
        if (!_enableArea.activeSelf)
            _enableArea.SetActive(true);
        // Marks no popup as open, the opposite of openFull.
        SingletonMono<GUIManager>.Instance.setSomePopUpOpen(false);
        _chatStatus = EChatStatus.OPEN_HALF;

        // openHalfDelayed turns off the full list only if the panel is still half open when the
        // callback runs.
        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeAnimation, openHalfDelayed, _timeAnimation, 1f);


        _chatFullScroll.verticalNormalizedPosition = 0;
        // Refreshes the small rows for the active tab so they match messages that arrived while
        // the small list was not showing.
        updateAllSingleMsgs();

        if (!_chatBubble.isFading() && !_chatBubble.isHidden())
            _chatBubble.hide();

        // The tab row is shown only for clan members; without a clan, only global chat is
        // available.
        if (Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan())
        {
            _tabClan.transform.parent.gameObject.SetActive(true);
            Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0, 1), _tabClan.GetComponent<CanvasGroup>());
            _tabGlobal.transform.parent.gameObject.SetActive(true);
            Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeInCanvasGroup(_timeAnimation, 0, 1), _tabGlobal.GetComponent<CanvasGroup>());
        }
    }

    private void openHalfDelayed()
    {
        if (_chatStatus == EChatStatus.OPEN_HALF && _chatFull.gameObject.activeSelf)
        {
            _chatFull.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Slides the content down, turns off the input-catching area and background, closes the bubble
    /// and fades out the tabs; hideAllDelayed turns off the rest once the move has had time to
    /// finish.
    /// </summary>
    public void hideAll()
    {
        if (_chatStatus == EChatStatus.HIDE)
            return;
        Singleton<CCActionManager>.Instance.AddAction(new CCMoveTo(_timeAnimation,
            (Vector2)_content.transform.position - Vector2.up * _distanceGoingDown * _content.transform.lossyScale.y), _content.transform);

        if (_contentBG.activeSelf)
            _contentBG.SetActive(false);
        if (_enableArea.activeSelf)
            _enableArea.SetActive(false);

        SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), _timeAnimation, hideAllDelayed, _timeAnimation, 1f);
        // The status changes at once, so messageReceive stops updating views during the hide
        // animation.
        _chatStatus = EChatStatus.HIDE;
        if (!_chatBubble.isFading() && !_chatBubble.isHidden())
            _chatBubble.hide();

        Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1, 0), _tabGlobal.GetComponent<CanvasGroup>());
        Singleton<CCActionManager>.Instance.AddAction(new CCActionFadeOutCanvasGroup(_timeAnimation, 1, 0), _tabClan.GetComponent<CanvasGroup>());
    }


    /// <summary>
    /// Runs after the hide animation: it turns off every panel element and snaps the content back
    /// to _originalPos.
    /// </summary>
    private void hideAllDelayed()
    {
        _chatBG.GetComponent<Image>().enabled = false;
        _closeButton.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite("gui_chat_bubble_icon");
        _chatFull.gameObject.SetActive(false);
        _chatSmall.gameObject.SetActive(false);
        _tabClan.transform.parent.gameObject.SetActive(false);
        _tabGlobal.transform.parent.gameObject.SetActive(false);
        _sendButton.gameObject.SetActive(false);
        _textInput.gameObject.SetActive(false);
        _content.transform.position = _originalPos;
    }

    /// <summary>
    /// Sets _openFirtsTime first so the tab click below saves the choice. The clan tab is restored
    /// only if it was saved and the player still has a clan; anything else falls back to global.
    /// </summary>
    private void setTabFirstTimeOpen()
    {
        _openFirtsTime = true;
        string tabSave = Singleton<SaveSys>.Instance.getString("LAST_CHAT_OPENEND", CHAT_GLOBAL, SaveSys.Mode.Local);
        if (tabSave == CHAT_CLAN && Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan())
            clickInClanChat();
        else
            clickInGlobalChat();
    }

    /// <summary>
    /// A tap on the small list expands it to the full list; in other states the tap does nothing.
    /// </summary>
    public void clickInHalfArea()
    {
        if (_chatStatus == EChatStatus.OPEN_HALF)
        {
            openFull();
        }
    }

    /// <summary>
    /// The toggle cycles HIDE to half, full to half, and half to hide.
    /// </summary>
    public void clickInDownArrowButton()
    {
        // Ignored during multi-touch or any active touch gesture.
        if (Input.touchCount > 1 || SingletonMono<TouchController>.Instance.getInputs().Count > 1 ||
            SingletonMono<TouchController>.Instance.getState() != TouchController.TouchState.NONE)
            return;
        // Ignored while a move of the content is still running, so a second slide cannot start
        // from a position in mid-animation.
        if (Singleton<CCActionManager>.Instance.NumberOfRunningActionsInTarget(_content.transform) > 0)
            return;
        if (_chatStatus == EChatStatus.HIDE)
        {
            openHalf();
        }
        else if (_chatStatus == EChatStatus.OPEN_FULL)
        {
            openHalf();
        }
        else if (_chatStatus == EChatStatus.OPEN_HALF)
        {
            hideAll();
        }
    }

    /// <summary>
    /// Opens the action bubble for a tapped row only when the message type allows it and the bubble
    /// would have buttons; otherwise the bubble is closed.
    /// </summary>
    public void clickInChatElement(GUIChatFullMessage messageClicked)
    {
        if (canOpenBubble(messageClicked.getMessage()) && _chatBubble.willHaveBubbleButtons(messageClicked))
        {
            _chatBubble.updateData(messageClicked);
        }
        else
        {
            _chatBubble.hide();
        }
    }

    /// <summary>
    /// Normal, donation-request and replay-share messages can open the bubble; system messages such
    /// as clan joins and leaves cannot.
    /// </summary>
    public bool canOpenBubble(ChatMessageInfo message)
    {
        return (message.type == TID.TID_TYPE_CHAT_MSG_NORMAL ||
                message.type == TID.TID_TYPE_CHAT_MSG_DONATION_REQUEST ||
                message.type == TID.TID_TYPE_CHAT_MSG_SHARE_REPLAY);
    }

    /// <summary>
    /// Same type set as canOpenBubble.
    /// </summary>
    public bool hasBubbleButtons(ChatMessageInfo message)
    {
        return (message.type == TID.TID_TYPE_CHAT_MSG_NORMAL ||
                message.type == TID.TID_TYPE_CHAT_MSG_DONATION_REQUEST ||
                message.type == TID.TID_TYPE_CHAT_MSG_SHARE_REPLAY);
    }

    /// <summary>
    /// Vertical movement larger than 0.001 in either direction closes a visible bubble; smaller
    /// jitter is ignored.
    /// </summary>
    public void onScrollMove(Vector2 move)
    {
        if (move.y > 0.001f || move.y < -0.001f)
        {
            // Skipped when the bubble is already fading or hidden, so hide is not started again.
            if (!_chatBubble.isFading() && !_chatBubble.isHidden())
                _chatBubble.hide();
        }
    }

    public EChatStatus getChatStatus()
    {
        return _chatStatus;
    }

    /// <summary>
    /// The ChatSystem exists only if init ran, hence the null check.
    /// </summary>
    private void OnDestroy()
    {
        if (_chatSystem != null)
            _chatSystem.dispose();
    }

    public TextFilter getTextFilter()
    {
        return _textFilter;
    }

    /// <summary>
    /// Ignored while a scene transition is running; otherwise it loads the battle map in scout mode
    /// for the given id.
    /// </summary>
    public void clickInScout(string id)
    {
        if (SingletonMono<SceneManager>.Instance.getTransition().isTransitionOn())
            return;
        SingletonMono<SceneManager>.Instance.loadScene(new BattleMapScene(id, EScene.Scout));
    }

    private void onSuccessfulMoveTo(Point obj)
    {
        SingletonMono<BothGUIManager>.Instance.getLoading().hide();
        openHalf();
    }

    /// <summary>
    /// Opens the clan dialog for the given clan if that dialog exists, and drops the panel to half
    /// size either way.
    /// </summary>
    public void clickInViewClan(string clanId)
    {
        if (SingletonMono<SceneManager>.Instance.getTransition().isTransitionOn())
            return;
        GUIDialogContent dialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.ClanDialog);
        if (dialog != null)
        {
            dialog.GetComponent<GUIClanDialog>().setClanIdToRequest(clanId);
            SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ClanDialog);
        }
        openHalf();
    }

    /// <summary>
    /// Hands the player name and id to the donate dialog, then shrinks the panel and closes the
    /// bubble.
    /// </summary>
    public void clickInDonate(string playerName, string playerId)
    {
        GUIDialogContent dialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.DonateTroopDialog);
        if (dialog != null)
        {
            dialog.GetComponent<GUIDonateTroopDialog>().setPlayerNameAndIdToRequest(playerName, playerId);
            SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.DonateTroopDialog);
        }
        openHalf();
        _chatBubble.hide();
    }

    /// <summary>
    /// Does nothing during a scene transition. Otherwise an expired replay only shows a message,
    /// and a live one is handed to the replay system to download and play.
    /// </summary>
    public void clickInWatchReplay(string replayID, double replayExpireTime)
    {
        if (SingletonMono<SceneManager>.Instance.getTransition().isTransitionOn())
            return;
        openHalf();
        _chatBubble.hide();

        if (SingletonMono<GlobalTimePlanner>.Instance.isComplete(replayExpireTime))
        {
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_REPLAY_EXPIRED, Color.red);
        }
        else
        {
            if (!Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().downloadAndPlayReplay(replayID))
                return;
        }
    }

    /// <summary>
    /// Stores the message and asks for confirmation; clickInReportConfirm sends the stored message
    /// only if the player accepts.
    /// </summary>
    public void clickInReport(ChatMessageInfo message)
    {
        _messageToReport = message;

        GUIConfirmationDialogInfo confirmInfo = new GUIConfirmationDialogInfo();
        confirmInfo.headerText = TID.TID_REPORT_CONFIRMATION_HEADER;
        confirmInfo.mainText = TID.TID_REPORT_CONFIRMATION;
        confirmInfo.oneButton = false;
        confirmInfo.acceptMethod = clickInReportConfirm;
        confirmInfo.cancelMethod = null;
        SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(confirmInfo);
    }

    /// <summary>
    /// Sends the reporter id, the reported player's id, the plain text and the timestamp of
    /// _messageToReport as one JSON string argument to the report command.
    /// </summary>
    public void clickInReportConfirm()
    {
        JSONNode jsonToSend = JSONNode.Parse("{}");
        jsonToSend["reporterId"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        jsonToSend["reporteeId"] = _messageToReport.playerId;
        jsonToSend["msg"] = _messageToReport.plainText;
        jsonToSend["msgDate"].AsDouble = _messageToReport.timeMsg;
        Prot2D.Game.Client.sendCmd(Prot2D.Game.CMD.ReportBadBehaviour, new string[] {jsonToSend.ToString()});
        _chatBubble.hide();
        openHalf();
        SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_MSG_REPORT, Color.white);
    }

    /// <summary>
    /// Switches to the global tab and refreshes both lists. A repeated click is ignored unless
    /// force is set, and the choice is saved to local and server storage once the first-open tab
    /// has been applied.
    /// </summary>
    public void clickInGlobalChat(bool force = false)
    {
        if (!force && _globalChat)
            return;
        _tabGlobal.color = Color.white;
        _tabClan.color = Color.grey;
        _globalChat = true;

        updateAllSingleMsgs();
        updateAllFullMsgs();

        if (!_chatBubble.isFading() && !_chatBubble.isHidden())
            _chatBubble.hide();

        if (_openFirtsTime)
            Singleton<SaveSys>.Instance.setString("LAST_CHAT_OPENEND", CHAT_GLOBAL, SaveSys.Mode.LocalAndServer);
    }

    /// <summary>
    /// Switches to the clan tab; without a clan it falls through to the global tab with the same
    /// force flag.
    /// </summary>
    public void clickInClanChat(bool force = false)
    {
        if (!force && !_globalChat)
            return;

        if (!Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan())
        {
            clickInGlobalChat(force);
            return;
        }
        _tabGlobal.color = Color.grey;
        _tabClan.color = Color.white;
        _globalChat = false;
        // While the panel is hidden, the lists are not refreshed here; openHalf and openFull
        // refresh them when the panel is shown.
        if (_chatStatus != EChatStatus.HIDE)
        {
            updateAllSingleMsgs();
            updateAllFullMsgs();
        }

        if (!_chatBubble.isFading() && !_chatBubble.isHidden())
            _chatBubble.hide();

        if (_openFirtsTime)
            Singleton<SaveSys>.Instance.setString("LAST_CHAT_OPENEND", CHAT_CLAN, SaveSys.Mode.LocalAndServer);
    }

    /// <summary>
    /// A connect event for the inactive tab is ignored.
    /// </summary>
    private void onChatConnected(List<ChatMessageInfo> listMessages)
    {
        if (!_globalChat)
            return;
        initChat(listMessages);
    }

    public void onMessageReceive(ChatMessageInfo message)
    {
        if (!_globalChat)
            return;
        // The element count is updated before messageReceive so the full list has a slot for the
        // new message.
        _chatFullScroll.SetNumElements(_chatSystem.getAllMessages().Count);
        messageReceive(message);
    }

    private void onClanChatConnected(List<ChatMessageInfo> listMessages)
    {
        if (_globalChat)
            return;
        initClanChat(listMessages);
    }

    public void onClanMessageReceive(ChatMessageInfo message)
    {
        if (_globalChat)
            return;
        _chatFullScroll.SetNumElements(_chatSystem.getAllClanMessages().Count);
        messageReceive(message);
    }

    public ChatSystem getChatSys()
    {
        return _chatSystem;
    }

    /// <summary>
    /// Runs on every battle-map load and handles the queue only if it holds messages.
    /// </summary>
    private void checkMessagesInQueue(GameScene GameScene)
    {
        if (!SingletonMono<MessageQueue>.Instance.containsMessages("ChatIn"))
            return;

        processMessagesInQueue();
    }

    /// <summary>
    /// Telegrams of the two replay-share types each post the player's most recent replay and show a
    /// confirmation. Other telegrams are skipped, but the whole queue is cleared afterwards.
    /// </summary>
    private void processMessagesInQueue()
    {
        IShortReplayLog replay = null;
        bool postInGlobalMsg = false;
        foreach (Telegram msg in SingletonMono<MessageQueue>.Instance.getMessageQueue("ChatIn"))
        {
            // The flag is passed as the clan flag of specialMsgShareReplay, so a global share
            // sends with clan set to false and a clan share with true.
            if (msg.msg == MessageType.Msg_ShareRecentlyReplayInGlobal)
                postInGlobalMsg = false;
            else if (msg.msg == MessageType.Msg_ShareRecentlyReplayInClan)
                postInGlobalMsg = true;
            else
                continue;
            replay = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMostRecentlyReplay();
            SingletonMono<GUIManager>.Instance.getChat().specialMsgShareReplay(replay, postInGlobalMsg);
            SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_REPLAY_SHARED, Color.white);
        }
        SingletonMono<MessageQueue>.Instance.clearMessages("ChatIn");
    }

    /// <summary>
    /// Donation request for clan chat; it includes the sender's player node and the used and
    /// maximum housing space, for example currSupp 12 and maxSupp 30.
    /// </summary>
    public void specialMsgRequestDonation()
    {
        JSONNode jsonToSend = getMsgAlwaysInfo(TID.TID_TYPE_CHAT_MSG_DONATION_REQUEST);
        jsonToSend["payload"]["textTID"].AsInt = (int) TID.TID_TYPE_CHAT_MSG_DONATION_REQUEST;
        jsonToSend["payload"]["player"] = getPlayerNodeInfo();
        SupportSys supportSys = Singleton<DataPersistent>.Instance.getMainPlayer().getSupportSys();
        int currSupp = supportSys.getHousingSpaceAllUnits();
        int maxSupp = supportSys.getMaxHousingSpace();
        jsonToSend["payload"]["currSupp"].AsInt = currSupp;
        jsonToSend["payload"]["maxSupp"].AsInt = maxSupp;
        sendSpecialMsg(jsonToSend);
    }

    /// <summary>
    /// Announces a finished donation. Each unit type is packed as short keys: t is the unit TID, n
    /// the count and l the level, so 3 level-2 units become {"t":tid,"n":3,"l":2}.
    /// </summary>
    public void specialMsgDonationDone(string playerName, UnitProfiles units, float arriveIn)
    {
        JSONNode jsonToSend = getMsgAlwaysInfo(TID.TID_TYPE_CHAT_MSG_DONATION_DONE);
        jsonToSend["payload"]["textTID"].AsInt = (int) TID.TID_TYPE_CHAT_MSG_DONATION_DONE;
        jsonToSend["payload"]["enemyName"] = playerName;
        jsonToSend["payload"]["time"].AsFloat = arriveIn;
        JSONArray jsonUnitArray = new JSONArray();
        JSONNode jsonUnitProfile;
        foreach (UnitProfiles.UnitPrototypeData profileData in units.getUnitPrototypes())
        {
            jsonUnitProfile = JSONNode.Parse("{}");
            jsonUnitProfile["t"].AsInt = (int) profileData.tid;
            jsonUnitProfile["n"].AsInt = (int) profileData.count;
            jsonUnitProfile["l"].AsInt = profileData.level;
            jsonUnitArray.Add(jsonUnitProfile);
        }
        jsonToSend["payload"]["donation"] = jsonUnitArray;
        sendSpecialMsg(jsonToSend);
    }

    /// <summary>
    /// Join, leave, kick, promote and demote announcements carry only the type, echoed as textTID,
    /// plus a player name and role where given.
    /// </summary>
    public void specialMsgJoinToClan()
    {
        JSONNode jsonToSend = getMsgAlwaysInfo(TID.TID_TYPE_CHAT_MSG_CLAN_JOIN);
        jsonToSend["payload"]["textTID"].AsInt = (int) TID.TID_TYPE_CHAT_MSG_CLAN_JOIN;
        sendSpecialMsg(jsonToSend);
    }

    public void specialMsgLeftToClan()
    {
        JSONNode jsonToSend = getMsgAlwaysInfo(TID.TID_TYPE_CHAT_MSG_CLAN_LEFT);
        jsonToSend["payload"]["textTID"].AsInt = (int) TID.TID_TYPE_CHAT_MSG_CLAN_LEFT;
        sendSpecialMsg(jsonToSend);
    }

    public void specialMsgKickOutClan(string playerName)
    {
        JSONNode jsonToSend = getMsgAlwaysInfo(TID.TID_TYPE_CHAT_MSG_CLAN_KICK_OUT);
        jsonToSend["payload"]["textTID"].AsInt = (int) TID.TID_TYPE_CHAT_MSG_CLAN_KICK_OUT;
        jsonToSend["payload"]["enemyName"] = playerName;
        sendSpecialMsg(jsonToSend);
    }

    public void specialMsgPromotedClan(string playerName, int newRoleTID)
    {
        JSONNode jsonToSend = getMsgAlwaysInfo(TID.TID_TYPE_CHAT_MSG_CLAN_PROMOTE);
        jsonToSend["payload"]["textTID"].AsInt = (int) TID.TID_TYPE_CHAT_MSG_CLAN_PROMOTE;
        jsonToSend["payload"]["enemyName"] = playerName;
        jsonToSend["payload"]["clanRole"].AsInt = newRoleTID;
        sendSpecialMsg(jsonToSend);
    }

    public void specialMsgDemotedClan(string playerName, int newRoleTID)
    {
        JSONNode jsonToSend = getMsgAlwaysInfo(TID.TID_TYPE_CHAT_MSG_CLAN_DEMOTE);
        jsonToSend["payload"]["textTID"].AsInt = (int) TID.TID_TYPE_CHAT_MSG_CLAN_DEMOTE;
        jsonToSend["payload"]["enemyName"] = playerName;
        jsonToSend["payload"]["clanRole"].AsInt = newRoleTID;
        sendSpecialMsg(jsonToSend);
    }

    /// <summary>
    /// The sender's own stats go at the top level; the payload holds the replay id, expiry, result,
    /// and attacker and defender nodes taken from the replay itself.
    /// </summary>
    public void specialMsgShareReplay(IShortReplayLog replay, bool postInClanMsg)
    {
        JSONNode jsonToSend = getMsgAlwaysInfo(TID.TID_TYPE_CHAT_MSG_SHARE_REPLAY);
        jsonToSend["playerID"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        jsonToSend["playerLevel"].AsInt = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel();
        jsonToSend["playerHonor"].AsInt = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getHonor();
        jsonToSend["playerCrown"].AsInt = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getCrowns();
        jsonToSend["league"].AsInt = (int) Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getLeague();
        jsonToSend["leaguelevel"].AsInt = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getLeagueLevel();

        JSONNode jsonPayload = jsonToSend["payload"];
        jsonPayload["replayID"] = replay.getReplayID();
        jsonPayload["replayExpireTime"].AsDouble = replay.getExpireTime();
        // Percentage is scaled to a whole number and truncated, so 0.876 becomes 87.
        jsonPayload["d"].AsInt = (int) (replay.getBattlePercentage() * 100);
        jsonPayload["s"].AsInt = replay.getStars();
        int enemyCrownDiff, attackerCrownDiff;
        // The out arguments come in attacker, enemy order.
        replay.getCrownsBattleDiff(out attackerCrownDiff, out enemyCrownDiff);
        jsonPayload["PCrownsDif"].AsInt = attackerCrownDiff;
        jsonPayload["ECrownsDif"].AsInt = enemyCrownDiff;

        // jsonData refers to the same node as jsonPayload, so writes through it land in the
        // payload; SimpleJSON creates the nested player object when its first key is written.
        JSONNode jsonData = jsonPayload;
        jsonData["player"]["playerName"] = replay.getAttackerName();
        jsonData["player"]["playerLevel"].AsInt = replay.getAttackerLevel();
        jsonData["player"]["playerHonor"].AsInt = replay.getAttackerHonor();
        jsonData["player"]["playerCrown"].AsInt = replay.getAttackerCrowns();
        jsonData["player"]["league"].AsInt = (int) replay.getAttackerLeague();
        jsonData["player"]["leaguelevel"].AsInt = replay.getAttackerLeagueLevel();
        jsonData["player"]["chatMapType"] = replay.getAttackerNodeTID().ToStringAsInt();

        // Clan fields are written only when the attacker has clan info, so readers must treat them
        // as optional.
        if (replay.getAtkClanInfo() != null)
        {
            jsonData["player"]["clanID"] = replay.getAtkClanInfo().id;
            jsonData["player"]["clanTag"] = replay.getAtkClanInfo().tag;
            jsonData["player"]["clanHonor"].AsInt = replay.getAtkClanInfo().honor;
            jsonData["player"]["clanBannerColor"].AsInt = replay.getAtkClanInfo().iconBannerColor;
            jsonData["player"]["clanIcon"].AsInt = replay.getAtkClanInfo().iconSymbol;
            jsonData["player"]["clanIconColor"].AsInt = replay.getAtkClanInfo().iconSymbolColor;
        }

        jsonData = jsonPayload;
        jsonData["enemy"]["playerName"] = replay.getDefenderName();
        jsonData["enemy"]["playerLevel"].AsInt = replay.getDefenderLevel();
        jsonData["enemy"]["playerHonor"].AsInt = replay.getDefenderHonor();
        jsonData["enemy"]["playerCrown"].AsInt = replay.getDefenderCrowns();
        jsonData["enemy"]["league"].AsInt = (int) replay.getDefenderLeague();
        jsonData["enemy"]["leaguelevel"].AsInt = replay.getDefenderLeagueLevel();
        jsonData["enemy"]["chatMapType"] = replay.getDefenderNodeTID().ToStringAsInt();

        if (replay.getDefClanInfo() != null)
        {
            jsonData["enemy"]["clanID"] = replay.getDefClanInfo().id;
            jsonData["enemy"]["clanTag"] = replay.getDefClanInfo().tag;
            jsonData["enemy"]["clanHonor"].AsInt = replay.getDefClanInfo().honor;
            jsonData["enemy"]["clanBannerColor"].AsInt = replay.getDefClanInfo().iconBannerColor;
            jsonData["enemy"]["clanIcon"].AsInt = replay.getDefClanInfo().iconSymbol;
            jsonData["enemy"]["clanIconColor"].AsInt = replay.getDefClanInfo().iconSymbolColor;
        }
        sendSpecialMsg(jsonToSend, postInClanMsg);
    }

    public void specialMsgOnlineClan()
    {
    }

    public void specialMsgOfflineClan()
    {
    }

    /// <summary>
    /// Builds the envelope every outgoing message shares: type, the current time in seconds from
    /// the planner, sender id and name, and an empty payload object for the caller to fill.
    /// </summary>
    public JSONNode getMsgAlwaysInfo(TID type = TID.TID_TYPE_CHAT_MSG_NORMAL)
    {
        JSONNode jsonToSend = JSONNode.Parse("{}");
        jsonToSend["type"].AsInt = (int) type;
        jsonToSend["time"].AsDouble = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
        jsonToSend["playerID"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerID();
        jsonToSend["playerName"] = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerName();
        jsonToSend["payload"] = JSONNode.Parse("{}");
        return jsonToSend;
    }

    /// <summary>
    /// Snapshot of the main player's profile for a message; the six clan fields are added only when
    /// the player is in a clan.
    /// </summary>
    public JSONNode getPlayerNodeInfo()
    {
        JSONNode jsonPlayer = JSONNode.Parse("{}");
        Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        jsonPlayer["playerID"] = mainPlayer.getPlayerInfo().getPlayerID();
        jsonPlayer["playerName"] = mainPlayer.getPlayerInfo().getPlayerName();
        jsonPlayer["playerLevel"].AsInt = mainPlayer.getPlayerInfo().getPlayerLevel();
        jsonPlayer["playerHonor"].AsInt = mainPlayer.getPlayerInfo().getHonor();
        jsonPlayer["playerCrown"].AsInt = mainPlayer.getPlayerInfo().getCrowns();
        jsonPlayer["league"].AsInt = (int) mainPlayer.getPlayerInfo().getLeague();
        jsonPlayer["leaguelevel"].AsInt = mainPlayer.getPlayerInfo().getLeagueLevel();

        if (mainPlayer.getClanSys().hasClan())
        {
            jsonPlayer["clanID"] = mainPlayer.getClanSys().getClanInfo().id;
            jsonPlayer["clanTag"] = mainPlayer.getClanSys().getClanInfo().tag;
            jsonPlayer["clanHonor"].AsInt = mainPlayer.getClanSys().getClanInfo().honor;
            jsonPlayer["clanBannerColor"].AsInt = mainPlayer.getClanSys().getClanInfo().iconBannerColor;
            jsonPlayer["clanIcon"].AsInt = mainPlayer.getClanSys().getClanInfo().iconSymbol;
            jsonPlayer["clanIconColor"].AsInt = mainPlayer.getClanSys().getClanInfo().iconSymbolColor;
        }
        return jsonPlayer;
    }
}
