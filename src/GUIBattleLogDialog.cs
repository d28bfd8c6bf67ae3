/*
 * Shows the player's battle logs in a dialog with an attack tab and a defense tab. A list of
 * replay rows sits on the left and the selected replay's details sit on the right. init caches
 * child objects by path and creates one dictionary per tab, mapping replay ID to its row, so rows
 * are reused each time the dialog opens. Opening always lands on the defense tab: updateLeftData
 * rebuilds that tab's rows through generateList and selects the newest row through
 * clickInReplayElement, which fills the right panel in updateRightData. The selected row,
 * _lastSelected, is the shared state that the view, scout and share buttons read.
 */
using Facebook.Unity;
using Prot2D.Replay;
using System;
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public class GUIBattleLogDialog : GUIDialogContent
{
    /// <summary>
    /// SIZE is used as the length of every per-tab array, so each new tab value must come before
    /// it.
    /// </summary>
    public enum EBattleLogTab
    {
        ATTACK = 0,
        DEFENSE,
        SIZE = 2,
    }
    public GUIBattleLogElement _battleLogElemntPrefab;
    public GUIBattleLogUnitUsed _battleLogUnitPrefab;
    /// <summary>
    /// Indexed by tab number; the open tab's image is white and the others are gray.
    /// </summary>
    private Image[] _tabsImagesByType;
    private UIList[] _tabsByType;
    private EBattleLogTab _tabOpen;

    //_rigthContaint
    private TextMeshProUGUI _playerName;
    private TextMeshProUGUI _playerTittle;
    private TextMeshProUGUI _levelAmount;
    private Image _levelBagde;
    private GUIClanBadge _clanBadge;
    private GameObject[] _stars;
    private TextMeshProUGUI _damage;
    private Transform _unitList;
    private UIList _spellList;
    private TextMeshProUGUI _goldAmount;
    private TextMeshProUGUI _stoneAmount;
    private TextMeshProUGUI _crownAmount;
    private GameObject _dataRight;
    private GameObject _noDataLeft;
    private GameObject _noDataRight;
    private GameObject _currentList;
    /// <summary>
    /// Index of the highlighted tab; updateLeftData compares against it to ignore a click on the
    /// tab already open.
    /// </summary>
    private int _lastTab;
    private GUIBattleLogElement _lastSelected;
    /// <summary>
    /// One dictionary per tab, mapping replay ID to its row; it outlives a hide/show so unchanged
    /// rows are reused rather than rebuilt.
    /// </summary>
    private Dictionary<string, GUIBattleLogElement>[] _allBattleLog;
    /// <summary>
    /// Collects the unit and spell boxes made by updateRightData; it is cleared whenever those
    /// panel children are destroyed.
    /// </summary>
    private List<GameObject> _toDelete;

    private GameObject _notificationBadge;
    private TextMeshProUGUI _notificationBadgeText;
    /// <summary>
    /// Set in the inspector; shows how many defense logs are in the Alert or NotSeen state.
    /// </summary>
    public GameObject _buttonNotificationBadge;
    public TextMeshProUGUI _buttonNotificationBadgeText;

    /// <summary>
    /// CanvasGroup above the list now shown; updateData sets ignoreParentGroups to true and hide
    /// sets it back to false.
    /// </summary>
    private CanvasGroup _currentCanvas;
    public UIButton _shareButton;
    private GameObject _viewReplayButton;
    private GameObject _scoutButton;
    private TextMeshProUGUI _replayExpiredText;
    /// <summary>
    /// Stops a second replay download after a successful view click until updateData clears it on
    /// the next open.
    /// </summary>
    private bool _alreadyClickInView;
    protected override void init()
    {
        base.init();
        _noDataRight = transform.Find("Common/RightContaint/NoData").gameObject;
        _dataRight = transform.Find("Common/RightContaint/Data").gameObject;
        // The detail panel stays hidden until a replay is selected, with the NoData panel showing
        // instead.
        _dataRight.SetActive(false);

        _playerTittle = transform.Find("Common/RightContaint/Data/PlayerTittle").GetComponent<TextMeshProUGUI>();
        _playerTittle = transform.Find("Common/RightContaint/Data/PlayerTittle").GetComponent<TextMeshProUGUI>();
        _playerName = transform.Find("Common/RightContaint/Data/PlayerName").GetComponent<TextMeshProUGUI>();
        _levelAmount = transform.Find("Common/RightContaint/Data/ExpCounter/Text").GetComponent<TextMeshProUGUI>();
        _levelBagde = transform.Find("Common/RightContaint/Data/ExpCounter/Image").GetComponent<Image>();
        _clanBadge = transform.Find("Common/RightContaint/Data/ClanBadge").GetComponent<GUIClanBadge>();
        _damage = transform.Find("Common/RightContaint/Data/DamageBg/DamagePercentage").GetComponent<TextMeshProUGUI>();
        _stars = new GameObject[3];
        _stars[0] = transform.Find("Common/RightContaint/Data/DamageBg/DamageStars/star01").gameObject;
        _stars[1] = transform.Find("Common/RightContaint/Data/DamageBg/DamageStars/star02").gameObject;
        _stars[2] = transform.Find("Common/RightContaint/Data/DamageBg/DamageStars/star03").gameObject;

        _goldAmount = transform.Find("Common/RightContaint/Data/Resources/GoldAmount").GetComponent<TextMeshProUGUI>();
        _stoneAmount = transform.Find("Common/RightContaint/Data/Resources/StoneAmount").GetComponent<TextMeshProUGUI>();
        _crownAmount = transform.Find("Common/RightContaint/Data/Resources/CrownAmount").GetComponent<TextMeshProUGUI>();

        _spellList = transform.Find("Common/RightContaint/Data/SpellList").GetComponent<UIList>();
        _unitList = transform.Find("Common/RightContaint/Data/UnitList").transform;

        _shareButton = transform.Find("Common/RightContaint/Data/ButtonShare").GetComponent<UIButton>();
        _viewReplayButton = transform.Find("Common/RightContaint/Data/ButtonViewReplay").gameObject;
        _scoutButton = transform.Find("Common/RightContaint/Data/ButtonScout").gameObject;
        _replayExpiredText = transform.Find("Common/RightContaint/Data/ReplayExpiredText").GetComponent<TextMeshProUGUI>();

        _noDataLeft = transform.Find("Common/LeftContaint/NoData").gameObject;

        _tabsByType = new UIList[(int)EBattleLogTab.SIZE];
        _tabsImagesByType = new Image[(int)EBattleLogTab.SIZE];

        UIList lastElement = transform.Find("Common/LeftContaint/ScrollAttack/List").GetComponent<UIList>();
        _tabsByType[(int)EBattleLogTab.ATTACK] = lastElement;
        // Both scroll lists start hidden; generateList turns on only the tab being shown.
        lastElement.transform.parent.gameObject.SetActive(false);

        Image imageGO = transform.Find("Tabs/AttackTab/Image").GetComponent<Image>();
        _tabsImagesByType[(int)EBattleLogTab.ATTACK] = imageGO;


        lastElement = transform.Find("Common/LeftContaint/ScrollDefense/List").GetComponent<UIList>();
        _tabsByType[(int)EBattleLogTab.DEFENSE] = lastElement;
        lastElement.transform.parent.gameObject.SetActive(false);

        imageGO = transform.Find("Tabs/DefenseTab/Image").GetComponent<Image>();
        _tabsImagesByType[(int)EBattleLogTab.DEFENSE] = imageGO;

        _toDelete = new List<GameObject>();
        _allBattleLog = new Dictionary<string, GUIBattleLogElement>[(int)EBattleLogTab.SIZE];
        Dictionary<string, GUIBattleLogElement> dicc = new Dictionary<string, GUIBattleLogElement>();
        _allBattleLog[(int)EBattleLogTab.ATTACK] = dicc;
        dicc = new Dictionary<string, GUIBattleLogElement>();
        _allBattleLog[(int)EBattleLogTab.DEFENSE] = dicc;
        // 0 is ATTACK, matching the tab updateData forces before it switches to defense.
        _lastTab = 0;

        // While the game is still starting, the badge count waits for the scene-loaded event;
        // otherwise the handler runs at once with the current scene.
        if (SingletonMono<SceneManager>.Instance.isStartingTheGame())
        {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += handleOnBattleMapSceneWasLoaded;
        }
        else
        {
            handleOnBattleMapSceneWasLoaded(SingletonMono<SceneManager>.Instance.getCurScene());
        }
    }

    private void handleOnBattleMapSceneWasLoaded(GameScene gameScene)
    {
        // The badge is only recounted when the loaded scene is the village.
        if (gameScene.isVillage())
        {
            checkNotificationBadge();
        }
    }

    protected override void updateData()
    {
        base.updateData();
        if (_currentCanvas != null)
        {
            _currentCanvas.ignoreParentGroups = true;
        }
        // Forcing ATTACK here makes the defense click below pass updateLeftData's same-tab check,
        // so the list is rebuilt on every open even if defense was open last time.
        _lastTab = (int)EBattleLogTab.ATTACK;
        clickInDefenseTab();
        _alreadyClickInView = false;
    }

    private void updateLeftData(EBattleLogTab eBattleLogTab)
    {
        if (_lastTab == (int)eBattleLogTab)
        {
            return;
        }
        // Grays the old tab before _lastTab moves, then whitens the new one.
        _tabsImagesByType[_lastTab].color = Color.gray;
        _lastTab = (int)eBattleLogTab;
        _tabsImagesByType[_lastTab].color = Color.white;

        // Clears the previous tab's list, detail panel and selection before the new list is built.
        resetState();
        IList<IShortReplayLog> list = null;
        if (eBattleLogTab == EBattleLogTab.ATTACK)
        {
            list = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getAttackReplaysLog();
        }
        else if (eBattleLogTab == EBattleLogTab.DEFENSE)
        {
            list = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getDefenderReplaysLog();
        }
        if (list != null && list.Count > 0)
        {
            _noDataLeft.SetActive(false);
            generateList(eBattleLogTab, list);
            // generateList lays rows out in reverse, so the log's last entry becomes the top row;
            // that row is selected automatically. Its dictionary lookup relies on generateList
            // having registered every ID.
            IShortReplayLog lastElementInList = list[list.Count - 1];
            clickInReplayElement(_allBattleLog[(int)eBattleLogTab][lastElementInList.getReplayID()]);
        }
        else
        {
            _noDataLeft.SetActive(true);
        }
    }

    private void generateList(EBattleLogTab tab, IList<IShortReplayLog> list)
    {
        UIList uilist = _tabsByType[(int)tab];
        _currentList = uilist.transform.parent.gameObject;
        _currentList.SetActive(true);
        // Each opening can switch lists, so the CanvasGroup is looked up again here and updateData
        // or hide then toggle it.
        _currentCanvas = _currentList.GetComponentInParent<CanvasGroup>();
        // A value of 1 scrolls the list back to the top.
        _currentList.GetComponent<ScrollRect>().verticalNormalizedPosition = 1F;
        Dictionary<string, GUIBattleLogElement> dicc = _allBattleLog[(int)tab];
        HashSet<string> set = new HashSet<string>();
        // Walks the log from the end; each row is moved to last sibling, so the log [A,B,C] is
        // shown as C,B,A. Known IDs reuse their row and only refresh its time text; new IDs get a
        // fresh row.
        for (int i = list.Count - 1; i >= 0; i--)
        {
            string replayID = list[i].getReplayID();
            set.Add(replayID);
            GUIBattleLogElement elementAdded = null;
            if (dicc.TryGetValue(replayID, out elementAdded))
            {
                elementAdded.updateTimeAgo();
            }
            else
            {
                elementAdded = generateElement(tab, uilist.transform, list[i]);
            }
            elementAdded.transform.SetAsLastSibling();
        }
        List<string> keyToRemove = new List<string>();
        // There are only stale rows to look for when the container holds more children than the
        // log has entries.
        if (uilist.transform.childCount > list.Count)
        {
            foreach (KeyValuePair<string, GUIBattleLogElement> pair in dicc)
            {
                if (!set.Contains(pair.Value.getLog().getReplayID()))
                {
                    keyToRemove.Add(pair.Key);
                }
            }
        }

        // Stale rows are detached before Destroy, because Destroy runs later in the frame and the
        // layout below must not count them. Removing the key lets the same ID be built again
        // later.
        for (int i = keyToRemove.Count - 1; i >= 0; i--)
        {
            Transform t = dicc[keyToRemove[i]].transform;
            t.SetParent(null);
            Destroy(t.gameObject);
            dicc.Remove(keyToRemove[i]);
        }
        _toDelete.Clear();
        uilist.transform.parent.gameObject.SetActive(true);
        // Re-lays out and resizes the list after rows were reordered, added or removed.
        uilist.Reposition(false);
        uilist.resize();
    }

    private GUIBattleLogElement generateElement(EBattleLogTab tab, Transform parent, IShortReplayLog log)
    {
        // The row gets this dialog so its click can call clickInReplayElement.
        GUIBattleLogElement result = Instantiate(_battleLogElemntPrefab);
        result.init(this);
        result.updateData(log);
        result.transform.SetParent(parent);
        // SetParent keeps world scale, so the local scale is reset to avoid inheriting the canvas
        // scale.
        result.transform.localScale = Vector3.one;
        // Add would throw on a repeated ID; generateList only calls this after TryGetValue has
        // missed.
        _allBattleLog[(int)tab].Add(log.getReplayID(), result);
        return result;
    }
    public void updateRightData(Prot2D.Replay.IShortReplayLog log)
    {
        _noDataRight.SetActive(false);
        _dataRight.SetActive(true);

        ClanInfo clanInfo = null;
        // The panel always shows the opponent: the attacker for a defense replay and the defender
        // for an attack replay.
        if (!log.isAttackReplay())
        {
            _playerName.text = log.getAttackerName();
            _levelAmount.text = log.getAttackerLevel().ToString();
            clanInfo = log.getAtkClanInfo();
        }
        else
        {
            _playerName.text = log.getDefenderName();
            _levelAmount.text = log.getDefenderLevel().ToString();
            clanInfo = log.getDefClanInfo();
        }

        // The badge is reset to the sprite's native size before it is doubled (32x32 becomes
        // 64x64), so repeated selections don't keep growing it.
        _levelBagde.SetNativeSize();
        _levelBagde.rectTransform.sizeDelta *= 2;
        
        _playerTittle.text = null;
        _clanBadge.setUp(clanInfo);

        // One star per threshold: 2 stars shows star01 and star02 and hides star03.
        _stars[0].gameObject.SetActive(log.getStars() > 0);
        _stars[1].gameObject.SetActive(log.getStars() > 1);
        _stars[2].gameObject.SetActive(log.getStars() > 2);

        // The percentage is stored as a fraction and is not rounded here: 0.75 shows as "75%".
        _damage.text = (log.getBattlePercentage() * 100F) + "%";
        _goldAmount.text = log.getGold().ToString();
        int stones = log.getStones();
        // With no stones, both the amount and its sibling Stone icon are hidden.
        if (stones <= 0)
        {
            _stoneAmount.gameObject.SetActive(false);
            _stoneAmount.transform.parent.Find("Stone").gameObject.SetActive(false);
        }
        else
        {
            _stoneAmount.gameObject.SetActive(true);
            _stoneAmount.transform.parent.Find("Stone").gameObject.SetActive(true);
            _stoneAmount.text = log.getStones().ToString();
        }
        // Crowns change is the viewed side's crowns after the battle minus its crowns before: an
        // attacker going from 120 to 135 shows "+15", a defender going from 100 to 90 shows "-10",
        // and no change shows "+0".
        int crownsChange = 0;
        int def, atk;
        log.getCrownsAfterBattle(out atk, out def);
        if (log.isAttackReplay())
        {
            crownsChange = atk - log.getAttackerCrowns();
        }
        else
        {
            crownsChange = def - log.getDefenderCrowns();
        }
        _crownAmount.text = (crownsChange >= 0 ? "+" : string.Empty) + crownsChange.ToString();
        Transform transform;
        // Boxes from the previous selection are detached and destroyed, so the counts and layout
        // are right straight away.
        for (int i = _unitList.childCount - 1; i >= 0; i--)
        {
            transform = _unitList.GetChild(i);
            transform.SetParent(null);
            Destroy(transform.gameObject);
        }
        for (int i = _spellList.transform.childCount - 1; i >= 0; i--)
        {
            transform = _spellList.transform.GetChild(i);
            transform.SetParent(null);
            Destroy(transform.gameObject);
        }
        _toDelete.Clear();
        
        MonoBehaviour mono = null;
        AttackItems items = log.getAttackItems();
        List<AttackItem> li = items.getItems();
        // Each attack item gets one box, sent to the unit list when its TID is a unit and to the
        // spell list otherwise; only the UNIT or SPELL kind is passed to init.
        for (int i = 0; i < li.Count; i++)
        {
            AttackItem ai = li[i];
            bool isUnit = ai.getTID().isUnit();
            TID tid = isUnit ? TID.TID_ATTACK_ITEM_UNIT : TID.TID_ATTACK_ITEM_SPELL;
            GUIBattleLogUnitUsed unitboxElement = Instantiate(_battleLogUnitPrefab);
            unitboxElement.init(tid, ai.getModel(), ai.getCount());
            mono = unitboxElement;
            mono.transform.SetParent(isUnit ? _unitList : _spellList.transform);
            mono.transform.localScale = Vector3.one;
            _toDelete.Add(mono.gameObject);
        }
        // An expired replay grays the share button (clickShare also refuses it), shows the expired
        // text and hides the view button.
        if (log.isExpired())
        {
            _shareButton.image.color = Color.gray;
            _replayExpiredText.gameObject.SetActive(true);
            _viewReplayButton.SetActive(false);
        }
        else
        {
            _shareButton.image.color = Color.white;
            _replayExpiredText.gameObject.SetActive(false);
            _viewReplayButton.SetActive(true);
        }
        // Scouting is offered only when the defender node is PVP or fake PVP.
        _scoutButton.SetActive(log.getDefenderNodeTID().isPVP_or_FakePVP());
        _spellList.Reposition(true);
    }

    public override void hide()
    {
        // Undoes the ignoreParentGroups set in updateData so the list canvas follows its parents
        // again.
        if (_currentCanvas != null)
        {
            _currentCanvas.ignoreParentGroups = false;
        }
        if (SingletonMono<GUIManager>.Instance != null)
        {
            SingletonMono<GUIManager>.Instance.hideDialog();
        }
        base.hide();

        if (_tabsByType == null)
        {
            return;
        }
    }

    /// <summary>
    /// Hides the current list, swaps the detail panel back to NoData and clears the highlight. This
    /// leaves _lastSelected null until something is picked.
    /// </summary>
    private void resetState()
    {
        if (_currentList != null)
        {
            _currentList.SetActive(false);
        }

        if (_dataRight.activeSelf)
        {
            _dataRight.SetActive(false);
            _noDataRight.SetActive(true);
        }
        if (_lastSelected != null)
        {
            _lastSelected.setSelected(false);
            _lastSelected = null;
        }
    }

    /// <summary>
    /// Both row clicks and updateLeftData go through here. Clicking the row already selected does
    /// nothing; otherwise the old highlight is cleared and the panel is refilled before the new row
    /// is marked.
    /// </summary>
    public void clickInReplayElement(GUIBattleLogElement log)
    {
        if (_lastSelected != null)
        {
            if (_lastSelected == log)
            {
                return;
            }
            _lastSelected.setSelected(false);
        }
        updateRightData(log.getLog());
        _lastSelected = log;
        _lastSelected.setSelected(true);
    }

    public void clickInAttackTab()
    {
        updateLeftData(EBattleLogTab.ATTACK);
    }

    public void clickInDefenseTab()
    {
        // Passes NotSeen and Seen to the replay system before the badge is recounted. Opening this
        // tab can therefore lower the count, which only includes Alert and NotSeen logs.
        Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().setAllReplaysState(ReplayLog.State.NotSeen, ReplayLog.State.Seen);
        checkNotificationBadge();
        updateLeftData(EBattleLogTab.DEFENSE);
    }

    public void clickViewReplay()
    {
        if (!_alreadyClickInView)
        {
            // Expiry is checked again through the replay system by ID, not taken from the cached
            // log, before the download starts.
            string replayID = _lastSelected.getLog().getReplayID();
            if (Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().isReplayExpired(replayID))
            {
                SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_REPLAY_EXPIRED, Color.red);
            }
            else
            {
                Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().downloadAndPlayReplay(_lastSelected.getLog().getReplayID());
                // After a successful start the flag stays set and the dialog closes; only
                // updateData clears the flag.
                _alreadyClickInView = true;
                hide();
            }
        }
    }

    public void clickInScoutButton()
    {
        // Ignored while a scene transition is running, so a second scene load isn't queued.
        if (SingletonMono<SceneManager>.Instance.getTransition().isTransitionOn())
        {
            return;
        }
        string atkID;
        // Scouts the opponent: the defender of an attack replay, or the attacker of a defense
        // replay.
        if (_lastSelected.getLog().isAttackReplay())
        {
            atkID = _lastSelected.getLog().getDefenderID();
        }
        else
        {
            atkID = _lastSelected.getLog().getAttackerID();
        }
        SingletonMono<SceneManager>.Instance.loadScene(new BattleMapScene(atkID, EScene.Scout));
    }

    private void onSuccessfulMoveTo(Point obj)
    {
        SingletonMono<BothGUIManager>.Instance.getLoading().hide();
        hide();
    }

    public void clickShare()
    {
        // Expired replays can't be shared, which matches the grayed share button.
        if (_lastSelected.getLog().isExpired())
        {
            return;
        }
        GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
        info.headerText = TID.TID_SHARE_REPLAY_CHOOSE_HEADER;
        info.mainText = TID.TID_SHARE_REPLAY_CHOOSE;
        info.oneButton = false;
        info.backGroundIsReject = false;
        info.showExitButton = true;
        // The cancel button carries the global share and the accept button the clan share; the
        // clan button is disabled when the player has no clan.
        info.buttonCancelText = TID.TID_WORD_GLOBAL;
        info.cancelMethod = clickInShareGlobal;
        info.buttonCancelColor = Color.green;
        info.buttonAcceptText = TID.TID_WORD_CLAN;
        info.acceptMethod = clickInShareClan;
        info.exitIsReject = false;
        if (!Singleton<DataPersistent>.Instance.getMainPlayer().getClanSys().hasClan())
        {
            info.buttonAcceptDisabled = true;
        }
        SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
    }

    private void clickInShareGlobal()
    {
        // Closes the confirmation dialog first, then posts the replay to chat; false means global
        // and true means clan.
        _dialog.hide();
        SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_REPLAY_SHARED, Color.white);
        SingletonMono<GUIManager>.Instance.getChat().specialMsgShareReplay(_lastSelected.getLog(), false);
    }

    private void clickInShareClan()
    {
        _dialog.hide();
        SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_REPLAY_SHARED, Color.white);
        SingletonMono<GUIManager>.Instance.getChat().specialMsgShareReplay(_lastSelected.getLog(), true);
    }

    private void checkNotificationBadge()
    {
        // Counts defense logs in the Alert or NotSeen state: 2 Alert plus 1 NotSeen shows "3", and
        // 0 hides the badge.
        int count = 0;
        IList<IShortReplayLog> list = null;
        list = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getDefenderReplaysLog();
        for (int i = 0; i < list.Count; i++)
        {
            if (list[i].getState() == ReplayLog.State.Alert || list[i].getState() == ReplayLog.State.NotSeen)
            {
                count++;
            }
        }
        if (count > 0)
        {
            // The activeSelf checks only call SetActive when the state actually changes.
            if (!_buttonNotificationBadge.activeSelf)
            {
                _buttonNotificationBadge.SetActive(true);
            }
            if (!_buttonNotificationBadgeText.gameObject.activeSelf)
            {
                _buttonNotificationBadgeText.gameObject.SetActive(true);
            }
            _buttonNotificationBadgeText.text = count.ToString();
        }
        else
        {
            if (_buttonNotificationBadge.activeSelf)
            {
                _buttonNotificationBadge.SetActive(false);
            }
            if (_buttonNotificationBadgeText.gameObject.activeSelf)
            {
                _buttonNotificationBadgeText.gameObject.SetActive(false);
            }
        }
    }
    protected void OnDestroy()
    {
        // The handler is left attached during a reload or quit; otherwise it is removed so the
        // scene manager stops calling back into this destroyed dialog.
        if (GameApplication.reLoading || GameApplication.quitting)
        {
            return;
        }
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= handleOnBattleMapSceneWasLoaded;
    }
}
