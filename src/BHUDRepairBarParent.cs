/// <summary>
/// Binds a repair bar, its background and its time text to one battle map building at a time.
/// Calling setupWith with selected true hands the building to all three parts and subscribes
/// finishRepair to the building's repair-finished event. Calling it with false, or the repair
/// finishing, hides all three parts, unregisters their listeners and unsubscribes from the stored
/// building before clearing it.
/// </summary>
public class BHUDRepairBarParent : BHUD {
    public BHUDRepairBar _repairBar;
    public BHUDRepairBarBG _repairBarBG;
    public BHUDRepairBarTimeText _repairBarTimeText;
    /// <summary>
    /// Set only by a selecting setupWith and cleared by the hide path, which needs it to know which
    /// building to unsubscribe from.
    /// </summary>
    private BattleMapGameEntity _battleMapEntity;
    
    public BHUDRepairBarParent() {
    }
    
    public override void init() {
        base.init();
    }
    
    public void setupWith(BattleMapGameEntity battleMapEntity, bool selected) {
        if (selected) {
            this._battleMapEntity = battleMapEntity;
            this._repairBar.setBuildingAndRegisterListeners(battleMapEntity);
            this._repairBarBG.setBuildingAndRegisterListeners(battleMapEntity);
            this._repairBarTimeText.setBuildingAndRegisterListeners(battleMapEntity);
            this._battleMapEntity.getListenersInterface().addFinishRepairListener(new BuildingControllerListeners.FinishRepairListener(this.finishRepair));
        }
        else {
            // The building argument is unused on this path, so the null passed by finishRepair is
            // fine.
            this._repairBar.hide();
            this._repairBar.unRegisterAllListeners();
            this._repairBarBG.hide();
            this._repairBarBG.unRegisterAllListeners();
            this._repairBarTimeText.hide();
            this._repairBarTimeText.unRegisterAllListeners();
            // Skipped when no building is bound, for example a deselect that had no earlier
            // select.
            if (this._battleMapEntity != null) {
                this._battleMapEntity.getListenersInterface().removeFinishRepairListener(new BuildingControllerListeners.FinishRepairListener(this.finishRepair));
            }
            this._battleMapEntity = null;
        }
    }
    
    private void finishRepair() {
        // Reuses the deselect path so that a finished repair tears down exactly the same way.
        this.setupWith(null, false);
    }
    
    public BattleMapGameEntity getBattleMapEntity() {
        return this._battleMapEntity;
    }
}
