/*
 * Builds the spell-equip tutorial as four helper states: an arrow on the attack station building,
 * an arrow on its button, an arrow on the spell tab, and a drag hand inside that tab. Each
 * transition polls the live screen: whether the station is selected, whether its dialog and spell
 * tab are active, and whether spells are equipped. The tutorial then steps forward or back to
 * match. Some transitions look up the building or dialog on their first poll and reuse it
 * afterwards.
 */
using UnityEngine;
using System.Collections.Generic; 

public class UHSpellHouseTut : UserHelperStateMachine 
{
    public UHSpellHouseTut()
    {
        // The building-arrow state is both the start state and the target of the unselect
        // transition, so deselecting the station always returns the tutorial here.
        UserHelperState state = new UHEquipSpellArrowOnBuilding(this);
        _currentState = state;
        // These locals let transitions created later point back to an earlier step; all three
        // start out aliasing the first state and are reassigned as each step is built.
        UserHelperState lastEquipSpellArrowToButton = state;
        UserHelperState lastEquipSpellArrowInTab = state;
        UserHelperState lastDragHandEquip = state;
                 
        UserHelperTransition tranShowSpellDialog = new UHTEquipSpellSelected(this); 
        state.addTransition(tranShowSpellDialog);
        
        state = new UHEquipSpellArrowOnButton(this);
        lastEquipSpellArrowToButton = state;
        UserHelperTransition tranCloseSpellDialog = new UHTEquipSpellDialogClosed(this);
        // One dialog-closed transition object is shared by the tab-arrow and drag-hand steps, so
        // both send the player back to the arrow on the button and share its cached dialog.
        tranCloseSpellDialog.setNextState(lastEquipSpellArrowToButton);

        // The first tranShowSpellDialog object gets its target here, before the variable is reused
        // for the dialog-open transition; swapping these steps would retarget the wrong object.
        tranShowSpellDialog.setNextState(state);
        UserHelperTransition tranUnselectAttackStation = new UHTEquipSpellUnSelected(this);
        tranUnselectAttackStation.setNextState(_currentState);
        state.addTransition(tranUnselectAttackStation);

        tranShowSpellDialog = new UHTEquipSpellDialogOpen(this);
        state.addTransition(tranShowSpellDialog);

        state = new UHEquipSpellArrowInTab(this);
        lastEquipSpellArrowInTab = state;

        tranShowSpellDialog.setNextState(state);
        UserHelperTransition tranOpenSpellTab = new UHTEquipSpellTabOpen(this);
        state.addTransition(tranOpenSpellTab);
        state.addTransition(tranCloseSpellDialog);

        state = new UHEquipSpellDragHand(this);
        lastDragHandEquip = state;

        // Opening the spell tab moves to the drag hand; the tab-closed transition set below moves
        // back to the tab arrow.
        tranOpenSpellTab.setNextState(state);
        state.addTransition(tranCloseSpellDialog);


        UserHelperTransition tranDragHandClosed = new UHTEquipSpellTabClose(this);
        state.addTransition(tranDragHandClosed);

        tranDragHandClosed.setNextState(lastEquipSpellArrowInTab);

        // Added to the drag-hand step; it fires once spells count as equipped.
        UserHelperTransition tranSpellEquipped = new UHTEquipSpellSpellsEquipped(this);
        lastDragHandEquip.addTransition(tranSpellEquipped);
    }

}



public class UHTEquipSpellDialogClosed : UserHelperTransition
{
    private GUIElement _spellHouseDialog = null;
    public UHTEquipSpellDialogClosed(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override bool checkChangeState()
    {
        // Looked up on the first poll and reused after that, so later polls only read its
        // visibility.
        if (this._spellHouseDialog == null)
        {
            this._spellHouseDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.AttackStationDialog).getDialog();
        }
        bool changeState = !this._spellHouseDialog.isVisible();

        return changeState;
    }
}

public class UHTEquipSpellDialogOpen : UserHelperTransition
{
    public UHTEquipSpellDialogOpen(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override bool checkChangeState()
    { 
        GUIDialogContent dialogContent = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.AttackStationDialog);
        // A missing dialog counts as not open.
        if (dialogContent != null)
        {
            return dialogContent.gameObject.activeSelf;
        }
        return false; 
    }
}


public class UHTEquipSpellSelected : UserHelperTransition
{
    public UHTEquipSpellSelected(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    private Building _building = null;

    public override bool checkChangeState()
    {

        // The attack station is looked up once and cached; the transition fires while its
        // controller reports it selected.
        if (_building == null)
        {
            _building = SingletonMono<BattleMap>.Instance.getBuildingByType<AttackStation>(TID.TID_BUILDING_ATTACK_STATION);
        }

        bool changeState = _building.getController().isSelected();
        return changeState;
    }
}



public class UHTEquipSpellSpellsEquipped : UserHelperTransition
{
    /// <summary>
    /// A non-empty saved value under this key marks the first equip as already done.
    /// </summary>
    public UHTEquipSpellSpellsEquipped(UserHelperStateMachine stateMachine) : base(stateMachine) {
        this._alreadySetFirstTime = !string.IsNullOrEmpty( Singleton<SaveSys>.Instance.getString("EQUIP_SPELL_FIRST_TIME", string.Empty, SaveSys.Mode.Local)); 
    }

    public List<TID> _spells;
    bool _alreadySetFirstTime;

    public override bool checkChangeState()
    {
        // Latches: once true, no more lookups happen and every later poll returns true. Until then
        // each poll rechecks the saved flag, then whether the main player has any spells equipped.
        if (!_alreadySetFirstTime)
        {
            this._alreadySetFirstTime = !string.IsNullOrEmpty(Singleton<SaveSys>.Instance.getString("EQUIP_SPELL_FIRST_TIME",string.Empty,SaveSys.Mode.Local));

            if (!_alreadySetFirstTime)
            {
                _alreadySetFirstTime = Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().haveSpellsEquipped();
            }
        }

        return _alreadySetFirstTime;
    }
}


/// <summary>
/// Fires when the dialog's spell tab object is inactive; the dialog and its component are fetched
/// again on every poll.
/// </summary>
public class UHTEquipSpellTabClose : UserHelperTransition
{
    public UHTEquipSpellTabClose(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    public override bool checkChangeState()
    {
        GUIAttackStationDialog attackStationDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.AttackStationDialog).GetComponent<GUIAttackStationDialog>();

        return !attackStationDialog.getSpellTab().gameObject.activeSelf;
    }
}


public class UHTEquipSpellTabOpen : UserHelperTransition
{
    public UHTEquipSpellTabOpen(UserHelperStateMachine stateMachine) : base(stateMachine) { }
    public override bool checkChangeState()
    { 
        GUIAttackStationDialog attackStationDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent(GUIManager.EDialogs.AttackStationDialog).GetComponent<GUIAttackStationDialog>();
        return attackStationDialog.getSpellTab().gameObject.activeSelf; 
    }
}



/// <summary>
/// Mirror of UHTEquipSpellSelected: same cached attack station, firing while it is not selected.
/// </summary>
public class UHTEquipSpellUnSelected : UserHelperTransition
{
    public UHTEquipSpellUnSelected(UserHelperStateMachine stateMachine) : base(stateMachine) { }

    private Building _building = null;

    public override bool checkChangeState()
    {

        if (_building == null)
        {
            _building = SingletonMono<BattleMap>.Instance.getBuildingByType<AttackStation>(TID.TID_BUILDING_ATTACK_STATION);
        }

        bool changeState = !_building.getController().isSelected();
        return changeState;
    }
}
