/*
 * Defines the first-quest tutorial: states that place one shared animated arrow beside a quest or
 * battle button, transitions that poll dialogs, popups, building selection and scene loads, and
 * the machine that wires them. Each arrow state finds its button by name, offsets the arrow to one
 * corner of that button, sets its movement and rotation, and starts it; finish stops it. States
 * shown over the pre-attack dialog first wait for that dialog's running Cocos2D actions to end, by
 * re-running init on a timer. The machine starts on the battle-button arrow and leaves it when an
 * attack scene starts loading or when no popup is open.
 */
using UnityEngine;

/// <summary>
/// Points the arrow at the accept-quest button, but only after the pre-attack dialog has stopped
/// animating.
/// </summary>
public class UHSFirstQuestAcceptQuest : UserHelperState
{
    /// <summary>
    /// The one arrow GUI element shared by every first-quest state; it is fetched again on each
    /// init.
    /// </summary>
    GUIArrowScreenFirstQuest _arrow;
    /// <summary>
    /// Id of the pending retry planner; 0 means none has been registered yet.
    /// </summary>
    int _invokeId = 0;
    public UHSFirstQuestAcceptQuest(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override void init()
    {
        _arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowScreenFirstQuest).GetComponent<GUIArrowScreenFirstQuest>();

        // Found by name anywhere in the scene; if the button is absent, init does nothing and
        // leaves the arrow as it was.
        GameObject acceptQuestBtn = GameObject.Find("AcceptQuestButton");

        if (acceptQuestBtn != null)
        {

            /// exec later in case animation is playing
            Transform dialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog).getDialog().transform;

            // While any Cocos2D action is still running on the dialog's transform, the arrow is
            // stopped and init is re-run through a GlobalTimePlanner entry built with 0.17 values.
            // This repeats until the dialog has no running actions.
            if (Singleton<Cocos2D.CCActionManager>.Instance.NumberOfRunningActionsInTarget(dialog) > 0 )
            {
                _arrow.finishAnimation();
                // A retry that is still registered is removed first, so repeated calls leave at
                // most one queued retry.
                if (_invokeId != 0)
                {
                    SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
                }
                _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.17f, new InvokeTimeFinish(init), 0.17f).id;
                return;
            }

            Vector3 dir = new Vector3(25f, 25f, 0);
            _arrow.setMovement(dir);

            Vector3 inPos = acceptQuestBtn.transform.position;
            
            Vector2 size = acceptQuestBtn.GetComponent<RectTransform>().sizeDelta;
            // Half the button's size, scaled by its x scale only, gives the offset to its
            // top-right corner when the pivot is centred. For example, a 200x80 button at scale
            // 0.5 gives (100,40)*0.5 = (50,20), so the arrow starts 50 right of and 20 above the
            // button's position.
            Vector3 halfSize = new Vector3(size.x * 0.5f, size.y * 0.5f, 0);
            Vector3 corner = acceptQuestBtn.transform.lossyScale.x * halfSize;

            _arrow.setInitialPosition(inPos + corner);

            // The -45 rotation goes with the (25,25) movement used for this top-right corner.
            Vector3 z = new Vector3(0, 0, -45); 
            _arrow.setInitialRotation(z);

            _arrow.startAnimation();
        }
    }

    public override void finish()
    {
        // Stops the shared arrow whenever this state is left.
        _arrow.finishAnimation();
    }
}



/// <summary>
/// Points the arrow at the battle button inside the pre-attack dialog, and hides the arrow when
/// that dialog is missing or inactive.
/// </summary>
public class UHSFirstQuestArrowInStartBattle : UserHelperState
{
    public UHSFirstQuestArrowInStartBattle(UserHelperStateMachine stateMachine) : base(stateMachine) { }
    GUIArrowScreenFirstQuest _arrow;
    int _invokeId = 0;

    public override void init()
    {
        _arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowScreenFirstQuest).GetComponent<GUIArrowScreenFirstQuest>();

        // A missing or inactive pre-attack dialog hides the arrow and ends init without scheduling
        // any retry.
        if (SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog) == null ||
            !SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog).gameObject.activeSelf)
        {
            _arrow.show(false);
            return;
        }

        // A slash path, so GameObject.Find matches a BattleBtn child under an object named
        // BanditsCampaignBF.
        string AttackButtonName =  "BanditsCampaignBF/BattleBtn";

        GameObject attackBtn = GameObject.Find(AttackButtonName);

        if (attackBtn != null)
        {
            
            /// exec later in case animation is playing
            Transform dialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog).getDialog().transform;

            // Same wait-and-retry as the accept-quest state, keyed on this state's own _invokeId.
            if (Singleton<Cocos2D.CCActionManager>.Instance.NumberOfRunningActionsInTarget(dialog) > 0)
            {
                _arrow.finishAnimation();
                if (_invokeId != 0)
                {
                    SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
                }
                _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.17f, new InvokeTimeFinish(init), 0.17f).id;
                return;
            }

            Vector3 dir = new Vector3(25f, -25f, 0);
            _arrow.setMovement(dir);

            Vector3 inPos = attackBtn.transform.position;
            
            Vector2 size = attackBtn.GetComponent<RectTransform>().sizeDelta;
            // The y half-size is negated, so the offset reaches the bottom-right corner; an
            // 80-high button at scale 1 starts the arrow 40 below its position. The movement's y
            // of -25 and the 225 rotation go with this corner.
            Vector3 halfSize = new Vector3(size.x * 0.5f, -size.y * 0.5f, 0);
            Vector3 corner = attackBtn.transform.lossyScale.x * halfSize;

            _arrow.setInitialPosition(inPos + corner);

            Vector3 z = new Vector3(0, 0, 225);
            _arrow.setInitialRotation(z);

            _arrow.startAnimation();
        }
        else
        {
            // When the button is missing, no retry is scheduled; only a warning is logged.
            Debug.LogWarning(" attack button not fount: " + AttackButtonName);
        }
    }

    public override void finish()
    {
        _arrow.finishAnimation();
    }
}

/// <summary>
/// Points the arrow at the bottom-right corner of the available-quest button right away, without
/// waiting for any dialog animation.
/// </summary>
public class UHSFirstQuestAvailableQuest : UserHelperState
{
    public UHSFirstQuestAvailableQuest(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    GUIArrowScreenFirstQuest _arrow;

    public override void init()
    {
        _arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowScreenFirstQuest).GetComponent<GUIArrowScreenFirstQuest>();

        GameObject attackBtn = GameObject.Find("QuestAvaliableButton");

        if (attackBtn != null)
        {

            Vector3 dir = new Vector3(25f, -25f, 0);
            _arrow.setMovement(dir);

            Vector3 inPos = attackBtn.transform.position;

            Vector2 size = attackBtn.GetComponent<RectTransform>().sizeDelta;
            Vector3 halfSize = new Vector3(size.x * 0.5f, -size.y * 0.5f, 0);
            Vector3 corner = attackBtn.transform.lossyScale.x * halfSize;

            _arrow.setInitialPosition(inPos + corner);

            Vector3 z = new Vector3(0, 0, 225);
            _arrow.setInitialRotation(z);

            _arrow.startAnimation();

            // Saved locally and on the server only when the button was found and the arrow
            // started, so a missing button leaves the flag unset.
            Singleton<SaveSys>.Instance.setString("FIRST_QUEST_ARROW_IN_BUTTON_SHOWED", "1", SaveSys.Mode.LocalAndServer);
        }
    }
    public override void finish()
    {
        _arrow.finishAnimation();
    }
}

/// <summary>
/// Same placement as UHSFirstQuestAcceptQuest: the accept button's top-right corner, after the
/// pre-attack dialog's actions have finished.
/// </summary>
public class UHSFirstQuestBigClaimInside : UserHelperState
{
    GUIArrowScreenFirstQuest _arrow;
    int _invokeId = 0;

    public UHSFirstQuestBigClaimInside(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override void init()
    {

        _arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowScreenFirstQuest).GetComponent<GUIArrowScreenFirstQuest>();

        GameObject acceptQuestBtn = GameObject.Find("AcceptQuestButton");

        if (acceptQuestBtn != null)
        {

            /// exec later in case animation is playing
            Transform dialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog).getDialog().transform;

            if (Singleton<Cocos2D.CCActionManager>.Instance.NumberOfRunningActionsInTarget(dialog) > 0)
            {
                _arrow.finishAnimation();
                if (_invokeId != 0)
                {
                    SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_invokeId);
                }
                _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), 0.17f, new InvokeTimeFinish(init), 0.17f).id;
                return;
            }

            Vector3 dir = new Vector3(25f, 25f, 0);
            _arrow.setMovement(dir);

            Vector3 inPos = acceptQuestBtn.transform.position;

            Vector2 size = acceptQuestBtn.GetComponent<RectTransform>().sizeDelta;
            Vector3 halfSize = new Vector3(size.x * 0.5f, size.y * 0.5f, 0);
            Vector3 corner = acceptQuestBtn.transform.lossyScale.x * halfSize;

            _arrow.setInitialPosition(inPos + corner);

            Vector3 z = new Vector3(0, 0, -45);
            _arrow.setInitialRotation(z);

            _arrow.startAnimation();
        }
    }

    public override void finish()
    {
        _arrow.finishAnimation();
    }
}

/// <summary>
/// Points the arrow at the bottom-right corner of the completed-quest log button, with no animation
/// wait; if the button is missing, init does nothing.
/// </summary>
public class UHSFirstQuestBigClaimOutside : UserHelperState
{
    public UHSFirstQuestBigClaimOutside(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    GUIArrowScreenFirstQuest _arrow;

    public override void init()
    {
        _arrow = SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowScreenFirstQuest).GetComponent<GUIArrowScreenFirstQuest>();

        GameObject claimQuestBtn = GameObject.Find("QuestCompletedLogButton");

        if (claimQuestBtn != null)
        {
            Vector3 dir = new Vector3(25f, -25f, 0);
            _arrow.setMovement(dir);

            Vector3 posBtn = claimQuestBtn.transform.position;

            Vector2 size = claimQuestBtn.GetComponent<RectTransform>().sizeDelta;
            Vector3 halfSize = new Vector3(size.x * 0.5f, -size.y * 0.5f, 0);
            Vector3 corner = claimQuestBtn.transform.lossyScale.x * halfSize;

            _arrow.setInitialPosition(posBtn + corner);

            Vector3 z = new Vector3(0, 0, 225);
            _arrow.setInitialRotation(z);

            _arrow.startAnimation();
        }
    }

    public override void finish()
    {
        _arrow.finishAnimation();
    }
}



public class UHSFirstQuestInit : UserHelperState
{
    public UHSFirstQuestInit(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override void init()
    { 
    }

    public override void finish()
    {
    }
}

public class UHSFirstQuestRemoveArrowFromAcceptQuest : UserHelperState
{
    public UHSFirstQuestRemoveArrowFromAcceptQuest(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override void init()
    {
    }

    public override void finish()
    { 
    }
}

public class UHSFirstQuestRemoveArrowFromClaimQuest : UserHelperState
{
    public UHSFirstQuestRemoveArrowFromClaimQuest(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override void init()
    { 
    }

    public override void finish()
    { 
    }
}

public class UHSFirstQuestRemoveArrowFromNode : UserHelperState
{
    public UHSFirstQuestRemoveArrowFromNode(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override void init()
    { 
    }

    public override void finish()
    { 
    }
}


public class UHTFirstQuestClickInAcceptQuest : UserHelperTransition
{
    public UHTFirstQuestClickInAcceptQuest(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    Building _building;

    public override bool checkChangeState() { return false; }
}
/// <summary>
/// Caches the first building of the spell-house type on its first poll, then fires whenever that
/// building is not selected.
/// </summary>
public class UHTFirstQuestClickInAnotherQuestBeforeAccept : UserHelperTransition
{
    public UHTFirstQuestClickInAnotherQuestBeforeAccept(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    Building _building;

    public override bool checkChangeState()
    {
        if (_building == null)
        {
            _building = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        }
        bool selected = _building.getController().isSelected();

        return !selected;

    }
}
/// <summary>
/// Same spell-house not-selected test as UHTFirstQuestClickInAnotherQuestBeforeAccept.
/// </summary>
public class UHTFirstQuestClickInAnotherQuestBeforeClaim : UserHelperTransition
{
    public UHTFirstQuestClickInAnotherQuestBeforeClaim(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    Building _building;

    public override bool checkChangeState()
    {
        if (_building == null)
        {
            _building = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        }
        bool selected = _building.getController().isSelected();

        return !selected;

    }
}

public class UHTFirstQuestClickInAvailableQuest : UserHelperTransition
{
    public UHTFirstQuestClickInAvailableQuest(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override bool checkChangeState()
    {
        // Fires while the pre-attack dialog object is active.
        return SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog).gameObject.activeSelf;

    }
}

/// <summary>
/// Fires once for each reported load of an attack scene: battleMapStartLoad sets a flag for attack
/// scenes and clears it for any other scene, and checkChangeState returns that flag.
/// </summary>
public class UHTFirstQuestClickInBattleButton : UserHelperTransition
{
    public UHTFirstQuestClickInBattleButton(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
        _sceneManager = SingletonMono<SceneManager>.Instance;        
        _sceneManager.OnBattleMapSceneStartLoading += this.battleMapStartLoad;
    }

    bool _changingScene;
    SceneManager _sceneManager;

    /// <summary>
    /// Detaches battleMapStartLoad from the scene manager's loading event before the base teardown
    /// runs.
    /// </summary>
    public override void onDestroy()
    {
        if (_sceneManager != null)
        {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneStartLoading -= this.battleMapStartLoad;
        }

        base.onDestroy();
    }

    void battleMapStartLoad(GameScene newScene)
    {
        if (newScene.isAttack())
        {
            _changingScene = true;
        }
        else
        {
            _changingScene = false;
        }
    }

    public override bool checkChangeState()
    {
        bool tres = _changingScene;
        // Clearing the flag means each load is reported as true to a single poll only.
        if (tres)
        {
            _changingScene = false;
            return true;
        }
        return false;
    }
}
public class UHTFirstQuestClickInClaimQuestInside : UserHelperTransition
{
    public UHTFirstQuestClickInClaimQuestInside(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override bool checkChangeState()
    {
        return false;
    }
}

/// <summary>
/// Same test as UHTFirstQuestClickInAvailableQuest, but a missing pre-attack dialog counts as not
/// open.
/// </summary>
public class UHTFirstQuestClickInClaimQuestOutside : UserHelperTransition
{
    public UHTFirstQuestClickInClaimQuestOutside(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override bool checkChangeState()
    {
        GUIDialogContent dialogContent = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog);
        if (dialogContent != null)
        {
            return dialogContent.gameObject.activeSelf;
        }
        return false;
    }
}

/// <summary>
/// Same spell-house not-selected test; it fires as soon as the building is deselected.
/// </summary>
public class UHTFirstQuestClickInCurrentQuestBeforeAccept : UserHelperTransition
{
    public UHTFirstQuestClickInCurrentQuestBeforeAccept(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    Building _building;

    public override bool checkChangeState()
    {
        if (_building == null)
        { 
            _building = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        }
        bool selected = _building.getController().isSelected();

        return !selected;

    }
}
/// <summary>
/// Same spell-house not-selected test.
/// </summary>
public class UHTFirstQuestClickInCurrentQuestBeforeQuest : UserHelperTransition
{
    public UHTFirstQuestClickInCurrentQuestBeforeQuest(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    Building _building;

    public override bool checkChangeState()
    {
        if (_building == null)
        {
            _building = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        }

        bool selected = _building.getController().isSelected();

        return !selected;
    }
}



public class UHTFirstQuestCloseQuestDialogBeforeAccept : UserHelperTransition
{
    public UHTFirstQuestCloseQuestDialogBeforeAccept(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override bool checkChangeState()
    {

        // Fires as soon as the pre-attack dialog object is inactive.
        bool tres = !SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog).gameObject.activeSelf;

        return tres;
    }
}

public class UHTFirstQuestCloseDialogBeforeClaim : UserHelperTransition
{
    public UHTFirstQuestCloseDialogBeforeClaim(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    Building _building;

    public override bool checkChangeState()
    {
        // Same check as UHTFirstQuestCloseQuestDialogBeforeAccept.
        bool tres = !SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.PreAttackDialog).gameObject.activeSelf;
        return tres;
    }
}

/// <summary>
/// Same spell-house not-selected test.
/// </summary>
public class UHTFirstQuestFinishQuest : UserHelperTransition
{
    public UHTFirstQuestFinishQuest(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    Building _building;

    public override bool checkChangeState()
    {
        if (_building == null)
        {
            _building = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        }

        bool selected = _building.getController().isSelected();

        return !selected;

    }
}

/// <summary>
/// Same spell-house not-selected test.
/// </summary>
public class UHTFirstQuestGoAttackScoutOrVillage : UserHelperTransition
{
    public UHTFirstQuestGoAttackScoutOrVillage(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    Building _building;

    public override bool checkChangeState()
    {
        if (_building == null)
        { 
            _building = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        }

        bool selected = _building.getController().isSelected();

        return !selected;

    }
}

/// <summary>
/// Same spell-house not-selected test.
/// </summary>
public class UHTFirstQuestGoToAttackScoutOrReplay : UserHelperTransition
{
    public UHTFirstQuestGoToAttackScoutOrReplay(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    Building _building;

    public override bool checkChangeState()
    {
        if (_building == null)
        {
            _building = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(TID.TID_BUILDING_SPELL_HOUSE)[0];
        }

        bool selected = _building.getController().isSelected();

        return !selected;

    }
}

/// <summary>
/// Subscribes to scene loading in its constructor: a village load arms the flag and any other load
/// disarms it. The next poll returns true once and clears the flag.
/// </summary>
public class UHTFirstQuestGoToVillageWithoutAccept : UserHelperTransition
{
    public UHTFirstQuestGoToVillageWithoutAccept(UserHelperStateMachine stateMachine) : base(stateMachine)
    {
        _sceneManager = SingletonMono<SceneManager>.Instance;
        _sceneManager.OnBattleMapSceneStartLoading += this.battleMapStartLoad;
    }

    bool _changingScene;
    SceneManager _sceneManager;

    public override void onDestroy()
    {
        if (_sceneManager != null)
        {
            _sceneManager.OnBattleMapSceneStartLoading -= this.battleMapStartLoad;
        }

        base.onDestroy();
    }

    void battleMapStartLoad(GameScene newScene)
    {
        if (newScene.sceneType == EScene.Village)
        {
            _changingScene = true;
        }
        else
        {
            _changingScene = false;
        }
    }

    public override bool checkChangeState()
    {
        bool tres = _changingScene;
        if (tres)
        {
            _changingScene = false;
            return true;
        }
        return false;
    }
}

public class UHTFirstQuestNotOpenDialog : UserHelperTransition
{
    public UHTFirstQuestNotOpenDialog(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    bool _changingScene;

    public override bool checkChangeState()
    {
               

        // With no GUIManager instance this never fires; otherwise it fires when no popup is open.
        if (SingletonMono<GUIManager>.Instance != null)
        {
            return !SingletonMono<GUIManager>.Instance.isSomePopUpOpen();
        }
        return false;
    }
}

public class UHTFirstQuestOpenDialog : UserHelperTransition
{
    public UHTFirstQuestOpenDialog(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    bool _changingScene;

    public override bool checkChangeState()
    {

        // Opposite of UHTFirstQuestNotOpenDialog: fires when some popup is open, and is also false
        // with no GUIManager instance.
        if (SingletonMono<GUIManager>.Instance != null)
        {
            return SingletonMono<GUIManager>.Instance.isSomePopUpOpen();
        }

        return false;
    }
}



/// <summary>
/// Wires the first-quest helper, starting on the battle-button arrow.
/// </summary>
public class UserHelperFirstQuest : UserHelperStateMachine
{

    public UserHelperFirstQuest() {}

    UserHelperTransition _tranClickInBattleButton;

    public override void init()
    {
        // Lets the helper run on the big map and in the village.
        setAmbit(TWhereWork.BIGMAP_AND_VILLAGE);

        UserHelperState showArrow;

        UserHelperTransition tranOpenDialog = new UHTFirstQuestOpenDialog(this);


        //  ShowArrow I   ////////////////////////////////////////////////////////////////
        showArrow = new UHSFirstQuestArrowInStartBattle(this);
        // Opening a popup leads to the battle-button arrow state.
        tranOpenDialog.setNextState(showArrow);

        UserHelperTransition tranClickInBattleButton = new UHTFirstQuestClickInBattleButton(this);
        _tranClickInBattleButton = tranClickInBattleButton;
        // The arrow state is left either when an attack scene starts loading or when no popup
        // remains open.
        showArrow.addTransition(tranClickInBattleButton);

        UserHelperTransition tranNotOpenDialog = new UHTFirstQuestNotOpenDialog(this);
        showArrow.addTransition(tranNotOpenDialog);


        // The start state is set before base.init runs.
        _currentState = showArrow;

        base.init();
    }

    public override void finish()
    {
        // The arrow is shared by every state, so finishing the machine stops it whichever state
        // was current; the base teardown runs after that.
        SingletonMono<BothGUIManager>.Instance.getOtherGUIByName(BothGUIManager.GUIElements.GUIArrowScreenFirstQuest).GetComponent<GUIArrowScreenFirstQuest>().finishAnimation();
        // The battle-button transition is subscribed to the scene manager; it lets go of it here.
        _tranClickInBattleButton.onDestroy();
        base.finish();
    }
}
