/*
 * In the village scene, a worker house plays a "Worker Sleep" effect and registers itself with the
 * player's worker manager. If the scene is still loading, this happens at once. Otherwise it waits
 * for the controller's finish-upgrade event. While the house stands, the worker arriving resumes
 * the effect and the worker leaving pauses it.
 */
using UnityEngine;

public class WorkerBuilding : Building {
    private int effectId;
    private bool registered;

    public override bool init(BattleMap world, BuildingModel buildingModel, Player p, Point cell,
        int id,bool readyForBattle) {
        bool isInit = base.init(world, buildingModel, p, cell, id, readyForBattle);

        if(SceneManager.Instance.isVillage()) {
            if (SceneManager.Instance.isLoadingScene()) {
                effectId = Locator.getEffectSys().playEffect("Worker Sleep", new EffectArgs { { EffKey.owner_id, id } });
                p.getWorkerManager().addBuilding(this);
            } else {
                getController().getListeners().addFinishUpgradeListener(onBuildingConstructed);
                // registered records that the finish-upgrade listener is still attached, so
                // destroy can detach it if the house goes away before construction ends.
                registered = true;
            }
        }
        return isInit;
    }

    void onBuildingConstructed(bool ok) {
        effectId = Locator.getEffectSys().playEffect("Worker Sleep", new EffectArgs { { EffKey.owner_id, id } });
        player.getWorkerManager().addBuilding(this);
        getController().getListeners().removeFinishUpgradeListener(onBuildingConstructed);
        registered = false;
    }

    public void workerArrivedAtHome() {
        Locator.getEffectSys().resumeEffect(effectId);
    }

    public void workerIsLeavingHome() {
        Locator.getEffectSys().pauseEffect(effectId);
    }

    public override void destroy() {
        base.destroy();
        Locator.getEffectSys().removeEffect(effectId);
        if(registered) {
            getController().getListeners().removeFinishUpgradeListener(onBuildingConstructed);
        }
    }

}
