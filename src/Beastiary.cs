/*
 * Keeps the main player's stored bestiary level in step with this building in the village. The
 * level is written after the first finished load and after each finished upgrade, but not while
 * the building is still being created.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class Beastiary : Building {

    public override bool init(BattleMap world, BuildingModel buildingModel, Player p, Point cell, int id, bool readyForBattle) {
        bool loaded = base.init(world, buildingModel, p, cell, id, readyForBattle);
        if (SceneManager.Instance.isVillage()) {
            getController().getListeners().addFinishUpgradeListener(handleFinishUpgrade);
            getController().getListeners().addFinishLoadListener(handleFinishLoad);
        }
        return loaded;
    }

    public void handleFinishUpgrade(bool ok) {
        if (!battleMapEntityController.isCreating()) {
            Singleton<DataPersistent>.Instance.getMainPlayer().setBeastiaryLvl((ObscuredInt)buildingModel.Level);
        }
    }

    public void handleFinishLoad(bool ok) {
        // Removes itself first, so the level is written from the load path only once.
        getController().getListeners().removeFinishLoadListener(handleFinishLoad);
        if (!battleMapEntityController.isCreating()) {
            Singleton<DataPersistent>.Instance.getMainPlayer().setBeastiaryLvl((ObscuredInt)buildingModel.Level);
        }
    }

    public override void destroy() {
        base.destroy();
        // Only the upgrade listener is detached here, because the load listener removes itself
        // when it runs.
        getController().getListeners().removeFinishUpgradeListener(handleFinishUpgrade);
    }
}
