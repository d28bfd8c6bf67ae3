/*
 * Tracks a barrack's unit-training queue in the village. A CapacityResource sized by the model's
 * UnitProduction fills when units are queued and drains when they are cancelled or produced, and
 * each change raises OnCapacityChange. Queue and cancel requests go to the server through
 * Client.sendCmd, with cancellations grouped by unit type into a small JSON payload. init attaches
 * the scene-load, upgrade and population listeners only in the village, and destroy clears the
 * events and detaches them, except while the application reloads or quits.
 */
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using Prot2D.Game;

public class Barrack : Building {
    /// <summary>
    /// Null outside the village, because only the village branch of init creates it. Methods that
    /// use it without a null check rely on village play.
    /// </summary>
    private CapacityResource _productionCapacity;
    /// <summary>
    /// Reset to true each time a unit is queued, and read in onProduceAUnitHandler to decide
    /// whether to play the completion sound.
    /// </summary>
    private bool _soundPerUnit = true;

    #region Events ListenersDependencies
    /// <summary>
    /// Raised when a village scene loads so that dependents can attach. The unregister event below
    /// is raised just before it.
    /// </summary>
    public event ListenersDependencies OnRegisterListenersHandler;
    public event ListenersDependencies OnUnRegisterListenersHandler;
    #endregion
    #region Events Capacity_TroopsWarehouse
    public event CapacityChange OnCapacityChange;
    public delegate void CapacityChange();
    #endregion

    public delegate void ListenersDependencies();

    public override bool init(BattleMap world, BuildingModel buildingModel, Player p, Point cell, int id, bool readyForBattle) {
        bool loaded = base.init(world, buildingModel, p, cell, id, readyForBattle);
        if (SceneManager.Instance.isVillage()) {
            SceneManager.Instance.OnBattleMapSceneWasLoaded += onBattleMapSceneWasLoaded;
            getController().getListeners().addStartUpgradeListener(handleStartUpgrade);
            getController().getListeners().addFinishUpgradeListener(handleFinishUpgrade);
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().addListener(EResource.POBLATION, onChangeInPoblation);
            // The maximum starts at the current level's UnitProduction. handleFinishUpgrade later
            // sets it to the upgraded level's value.
            _productionCapacity = new CapacityResource(buildingModel.UnitProduction);
            // checkCapacity clears the current fill, so the queue starts empty on init.
            checkCapacity();
            Singleton<DataPersistent>.Instance.getMainPlayer().setBarrackLvl((ObscuredInt)this.buildingModel.Level);
        }

        // When no loading scene is active, the scene-loaded callback is called directly. This way
        // registration and the capacity reset still happen for a barrack created after loading.
        if (!SceneManager.Instance.isLoadingScene())
        {
            onBattleMapSceneWasLoaded(SceneManager.Instance.getCurScene());
        }
        return loaded;
    }

    private void onBattleMapSceneWasLoaded(GameScene gameScene) {
        // Running unregister before register keeps each dependent attached once, even if this
        // callback runs several times.
        if (gameScene.isVillage() && OnRegisterListenersHandler != null) {
            OnUnRegisterListenersHandler?.Invoke();
            OnRegisterListenersHandler();
        }
        checkCapacity();
    }

    public void handleStartUpgrade() {
    
    }

    public void handleFinishUpgrade(bool ok) {
        _productionCapacity.setMaxCapacity(buildingModel.UnitProduction);
        OnCapacityChange?.Invoke();
        Singleton<DataPersistent>.Instance.getMainPlayer().setBarrackLvl((ObscuredInt)buildingModel.Level);
    }

    /// <summary>
    /// Reserves the unit's housing space locally before sending the command, so canAddToProduction
    /// sees the new fill at once.
    /// </summary>
    public void addUnitToProduction(UnitModel unitInfo) {
        _soundPerUnit = true;
        _productionCapacity.add(unitInfo.HousingSpace);
        OnCapacityChange?.Invoke();
        Client.sendCmd(CMD.TrainUnit, this, getID().ToString(), ((int)unitInfo.TID).ToString());
    }

    public void removeUnitToProduction(UnitModel unitInfo) {
        List<UnitModel> units = new List<UnitModel>();
        units.Add(unitInfo);
        removeFromProduction(units);
    }

    /// <summary>
    /// Builds a payload with "i" as this building's id and "u" as an array of {t, c} entries. Units
    /// are walked from the end, and each unit's housing space is taken from the queue. Runs of the
    /// same type share one entry: units A, A, B give [{t:B,c:1},{t:A,c:2}].
    /// </summary>
    public void removeFromProduction(List<UnitModel> units)
    {
        SimpleJSON.JSONNode jnode = SimpleJSON.JSONNode.Parse("{}");
        jnode["i"] = getID().ToString();

        SimpleJSON.JSONArray jnodeArray = new SimpleJSON.JSONArray();
        jnode["u"] = jnodeArray;

        // tmp and tmpTid hold the entry being counted. Starting tmpTid at TID_NONE makes the first
        // unit open a new entry.
        SimpleJSON.JSONNode tmp = null;
        TID tmpTid = TID.TID_NONE;
        for (int i = units.Count - 1; i >= 0; i--) {
            _productionCapacity.take(units[i].HousingSpace);
            OnCapacityChange?.Invoke();
            if (tmpTid != units[i].TID) {
                tmpTid = units[i].TID;
                tmp = SimpleJSON.JSONNode.Parse("{}");
                tmp["t"] = units[i].getTID().ToStringAsInt();
                tmp["c"].AsInt = 1;
                jnodeArray.Add(tmp);
            } else {
                tmp["c"].AsInt = tmp["c"].AsInt + 1;
            }
        }
        Client.sendCmd(CMD.CancelUnitProduction, this, jnode.ToString());
    }

    public void finishProduction(int gemsToFinishNow) {
        Client.sendCmd(CMD.FinishNowTrainUnit, this, getID().ToString());
    }

    /// <summary>
    /// Ignores notifications meant for other buildings. For this building, it frees the produced
    /// unit's housing space, looked up by type and level, and plays the finish effect while
    /// _soundPerUnit is set.
    /// </summary>
    public void onProduceAUnitHandler(int buildingID, TID tid, int level, int unitID) {
        if (isMyID(buildingID)) {
            UnitModel unitModelProduced = BaseModel<UnitModel>.getByTID(tid, level);
            _productionCapacity.take(unitModelProduced.HousingSpace);
            OnCapacityChange?.Invoke();
            if (_soundPerUnit)
            {
                Locator.getEffectSys().playEffect("TrainingFinished", null, false);
            }
        }
    }

    public void onProductionChanged(int buildingID, EvtaDor.Production.Production production) {
        if (isMyID(buildingID)) {
            EvtaDor.Production.UnitProduction unitProd = production as EvtaDor.Production.UnitProduction;
            if (unitProd.isPaused() && !unitProd.isCompleted()) {
                int housing = BaseModel<UnitModel>.getByTID(unitProd.getUnitProtoypeInProgress().tid, unitProd.getUnitProtoypeInProgress().level).HousingSpace;
                if (Singleton<Requirements>.Instance.haveEnoughEmptyResource(EResource.POBLATION, housing)) {
                }
            }
        }
    }

    public void onChangeInPoblation(int currentPob, int maxPob) {
        if (!getController().isUpgrading() && currentPob < maxPob) {
        }
    }

    public void checkCapacity() {
        _productionCapacity?.clear();
    }

    /// <summary>
    /// True while the current fill plus the new space stays at or under the maximum. For example,
    /// with fill 20 and max 25, housing 5 fits and 6 does not.
    /// </summary>
    public bool canAddToProduction(int housingSpace) {
        return _productionCapacity.getCapacity() + housingSpace <= _productionCapacity.getMaxCapacity();
    }

    /// <summary>
    /// Declared with new, so it hides the base getCapacity. Callers holding a Building reference
    /// get the base version, not this queue.
    /// </summary>
    public new CapacityResource getCapacity() {
        return _productionCapacity;
    }

    public override void destroy() {
        base.destroy();

        // The unregister delegate is copied before the events are nulled, so it can still be
        // called further down.
        ListenersDependencies unRegisterListeners = OnUnRegisterListenersHandler;
        OnRegisterListenersHandler = null;
        OnUnRegisterListenersHandler = null;
        OnCapacityChange = null;

        // During a reload or quit, the method returns here, before any listener is detached or the
        // unregister delegate is called.
        if (GameApplication.reLoading || GameApplication.quitting)
            return;

        SceneManager.Instance.OnBattleMapSceneWasLoaded -= onBattleMapSceneWasLoaded;

        if (unRegisterListeners != null) unRegisterListeners();

        Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().removeListener(EResource.POBLATION, onChangeInPoblation);
        getController().getListeners().removeStartUpgradeListener(handleStartUpgrade);
        getController().getListeners().removeFinishUpgradeListener(handleFinishUpgrade);
    }
}
