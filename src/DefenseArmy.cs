/*
 * Houses a squad of defending units. The unit type is the model's default unit unless one is
 * already set, taken at the player's researched level. Squad size is the building's housing space
 * divided by the unit's housing space. Changing the type or upgrading an army camp clears the
 * squad and recreates it, and completing the squad positions, orients and staggers the units.
 * Deactivation outside a started battle clears the squad.
 */
using UnityEngine;
using Prot2D.Game;

public class DefenseArmy : HouseBuilding, IUnitHolder {
    UnitModel unitModel;

    public override bool init(BattleMap world, BuildingModel buildingInfo, Player p, Point cell, int id, bool readyForBattle) {
        var loaded = base.init(world, buildingInfo, p, cell, id, readyForBattle);
        // Keeps a model that was already set, for example through setUnitModel, and otherwise
        // looks up the default unit by name.
        unitModel = unitModel == null ? BaseModel<UnitModel>.FindByName(buildingModel.DefaultUnit) : unitModel;
        // Replaces the model with the one at the level the player has researched for that type.
        unitModel = BaseModel<UnitModel>.getByTID(unitModel.TID, (int)p.getResearchInfo().getLevel(unitModel.TID));

        if (SceneManager.Instance.isLoadingScene())
            p.addArmyCamp(this);

        if (readyForBattle)
            Singleton<DataPersistent>.Instance.getGameStateLoader().getMapLoader().OnDefUnitsWereLoaded += onUnitsWhereLoaded;

        return loaded;
    }

    public void changeUnitModel(UnitModel newUnitModel) {
        Client.sendCmd(CMD.ChangeDefenseArmyTid, this, getID().ToString(), newUnitModel.TID.ToStringAsInt());
        removeAndCreateNewUnits(newUnitModel);
    }

    UnitModel rangeUnitModelByDefArmyLevel(UnitModel unitModel) {
        return UnitModel.getUnitModelGivenDefArmyLevel(unitModel.TID, buildingModel.Level);
    }

    public void removeAndCreateNewUnits(UnitModel unitModel) {
        clear();
        this.unitModel = unitModel;
        // Integer division drops any leftover space. For example, housing 20 with unit space 6
        // gives 3 units.
        int unitsQuantity = buildingModel.HousingSpace / unitModel.HousingSpace;
        for (int i = 0; i < unitsQuantity; i++) {
            createUnit(AdminID.getNextValidID());
        }
    }

    public override void setCell(Point newCell) {
        base.setCell(newCell);
        // Army camps reset the squad with no offset. PvE defense armies pass the difference
        // between newCell and the cell field.
        if (buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP) {
            resetSquadPosition(0, 0);
        }
        else if (buildingModel.TID == TID.TID_BUILDING_PVE_DEFENSE_ARMY) {
            Point diff = newCell - cell;
            resetSquadPosition(diff.x, diff.y);
        }
    }

    public void createUnit(int unitID) {
        base.createUnit(unitID, unitModel);
        int unitsQuantity = buildingModel.HousingSpace / unitModel.HousingSpace;
        // Positioning waits until the squad is full, so the units are placed once, as a group.
        if (squad.Count == unitsQuantity) {
            resetSquadPosition(0, 0);
            orientUnits();
            rndStartStateTimeUnits();
        }
    }

    protected override void desactivateDefense() {
        // Does nothing while an attack manager reports a started battle, so the squad stays in
        // place during combat. Inside the block inBattle is false, so notInBattle reduces to being
        // in the village or readyForBattle.
        bool inBattle = battleMap.getAttackManager() != null
                        && battleMap.getAttackManager().getBattleController().isBattleStarted();
        if (!inBattle) {
            base.desactivateDefense();
            bool notInBattle = SceneManager.Instance.isVillage()
                               || (readyForBattle && (!inBattle || battleMap.getAttackManager().getBattleController().isBattleEnded()));
            if (notInBattle) {
                clear();
            }
            if (readyForBattle)
                Singleton<DataPersistent>.Instance.getGameStateLoader().getMapLoader().OnDefUnitsWereLoaded -= onUnitsWhereLoaded;
        }
    }

    /// <summary>
    /// A successful upgrade rebuilds the squad and registers the camp with the player again. A
    /// failed one rebuilds only when the building is not being created.
    /// </summary>
    protected override void finishUpgrade(bool ok) {
        base.finishUpgrade(ok);
        if (ok) {
            setupUnitsAfterUpgrade();
            player.addArmyCamp(this);
        }
        else if (!battleMapEntityController.isCreating()) {
            setupUnitsAfterUpgrade();
        }
    }

    public void setupUnitsAfterUpgrade() {
        // Only army camps rebuild here. Other types keep their current squad.
        if (buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP) {
            removeAndCreateNewUnits(unitModel);
        }
    }

    public UnitModel getUnitModel() {
        return unitModel;
    }

    public void setUnitModel(UnitModel unitModel) {
        this.unitModel = unitModel;
    }
}
