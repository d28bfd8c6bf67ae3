/*
 * Drives the battle-map HUD for attacks, scouting and replays. Awake fills the defender's name and
 * level and sets up the loot, resource and crown counters from the battle manager's battle info,
 * then waits for the battle-map scene-loaded event. That handler sets button visibility by scene
 * type and only then subscribes to the battle controller's star, percentage, time, start and end
 * events. When the battle ends, a one-second timer calls ShowEndBattleGUI, which hides the HUD and
 * opens the end dialog; outside replays it first chains the crowns dialog and, when a league
 * promotion is pending, the promotion dialog. goHome and OnDestroy remove the subscriptions again.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class AttackGUIManager : SingletonMono<AttackGUIManager>
{
    public CloudsController _clouds;

    /// <summary>
    /// _endDialog and _starCounter are assigned only through setEndDialog and setStarCounter, and
    /// the end-of-battle and star handlers use them without null checks, so both must be set before
    /// those events fire.
    /// </summary>
    protected EndDialog _endDialog;
    protected StarsCounter _starCounter;
    /// <summary>
    /// Looked up under AttackingHUD in Awake and replaceable later through setTimeCounter.
    /// </summary>
    protected TimeCounter _timeCounter;

    protected GameObject _attackingObjects;

    // For the missions GUI.
    public GUIStandardText _playerNameText;
    public GUIStandardText _playerLevelText;
    public Image _playerLevelBadge;
    public TextMeshProUGUI _playerTittle;
    public TextMeshProUGUI AvailableLootText;

    public GUIClanBadge _playerClanBadge;

    public GUIStandardText _treasureAmountText;

    protected BattleManager _battleManager;

    protected GameObject _preBattleTexts;
    protected GameObject _battleTexts;

    public GameObject endBattleButton;

    public TextMeshProUGUI _speedButtonText;

    /// <summary>
    /// Switches the end flow: replays go straight to the end dialog and never show the end-battle
    /// button.
    /// </summary>
    public bool isReplay = false;

    public GUIShowdownAttack GUIAttackShowdown;

    /// <summary>
    /// Set by the first playAgain call and never cleared in this class, so only the first tap
    /// restarts the replay.
    /// </summary>
    private bool _clickInReplay;

    public override void Awake()
    {
        base.Awake();

        // If AttackingHUD or any of the HUD paths below is missing, Find returns null and the
        // following member access throws, so these children must exist before init writes into
        // them.
        _attackingObjects = transform.Find("AttackingHUD").gameObject;
        _timeCounter = _attackingObjects.GetComponentInChildren<TimeCounter>();
        if (_timeCounter != null)
            _timeCounter.init();

        // GameObject.Find only finds active objects, so the end-battle button must be active in
        // the scene at load; it stays hidden until changeToAttackingMode shows it.
        endBattleButton = GameObject.Find("EndBattleButton");
        endBattleButton.SetActive(false);

        _playerNameText = this.transform.Find("HUD/Texts/Defender/NamePlayerText").GetComponent<GUIStandardText>();
        _playerLevelText = this.transform.Find("HUD/Texts/Defender/LevelPlayerText").GetComponent<GUIStandardText>();
        _playerLevelBadge = this.transform.Find("HUD/Texts/Defender/LevelPlayerText/Background").GetComponent<Image>();
        _playerTittle = this.transform.Find("HUD/Texts/Defender/PlayerTitle").GetComponent<TextMeshProUGUI>();

        _playerClanBadge = this.transform.Find("HUD/Texts/Defender/ClanBadge").GetComponent<GUIClanBadge>();

        // The pre-battle texts stay visible until the battle starts; the battle texts are hidden
        // now and swapped in by changeToAttackingMode.
        _preBattleTexts = GameObject.Find("PreBattle");
        _battleTexts = GameObject.Find("Battle");

        _battleTexts.SetActive(false);

        init(BattleMap.Instance.getAttackManager());

        // Controller events are not subscribed here but in the scene-loaded handler, so the HUD
        // receives no battle updates before that event fires.
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoadedHandler;

        // Turns off only this component's Unity callbacks; the GameObject stays active and the
        // event handlers still run.
        this.enabled = false;
    }

    private void init(BattleManager attackManager)
    {
        _battleManager = attackManager;

        BattleInfo battleInfo = attackManager.getBattleController().getBattleInfo();

        _playerNameText.setText(battleInfo.getName());
        string level = battleInfo.getLevel().ToString();
        _playerLevelText.setText(level);

        // i is pre-incremented only when a counter is found, so indices stay consecutive: if
        // TreasureCounter02 is missing, TreasureCounter03 receives index 1 instead of 2.
        int i = 0;

        Transform treasure;

        treasure = transform.Find("HUD/Counters/LeftGroup/TreasureCounter01");
        if (treasure != null)
            treasure.GetComponent<BattleTreasureCounter>().init(attackManager, i);

        treasure = transform.Find("HUD/Counters/LeftGroup/TreasureCounter02");
        if (treasure != null)
            treasure.GetComponent<BattleTreasureCounter>().init(attackManager, ++i);

        treasure = transform.Find("HUD/Counters/LeftGroup/TreasureCounter03");
        if (treasure != null)
            treasure.GetComponent<BattleTreasureCounter>().init(attackManager, ++i);

        // Unlike the treasure counters, these lookups have no null check and throw if a counter
        // object is missing.
        transform.Find("HUD/Counters/LeftGroup/GoldCounter").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
        transform.Find("HUD/Counters/LeftGroup/StoneCounter").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
        transform.Find("HUD/Counters/LeftGroup/CrownCounter").gameObject.GetComponent<BattleCrownCounter>().init(attackManager);
        
        transform.Find("HUD/Counters/RightGroup/GoldCounterEnemy").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);
        transform.Find("HUD/Counters/RightGroup/StoneCounterEnemy").gameObject.GetComponent<BattleResourceCounter>().init(attackManager);

        // In the tutorial the battle info's current-second value is overwritten with a fixed
        // number.
        if (GameInfo.Instance.playingTutorial)
        {
            BattleMap.Instance.getAttackManager().getBattleController().getBattleInfo().setCurSec( 2592000 );
        }
    }

    /// <summary>
    /// unRegister removes the same five handlers; removing a handler that is not subscribed has no
    /// effect, so calling it from both goHome and OnDestroy changes nothing the second time.
    /// </summary>
    protected void register(BattleManager attackManager)
    {
        attackManager.getBattleController().OnCurStarsChanged += updateStarsCounter;
        attackManager.getBattleController().OnCurPercentageDestroyedChanged += updatePercentageDestroyed;
        attackManager.getBattleController().OnTimeChanged += updateTime;
        attackManager.getBattleController().OnPostEndBattle += endBattle;
        attackManager.getBattleController().OnStartBattle += startBattle;
    }

    protected void unRegister(BattleManager attackManager)
    {
        attackManager.getBattleController().OnCurStarsChanged -= updateStarsCounter;
        attackManager.getBattleController().OnCurPercentageDestroyedChanged -= updatePercentageDestroyed;
        attackManager.getBattleController().OnTimeChanged -= updateTime;
        attackManager.getBattleController().OnPostEndBattle -= endBattle;
        attackManager.getBattleController().OnStartBattle -= startBattle;
    }

    public void OnDestroy()
    {
        // While the application is reloading or quitting, the handlers are left subscribed and
        // nothing else runs.
        if (GameApplication.reLoading || GameApplication.quitting)
            return;

        unRegister(_battleManager);

        if(SingletonMono<SceneManager>.Instance != null)
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoadedHandler;

    }

    /// <summary>
    /// This overload passes both the star count and the destroyed percentage to the star counter;
    /// the int overload below forwards only the star count.
    /// </summary>
    public void updateStarsCounter(int stars, float currentDestroyed)
    {
        _starCounter.updateData(stars, currentDestroyed);
    }

    public void updateStarsCounter(int stars, int inc)
    {
        _starCounter.updateStars(stars);
    }

    public void updatePercentageDestroyed(float currentDestroyed)
    {
        _starCounter.updatePercentageDestroyed(currentDestroyed);
    }

    /// <summary>
    /// Hides the attack-unit buttons, both HUD roots, the pre-battle texts and the star counter, so
    /// that only the end dialogs remain on screen.
    /// </summary>
    protected void disableAllGUI()
    {
        GameObject obj = GameObject.Find("ViewAttackUnitsButtons");

        if (obj != null)
            obj.SetActive(false);

        obj = transform.Find("AttackingHUD").gameObject;
        if (obj != null)
            obj.SetActive(false);

        obj = transform.Find("HUD").gameObject;
        if (obj != null)
            obj.SetActive(false);

        _preBattleTexts.SetActive(false);

        Transform tr = transform.Find("StarCounter");
        if (tr != null)
            tr.gameObject.SetActive(false);
    }

    /// <summary>
    /// Only asks the controller to end the battle; the HUD reacts later through OnPostEndBattle.
    /// </summary>
    public void clickInEndBattleHUD()
    {
        _battleManager.getBattleController().endTheBattle();
    }

    private void endBattle()
    {
        // Ignores the end event when the battle never started, so no end dialog is shown in that
        // case.
        if (!BattleMap.Instance.getAttackManager().getBattleController().isBattleStarted())
            return;

        GlobalTimePlanner gtp = SingletonMono<GlobalTimePlanner>.Instance;

        // ShowEndBattleGUI is scheduled one second from now under a fresh ID, so the battle HUD
        // stays visible for that second before disableAllGUI runs.
        float delay = 1f;
        double time = delay * 1;

        gtp.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), time, ShowEndBattleGUI, 1f, 1f);
    }
    // Para poder usarlo en un time planner.
    public void ShowEndBattleGUI()
    {
        disableAllGUI();

        if (isReplay)
        {
            // Replays skip the crowns and promotion dialogs and show the end dialog at once.
            _endDialog.updateData();
            _endDialog.show(true);
            return;
        }
        else {
            // the crowns of the battle first; then the promotion, if the crowns changed the league, and the end dialog
            GUIAfterBattleCrownsDialog crowns = getAfterBattleCrownDialog();
            if (Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().hasAnyPromoteLeague())
            {
                crowns.OnHide += openPromotionDialogOnClose;
                getPromotiondialog().onPressOk += openEndDialogOnClose;
            }
            else
            {
                crowns.OnHide += openEndDialogOnClose;
            }
            crowns.show(true);
        }
    }

    public void playAgain()
    {
        // A second tap returns here without restarting.
        if (_clickInReplay)
            return;
        _clickInReplay = true;

        Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMediaReplay().playAgain();
    }

    private GUIAfterBattleCrownsDialog getAfterBattleCrownDialog()
    {
        return SingletonMono<BothGUIManager>.Instance.getOtherGUIByName("GUIAfterBattleCrownsDialog").GetComponent<GUIAfterBattleCrownsDialog>();
    }

    /// <summary>
    /// Uses the GUI named PromotionDialog and falls back to PromotionDialogOLD only when the first
    /// lookup returns null.
    /// </summary>
    private GUIPromotionDialog getPromotiondialog()
    {
        GUIPromotionDialog d;
        if (SingletonMono<BothGUIManager>.Instance.getOtherGUIByName("PromotionDialog") == null)
        {
            d = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName("PromotionDialogOLD").GetComponent<GUIPromotionDialog>();
        }
        else
        {
            d = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName("PromotionDialog").GetComponent<GUIPromotionDialog>();
        }
        return d;
    }

    /// <summary>
    /// Runs when the crowns dialog hides. It first removes itself from OnHide so that a later hide
    /// does not reopen the promotion dialog, then shows the promotion dialog, whose OK button was
    /// already wired to openEndDialogOnClose.
    /// </summary>
    private void openPromotionDialogOnClose()
    {
        GUIAfterBattleCrownsDialog p = getAfterBattleCrownDialog();
        if (p != null)
        {
            p.OnHide -= openPromotionDialogOnClose;
        }

        GUIPromotionDialog d = getPromotiondialog();

        d.show(true);
    }

    /// <summary>
    /// Reached from either chain, so it unsubscribes from both the crowns OnHide and the promotion
    /// onPressOk before refreshing and showing the end dialog; removing a handler that was never
    /// added there does nothing.
    /// </summary>
    private void openEndDialogOnClose()
    {
        GUIAfterBattleCrownsDialog p = getAfterBattleCrownDialog();
        if (p != null)
        {
            p.OnHide -= openEndDialogOnClose;
        }

        GUIPromotionDialog d = getPromotiondialog();
        if (d != null) { d.onPressOk -= openEndDialogOnClose; }

        _endDialog.updateData();
        _endDialog.show(true);
    }

    public virtual void goHome()
    {
        // Leaving is refused while a scene transition is running. In an attack or replay the
        // battle is ended first; then every subscription is removed before the main player's state
        // loads and all dialogs are hidden.
        if (SingletonMono<SceneManager>.Instance.getTransition().isTransitionOn())
            return;

        if (SingletonMono<SceneManager>.Instance.isAttackOrReplay())
            BattleMap.Instance.getAttackManager().getBattleController().endTheBattle();
        
        unRegister(_battleManager);

        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoadedHandler;

        SingletonMono<SceneManager>.Instance.loadMainPlayerGameState();

        SingletonMono<GUIManager>.Instance.hideAllDialogs(false);
    }

    public void battleAgain()
    {
        // Nothing happens when the attack conditions fail. Otherwise the PVE-dialog open flag is
        // read before hideAllDialogs and written back after it, so the hide does not lose it.
        if(SingletonMono<GUIManager>.Instance.checkAttackConditions(false, false))
        {
            bool wasOpen = SingletonMono<GUIManager>.Instance.isPVEDialogOpenend();
            SingletonMono<GUIManager>.Instance.hideAllDialogs(false);
            SingletonMono<GUIManager>.Instance.setPVEDialogOpenend(wasOpen);

            goToAttack();
        }
    }

    public void goToAttack()
    {
        SingletonMono<GUIManager>.Instance.goToAttack();
    }

    public void hideButtonManagers()
    {

    }

    /// <summary>
    /// Swaps the pre-battle view for the battle view: the end button appears only outside replays,
    /// the attacking HUD stays hidden in the tutorial, and the return-home button is hidden if Find
    /// can still reach it.
    /// </summary>
    private void changeToAttackingMode()
    {
        if (!isReplay)
        {
            endBattleButton.SetActive(true);
        }

        if (!GameInfo.Instance.playingTutorial)
            _attackingObjects.SetActive(true);

        _preBattleTexts.SetActive(false);
        _battleTexts.SetActive(true);

        GameObject go = GameObject.Find("ReturnHomeButton");

        if (go != null)
            go.SetActive(false);
    }

    public void startBattle()
    {
        changeToAttackingMode();
    }

    public void updateTime(int elapsedTime)
    {
        _timeCounter.updateTime(elapsedTime);
    }

    public void setEndDialog(EndDialog endDialog)
    {
        _endDialog = endDialog;
    }

    public void setStarCounter(StarsCounter starCounter)
    {
        _starCounter = starCounter;
    }

    public void setTimeCounter(TimeCounter timeCounter)
    {
        _timeCounter = timeCounter;
    }

    public void setPlayerName(string playerName)
    {
        _playerNameText.setText(playerName);
    }

    public void setPlayerLevel(string level)
    {
        _playerLevelText.setText(level);
    }

    public void clickInFindAnotherUser()
    {

    }

    /// <summary>
    /// Runs each time the battle map scene loads. The scout and attack-or-replay flags decide which
    /// buttons show, the defender header is refreshed, and the controller events are registered.
    /// </summary>
    virtual protected void onBattleMapSceneWasLoadedHandler(GameScene gameScene)
    {
        bool isScout = gameScene.isScout();
        bool isAttackOrReplay = gameScene.isAttackOrReplay();

        SwapVisibilityHelper.setVisibleRecursive(this.transform.Search("SendArmyButton"), isScout);
        SwapVisibilityHelper.setVisibleRecursive(this.transform.Search("MapButton"), gameScene.isReplay());
        SwapVisibilityHelper.setVisibleRecursive(this.transform.Search("HomeButton"), isScout);
        SwapVisibilityHelper.setVisibleRecursive(this.transform.Search("StarCounter"), isAttackOrReplay);
        SwapVisibilityHelper.setVisibleRecursive(this.transform.Search("SendArmyButton"), false);
        SwapVisibilityHelper.setVisibleRecursive(this.transform.Search("EndBattleButton"), isAttackOrReplay);

        if (isScout || isAttackOrReplay)//Vemos toda la info del player a atacar
        {
            // For scout, attack or replay, the name comes from battle info, the title is cleared
            // and the clan badge is built from the other player's clan info.
            BattleInfo battleInfo = _battleManager.getBattleController().getBattleInfo();

            _playerNameText.setText(battleInfo.getName());
            _playerTittle.text = string.Empty;

            _playerClanBadge.setUp(Singleton<DataPersistent>.Instance.getOtherPlayer().getClanSys().getClanInfo());
        }

        register(SingletonMono<BattleMap>.Instance.getAttackManager());

        // Syncs the speed label with the media's current forward speed.
        setSpeed(Singleton<DataPersistent>.Instance.getMedia().getForwardSpeed());

        TID tid = Singleton<DataPersistent>.Instance.getOtherPlayer().getPlayerInfo().getTID();

        // The showdown panel appears only while scouting a TID_SHOWDOWN_PVP defender; the loot
        // text shows in that case and in every attack or replay.
        GUIAttackShowdown.gameObject.SetActive(isScout && tid == TID.TID_SHOWDOWN_PVP);

        AvailableLootText.gameObject.SetActive((isScout && tid == TID.TID_SHOWDOWN_PVP) || isAttackOrReplay);
    }

    public void clickInSpeed()
    {
        float newVal;
        // playFoward advances the media speed and returns the new value. During a live attack the
        // loop keeps advancing while the value is 2, so that speed is skipped there but offered in
        // other scenes.
        if (SingletonMono<SceneManager>.Instance.isAttack()) {
            do {
                newVal = Singleton<DataPersistent>.Instance.getMedia().playFoward();
            } while (newVal == 2);
        } else {
            newVal = Singleton<DataPersistent>.Instance.getMedia().playFoward();
        }

        setSpeed(newVal);
    }

    public void setSpeed(float s)
    {
        // The label is built in the shared StringBuilder, so its length is reset first. The speed
        // is truncated to an int to index the cached number strings, so 1.5 gives the speed word
        // followed by X1. If SpeedButton is inactive or absent, the label is left unchanged.
        Utils.sharedSB.Length = 0;
        GameObject go = GameObject.Find("SpeedButton");
        if (go != null)
            go.transform.GetChild(0).GetComponent<TextMeshProUGUI>().text = Utils.sharedSB.Append(TextModel.findByNameAndReplaceLbs(TID.TID_WORD_SPEED)).Append(" X").Append(Utils.stringsFrom0ToXXX[(int)s]).ToString();
    }
}
