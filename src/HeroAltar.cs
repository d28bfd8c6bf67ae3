/*
 * Unlocks and equips heroes as the hero altar levels up in the village. This runs after the first
 * finished load (unless the building is still being created) and after each finished upgrade.
 * Hero-type units unlocked by the altar level and researched at level 1 or less are set to
 * research level 1. Empty equip slots, up to NumUnits, are filled with unlocked heroes not already
 * equipped. Finally the main player's stored altar level is updated.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;

public class HeroAltar : Building {

    public override bool init(BattleMap world, BuildingModel buildingModel, Player p, Point cell, int id, bool readyForBattle) {
        bool loaded = base.init(world, buildingModel, p, cell, id, readyForBattle);
        if (SceneManager.Instance.isVillage()) {
            getController().getListeners().addFinishUpgradeListener(handleFinishUpgrade);
            getController().getListeners().addFinishLoadListener(handleFinishLoad);
        }
        return loaded;
    }

    public void handleFinishUpgrade(bool ok) {
        checkUnlockHeros();
        checkEqquipHero();

        if (!battleMapEntityController.isCreating()) {
            Singleton<DataPersistent>.Instance.getMainPlayer().setHeroAltarLevel((ObscuredInt)buildingModel.Level);
        }
    }

    void handleFinishLoad(bool ok) {
        // Removes itself, so the load path runs only once.
        getController().getListeners().removeFinishLoadListener(handleFinishLoad);

        if (getController().isCreating()) {
            return;
        }
        checkUnlockHeros();
        checkEqquipHero();

        Singleton<DataPersistent>.Instance.getMainPlayer().setHeroAltarLevel((ObscuredInt)buildingModel.Level);
    }

    public override void destroy() {
        base.destroy();
        getController().getListeners().removeFinishUpgradeListener(handleFinishUpgrade);
    }

    private void checkUnlockHeros() {
        ResearchInfo ri = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();
        UnitModel[] unitInfos = BaseModel<UnitModel>.getAllExcelRowsFirstLevel();
        
        foreach (UnitModel ui in UnlockHeros()) {
            ri.setLevel(ui.getTID(), (ObscuredInt)1);
        }
        
    }

    /// <summary>
    /// Candidates are first-level hero rows whose BuildingUnlockLevel is at or below the altar
    /// level and whose research level is 1 or less, so heroes already levelled past 1 are left out.
    /// The list is built from the last row to the first.
    /// </summary>
    private List<UnitModel> UnlockHeros() {
        UnitModel[] unitInfos = BaseModel<UnitModel>.getAllExcelRowsFirstLevel();
        List<UnitModel> heros = new List<UnitModel>();
        UnitModel ui;
        int lvl = getCommonModel().getLevel();
        ResearchInfo ri = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();
        for (int i = unitInfos.Length - 1; i >= 0; i--) {
            ui = unitInfos[i];
            if (ui.UnitType == "Hero" && ui.BuildingUnlockLevel <= lvl && (int)ri.getLevel(ui.getTID()) <= 1) {
                heros.Add(ui);
            }
        }
        return heros;
    }

    private void checkEqquipHero() {
        int lvl = getCommonModel().getLevel();
        // Only equip positions 0 through NumUnits - 1 are examined.
        int numHero = buildingModel.NumUnits;
        HerosEquipped he = Singleton<DataPersistent>.Instance.getMainPlayer().getHerosEquipped();
        List<UnitModel> unitInfos = UnlockHeros();
        List<UnitModel> heroEquipped = new List<UnitModel>();
        // The first pass collects the heroes already equipped, so none of them is placed twice.
        for (int i = 0; i < numHero; i++) {
            TID heroTID = he.getHeroByPos(i);
            if (heroTID != TID.TID_NONE) {
                heroEquipped.Add(BaseModel<UnitModel>.getByTID(heroTID, 1));
            }
        }

        // The second pass fills each empty slot with the first candidate not yet equipped, and
        // adds it to heroEquipped so later slots skip it. For example, slots [A, empty, empty]
        // with candidates A, B, C end up as [A, B, C].
        for (int i = 0; i < numHero; i++) {
            TID heroTID = he.getHeroByPos(i);
            if (heroTID == TID.TID_NONE) {
                for (int indexTeamHero = 0; indexTeamHero < unitInfos.Count; indexTeamHero++) {
                    bool alreadyExist = false;
                    UnitModel heroModelAddable = unitInfos[indexTeamHero];
                    for (int indexHeroEquiped = 0; indexHeroEquiped < heroEquipped.Count; indexHeroEquiped++) {
                        UnitModel heroModelExist = heroEquipped[indexHeroEquiped];
                        if (heroModelAddable.TID == heroModelExist.TID) {
                            alreadyExist = true;
                            break;
                        }
                    }
                    if (!alreadyExist) {
                        heroEquipped.Add(heroModelAddable);
                        he.equipHero(heroModelAddable.TID, i, true);
                        break;
                    }
                }
            }
        }
    }
}
