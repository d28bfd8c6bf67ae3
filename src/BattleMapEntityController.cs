/*
 * The village work of one map entity: placing a new building or trap (pre-creating ghost, then
 * creating), upgrading it, removing an obstacle and repairing the town hall. Each piece of work
 * takes its cost from the main player's resources, tells the server, sends a builder, and runs a
 * timer (BarHelper for the bar, a TimePlanner of the GlobalTimePlanner for the clock). At the end
 * the entity levels up (or is removed, or repaired), the experience is given and the listeners
 * hear of it. finishNow ends the work at once (the caller pays the gems); cancel gives the cost
 * back. Selection and the can-build state of a dragged entity are kept here too.
 *
 * Commands: BuyBuilding/BuyTrap (tid, x, y, seconds[, army camp unit tid]), UpgradeBuilding/
 * UpgradeTrap (id, tid, new level, seconds[, unit tid]), CancelConstruction/CancelTrap (id, tid,
 * level, 0 when not built yet), FinishNowBuilding/FinishNowTrap (id, tid, new level),
 * ClearObstacle (id, tid, seconds), CancelClearing (id, tid), FinishNowClearing (id). A command
 * goes into the pending compound when a BuyResources is waiting for it. There is no repair
 * command, and none is sent in the map editor.
 */
using System;
using Prot2D.Game;
using UnityEngine;

public class BattleMapEntityController : TimePlanner.ITimePlannerComplete
{
    private enum Work
    {
        None,
        Upgrade,
        Remove,
        Repair
    }

    private BattleMapGameEntity _entity;
    private BuildingControllerListeners _listeners;

    private bool _preCreating;
    private bool _creating;
    private bool _upgrading;
    private bool _removing;
    private bool _repairing;
    private bool _selected;
    private bool _canBuild = true;

    private Work _work = Work.None;
    private BarHelper _barHelper;
    private TimePlanner _timePlanner;
    private int _upgradeToAnotherLevel;
    private bool _builderWorking;
    private bool _waitingSceneForBuilder;

    // what the current work cost, given back on cancel
    private EResource _paidResource = EResource.SIZE;
    private int _paidCost;

    //------------------------------------------------------------------------
    public BattleMapEntityController()
    {
        // The entity adds its listeners while it initialises, before init(entity) is called.
        _listeners = new BuildingControllerListeners(this);
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// A building or trap made in the village outside a scene load is a new one the player is
    /// placing: it starts as a ghost (pre-creating) that will be built (creating). Entities made
    /// while a map loads are the stored ones and start idle.
    /// </summary>
    public void init(BattleMapGameEntity entity)
    {
        // a pooled entity comes back with the state of its last use
        releaseTimer();
        _work = Work.None;
        _builderWorking = false;
        _upgrading = false;
        _removing = false;
        _repairing = false;
        _upgradeToAnotherLevel = 0;
        clearPaid();

        _entity = entity;
        _selected = false;
        _canBuild = true;

        SceneManager sceneManager = SingletonMono<SceneManager>.Instance;
        TID tid = entity.getCommonModel().getTID();
        bool placeable = tid.isBuilding() || tid.isTrap();

        bool newOne = placeable && sceneManager.isVillage() && !sceneManager.isLoadingScene();
        _preCreating = newOne;
        _creating = newOne;
    }

    public BattleMapGameEntity getBattleMapGameEntity()
    {
        return _entity;
    }

    public BuildingControllerListeners getListeners()
    {
        return _listeners;
    }

    //------------------------------------------------------------------------
    // State
    //------------------------------------------------------------------------
    public bool isPreCreating()
    {
        return _preCreating;
    }

    public void setPreCreating(bool preCreating)
    {
        _preCreating = preCreating;
    }

    public bool isCreating()
    {
        return _creating;
    }

    public void setCreating(bool creating)
    {
        _creating = creating;
    }

    public bool isUpgrading()
    {
        return _upgrading;
    }

    public bool isRemoving()
    {
        return _removing;
    }

    public bool isRepairing()
    {
        return _repairing;
    }

    public int getUpgradeToAnotherLevel()
    {
        return _upgradeToAnotherLevel;
    }

    /// <summary>
    /// The timer of the work in progress; null when nothing runs.
    /// </summary>
    public BarHelper getBarHelper()
    {
        return _barHelper;
    }

    /// <summary>
    /// Seconds left of the work in progress, 0 when nothing runs.
    /// </summary>
    public float getRemainingTime()
    {
        if (_barHelper == null)
        {
            return 0f;
        }

        _barHelper.update();
        return _barHelper == null ? 0f : Mathf.Max(0f, _barHelper.getRemainingTime());
    }

    /// <summary>
    /// Gems that end the work in progress now.
    /// </summary>
    public int getCostToFinishNow()
    {
        float remaining = getRemainingTime();
        if (remaining <= 0f)
        {
            return 0;
        }

        return getResourceManager().gemsForTime(remaining);
    }

    //------------------------------------------------------------------------
    // Selection and placing
    //------------------------------------------------------------------------
    public bool isSelected()
    {
        return _selected;
    }

    /// <summary>
    /// Returns false when a listener refuses the change. With a delay, the listeners hear of it
    /// after that many seconds.
    /// </summary>
    public bool setSelected(bool selected, float time = 0f)
    {
        _selected = selected;

        if (time > 0f && SingletonMono<GlobalTimePlanner>.Instance != null)
        {
            SingletonMono<GlobalTimePlanner>.Instance.callInXSeconds(onSelectedDelayed, time);
            return true;
        }

        return _listeners.executeSelectedListeners(selected);
    }

    private void onSelectedDelayed()
    {
        _listeners.executeSelectedListeners(_selected);
    }

    public bool canBuild()
    {
        return _canBuild;
    }

    /// <summary>
    /// With a delay, the listeners hear of it after that many seconds.
    /// </summary>
    public void setCanBuild(bool canBuild, float time = 0f)
    {
        _canBuild = canBuild;

        if (time > 0f && SingletonMono<GlobalTimePlanner>.Instance != null)
        {
            SingletonMono<GlobalTimePlanner>.Instance.callInXSeconds(onCanBuildDelayed, time);
            return;
        }

        _listeners.executeCanBuildListeners(canBuild);
    }

    private void onCanBuildDelayed()
    {
        _listeners.executeCanBuildListeners(_canBuild);
    }

    //------------------------------------------------------------------------
    // Upgrade (and construction)
    //------------------------------------------------------------------------
    /// <summary>
    /// Starts building (creating) or upgrading. levelToUpgrade above 0 names the level to reach.
    /// The checks (resources, builder) are the caller's.
    /// </summary>
    public void beginUpgrade(bool creating, bool sendCmd, int levelToUpgrade = 0)
    {
        ICommonModel model = _entity.getCommonModel();

        _preCreating = false;
        _creating = creating;
        _upgrading = !creating;
        _work = Work.Upgrade;
        _upgradeToAnotherLevel = creating ? 0 : Mathf.Max(0, levelToUpgrade);

        int targetLevel = creating ? model.getLevel() : (levelToUpgrade > 0 ? levelToUpgrade : model.getLevel() + 1);

        int cost;
        int totalSec;
        if (creating)
        {
            cost = model.getCost();
            totalSec = model.getTotalUpgradeInSec();
        }
        else
        {
            cost = targetLevel == model.getLevel() + 1 ? model.getUpgradeCost() : model.getCMLevel(targetLevel).getCost();
            totalSec = model.getTotalUpgradeInSec(targetLevel);
        }

        Building building = _entity as Building;
        bool fromItem = building != null && building.isFromItem();
        if (!fromItem)
        {
            pay(model.getResourceCost(), cost);
        }
        else
        {
            clearPaid();
        }

        if (sendCmd)
        {
            sendUpgradeCommand(creating, targetLevel, totalSec);
        }

        startWork(totalSec, SingletonMono<GlobalTimePlanner>.Instance.nowSec() + totalSec);
        _listeners.executeStartUpgradeListener();

        if (totalSec <= 0)
        {
            finishUpgrade();
        }
    }

    /// <summary>
    /// A stored building or trap that was still being built or upgraded: its work goes on until
    /// completeTimeSec (unix seconds), or ends now if that time has passed.
    /// </summary>
    public void continueToUpgrade(double completeTimeSec, bool creating)
    {
        ICommonModel model = _entity.getCommonModel();

        _preCreating = false;
        _creating = creating;
        _upgrading = !creating;
        _work = Work.Upgrade;
        clearPaid();

        int totalSec = creating ? model.getTotalUpgradeInSec() : nextLevelSeconds(model);

        if (SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(completeTimeSec) <= 0)
        {
            finishUpgrade();
            return;
        }

        startWork(totalSec, completeTimeSec);
        _listeners.executeStartUpgradeListener();
    }

    private int nextLevelSeconds(ICommonModel model)
    {
        if (model.getLastLevel().getLevel() <= model.getLevel())
        {
            return model.getTotalUpgradeInSec();
        }
        return model.getTotalUpgradeInSec(model.getLevel() + 1);
    }

    private void sendUpgradeCommand(bool creating, int targetLevel, int totalSec)
    {
        ICommonModel model = _entity.getCommonModel();
        bool isTrap = model.getTID().isTrap();
        string tid = model.getTID().ToStringAsInt();
        string sec = Mathf.Max(0, totalSec).ToString();
        string unitTid = defenseUnitTid();

        if (creating)
        {
            if (unitTid != null)
            {
                send(CMD.BuyBuilding, new string[] { tid, _entity.cell.x.ToString(), _entity.cell.y.ToString(), sec, unitTid });
            }
            else
            {
                send(isTrap ? CMD.BuyTrap : CMD.BuyBuilding, new string[] { tid, _entity.cell.x.ToString(), _entity.cell.y.ToString(), sec });
            }
        }
        else
        {
            string id = _entity.getID().ToString();
            if (unitTid != null)
            {
                send(CMD.UpgradeBuilding, new string[] { id, tid, targetLevel.ToString(), sec, unitTid });
            }
            else
            {
                send(isTrap ? CMD.UpgradeTrap : CMD.UpgradeBuilding, new string[] { id, tid, targetLevel.ToString(), sec });
            }
        }
    }

    // The unit kind that defends an army camp, told to the server with the camp.
    private string defenseUnitTid()
    {
        DefenseArmy camp = _entity as DefenseArmy;
        if (camp != null && camp.getUnitModel() != null)
        {
            return camp.getUnitModel().getTID().ToStringAsInt();
        }
        return null;
    }

    // id, tid and the level the server knows (0 for a building not built yet)
    private string[] idTidLevel(int level)
    {
        ICommonModel model = _entity.getCommonModel();
        return new string[] { _entity.getID().ToString(), model.getTID().ToStringAsInt(), level.ToString() };
    }

    private void finishUpgrade()
    {
        if (_work != Work.Upgrade)
        {
            return;
        }

        bool wasCreating = _creating;
        stopWork();

        // A new building already holds its first level; an upgrade moves to the next one (or to
        // the level asked for).
        if (!wasCreating)
        {
            _entity.entityLevelUp();
        }

        _creating = false;
        _upgrading = false;
        _upgradeToAnotherLevel = 0;
        clearPaid();

        giveExperience(_entity.getCommonModel().getConstructionXP());

        Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        if (mainPlayer != null && mainPlayer.getTriggerSys() != null)
        {
            mainPlayer.getTriggerSys().trigger((int)TAction.ach_upgrade, _entity.getCommonModel().getName(), _entity.getCommonModel().getLevel(), 1);
        }

        if (!SingletonMono<SceneManager>.Instance.isLoadingScene())
        {
            Locator.getEffectSys().playEffect("Building Complete", null, false);
        }

        _listeners.executeFinishUpgradeListener(true);
    }

    /// <summary>
    /// Stops the construction or upgrade and gives its cost back. A building that was being
    /// built goes away.
    /// </summary>
    public void cancelUpgrade()
    {
        if (_work != Work.Upgrade)
        {
            return;
        }

        bool isTrap = _entity.getCommonModel().getTID().isTrap();
        bool wasCreating = _creating;

        stopWork();
        refund();

        send(isTrap ? CMD.CancelTrap : CMD.CancelConstruction, idTidLevel(wasCreating ? 0 : _entity.getCommonModel().getLevel()));

        if (wasCreating)
        {
            // destroyEntity counts the building out while it is still creating; the entity and
            // its listeners go with it.
            Singleton<BuildingManager>.Instance.destroyEntity(_entity);
            _creating = false;
            _upgrading = false;
            _upgradeToAnotherLevel = 0;
            return;
        }

        _creating = false;
        _upgrading = false;
        _upgradeToAnotherLevel = 0;
        _listeners.executeFinishUpgradeListener(false);
    }

    //------------------------------------------------------------------------
    // Remove (obstacles)
    //------------------------------------------------------------------------
    public void beginRemove()
    {
        ICommonModel model = _entity.getCommonModel();

        _removing = true;
        _work = Work.Remove;

        pay(model.getResourceCost(), model.getCost());

        int totalSec = model.getTotalRemoveInSec();

        send(CMD.ClearObstacle, new string[] { _entity.getID().ToString(), model.getTID().ToStringAsInt(), Mathf.Max(0, totalSec).ToString() });

        startWork(totalSec, SingletonMono<GlobalTimePlanner>.Instance.nowSec() + Mathf.Max(0, totalSec));
        _listeners.executeStartRemoveListener();

        if (totalSec <= 0)
        {
            finishRemove();
        }
    }

    /// <summary>
    /// A stored obstacle that was being removed: the removal goes on until completeTimeSec (unix
    /// seconds), or ends now if that time has passed.
    /// </summary>
    public void continueToRemove(double completeTimeSec)
    {
        _removing = true;
        _work = Work.Remove;
        clearPaid();

        if (SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(completeTimeSec) <= 0)
        {
            finishRemove();
            return;
        }

        startWork(_entity.getCommonModel().getTotalRemoveInSec(), completeTimeSec);
        _listeners.executeStartRemoveListener();
    }

    private void finishRemove()
    {
        if (_work != Work.Remove)
        {
            return;
        }

        stopWork();
        _removing = false;
        clearPaid();

        _listeners.executeFinishRemoveListener();

        Player mainPlayer = Singleton<DataPersistent>.Instance.getMainPlayer();
        if (mainPlayer != null && mainPlayer.getTriggerSys() != null)
        {
            mainPlayer.getTriggerSys().trigger((int)TAction.ach_remove, _entity.getCommonModel().getName(), -1, 1);
        }

        removeEntityFromMap();
    }

    private void removeEntityFromMap()
    {
        TouchController touchController = SingletonMono<TouchController>.Instance;
        if (touchController != null && touchController.getTouchOnBattleMapEntity() != null
            && touchController.getTouchOnBattleMapEntity().getBuildingSelect() == _entity)
        {
            touchController.getTouchOnBattleMapEntity().setBattleMapEntitySelection(false);
        }

        EnvironmentEntity env = _entity as EnvironmentEntity;
        if (env != null)
        {
            Player owner = env.getPlayer();
            TID tid = env.envModel.TID;
            BattleMap battleMap = SingletonMono<BattleMap>.Instance;
            battleMap.tryToDeleteEnvEntity(env);
            if (battleMap.factories.envFactory != null)
            {
                battleMap.factories.envFactory.free(env);
            }
            EntityProcessor.processEntities(tid, owner);
        }
        else
        {
            Singleton<BuildingManager>.Instance.destroyEntity(_entity);
        }
    }

    public void cancelRemove()
    {
        if (_work != Work.Remove)
        {
            return;
        }

        stopWork();
        refund();
        _removing = false;

        send(CMD.CancelClearing, new string[] { _entity.getID().ToString(), _entity.getCommonModel().getTID().ToStringAsInt() });

        _listeners.executeFinishRemoveListener();
    }

    //------------------------------------------------------------------------
    // Repair (town hall lives)
    //------------------------------------------------------------------------
    public void beginRepair()
    {
        BuildingModel model = _entity.getCommonModel() as BuildingModel;

        _repairing = true;
        _work = Work.Repair;

        int totalSec = 0;
        if (model != null)
        {
            pay(model.getBMFirstLevel().getResourceCost(), model.RepairCost);
            totalSec = model.getRepairTotalTime();
        }

        startWork(totalSec, SingletonMono<GlobalTimePlanner>.Instance.nowSec() + Mathf.Max(0, totalSec));
        _listeners.executeStartRepairListener();

        if (totalSec <= 0)
        {
            finishRepair();
        }
    }

    private void finishRepair()
    {
        if (_work != Work.Repair)
        {
            return;
        }

        stopWork();
        _repairing = false;
        clearPaid();

        TownHall townHall = _entity as TownHall;
        if (townHall != null)
        {
            townHall.repairLifes();
        }

        _listeners.executeFinishRepairListener();
    }

    public void cancelRepair()
    {
        if (_work != Work.Repair)
        {
            return;
        }

        stopWork();
        refund();
        _repairing = false;

        _listeners.executeFinishRepairListener();
    }

    //------------------------------------------------------------------------
    // Finish now and load
    //------------------------------------------------------------------------
    /// <summary>
    /// Ends the work in progress now. The gems are paid by the caller.
    /// </summary>
    public void finishNow()
    {
        switch (_work)
        {
            case Work.Upgrade:
            {
                bool isTrap = _entity.getCommonModel().getTID().isTrap();
                finishUpgrade();
                send(isTrap ? CMD.FinishNowTrap : CMD.FinishNowBuilding, idTidLevel(_entity.getCommonModel().getLevel()));
                break;
            }
            case Work.Remove:
            {
                send(CMD.FinishNowClearing, new string[] { _entity.getID().ToString() });
                finishRemove();
                break;
            }
            case Work.Repair:
                finishRepair();
                break;
        }
    }

    /// <summary>
    /// The stored entity is on the map: it is no ghost, and it is idle unless its work goes on.
    /// </summary>
    public void finishLoadFromServer()
    {
        _preCreating = false;
        if (_work == Work.None)
        {
            _creating = false;
            _upgrading = false;
        }

        _listeners.executeFinishLoadListener(true);
    }

    //------------------------------------------------------------------------
    // Timer and builder
    //------------------------------------------------------------------------
    private void startWork(int totalSec, double completeTimeSec)
    {
        releaseTimer();

        if (totalSec <= 0)
        {
            return;
        }

        _barHelper = new BarHelper(onBarFinished, completeTimeSec, totalSec);
        _barHelper.setCreating(_creating);

        _timePlanner = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanner(
            AdminID.getNextValidID(), totalSec, completeTimeSec, this, 1f, 1f);
        _timePlanner.onTimeChanged = onTimeChanged;

        sendBuilder();
    }

    private void onTimeChanged(double remaining)
    {
        if (_barHelper != null)
        {
            _barHelper.update();
        }
    }

    private void onBarFinished()
    {
        endWork();
    }

    /// <summary>
    /// The time planner ran out.
    /// </summary>
    public void onTimeComplete()
    {
        endWork();
    }

    private void endWork()
    {
        switch (_work)
        {
            case Work.Upgrade:
                finishUpgrade();
                break;
            case Work.Remove:
                finishRemove();
                break;
            case Work.Repair:
                finishRepair();
                break;
        }
    }

    private void stopWork()
    {
        releaseTimer();
        releaseBuilder();
        _work = Work.None;
    }

    private void releaseTimer()
    {
        if (_timePlanner != null)
        {
            _timePlanner.onTimeChanged = null;
            _timePlanner.timePlannerComplete = null;
            if (SingletonMono<GlobalTimePlanner>.Instance != null)
            {
                SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_timePlanner);
            }
            _timePlanner = null;
        }
        _barHelper = null;
    }

    private void sendBuilder()
    {
        if (_builderWorking || _waitingSceneForBuilder)
        {
            return;
        }

        SceneManager sceneManager = SingletonMono<SceneManager>.Instance;
        if (sceneManager.isLoadingScene())
        {
            // The builders' huts may not be on the map yet.
            _waitingSceneForBuilder = true;
            sceneManager.OnBattleMapSceneWasLoaded += onSceneLoadedSendBuilder;
            return;
        }

        if (!sceneManager.isVillage())
        {
            return;
        }

        Player owner = _entity.getPlayer();
        if (owner != null && owner.getWorkerManager() != null)
        {
            owner.getWorkerManager().sentBuilderToWork(_entity);
            _builderWorking = true;
        }
    }

    private void onSceneLoadedSendBuilder(GameScene gameScene)
    {
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onSceneLoadedSendBuilder;
        _waitingSceneForBuilder = false;

        if (_work != Work.None && _barHelper != null && gameScene.isVillage() && _entity != null)
        {
            sendBuilder();
        }
    }

    private void releaseBuilder()
    {
        if (_waitingSceneForBuilder)
        {
            _waitingSceneForBuilder = false;
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= onSceneLoadedSendBuilder;
        }

        if (_builderWorking)
        {
            _builderWorking = false;
            Player owner = _entity.getPlayer();
            if (owner != null && owner.getWorkerManager() != null)
            {
                owner.getWorkerManager().stopBuilderFromWork(_entity);
            }
        }
    }

    //------------------------------------------------------------------------
    // Resources and commands
    //------------------------------------------------------------------------
    private ResourceManager getResourceManager()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager();
    }

    private void pay(EResource res, int cost)
    {
        clearPaid();
        if (cost <= 0 || res == EResource.SIZE)
        {
            return;
        }

        getResourceManager().modifyCurrentValue(res, -cost, null);
        _paidResource = res;
        _paidCost = cost;
    }

    private void refund()
    {
        if (_paidCost > 0 && _paidResource != EResource.SIZE)
        {
            getResourceManager().modifyCurrentValue(_paidResource, _paidCost, null);
        }
        clearPaid();
    }

    private void clearPaid()
    {
        _paidResource = EResource.SIZE;
        _paidCost = 0;
    }

    private void giveExperience(int xp)
    {
        if (xp != 0)
        {
            getResourceManager().modifyCurrentValue(EResource.EXPERIENCE, xp, _entity);
        }
    }

    private void send(CMD cmd, string[] args)
    {
        if (LevelEditorManager.isInEditMode())
        {
            return;
        }

        if (Client.isWaitingForCompound())
        {
            Client.compoundCommand(cmd, _entity, args);
        }
        else
        {
            Client.sendCmd(cmd, _entity, args);
        }
    }

    //------------------------------------------------------------------------
    public void dispose()
    {
        stopWork();
        _listeners.dispose();
    }
}
