/*
 * The town hall: a resource building (it stores mana like a storage) with two things of its own.
 * Lives: the hall has up to MAX_TOWN_HALL_LIVES (globals) lives; a lost life is given back by a
 * repair (BattleMapEntityController.beginRepair), and every change is told through onChangeLifes.
 * The stored count comes from the player info ("lv"); without it the hall is whole.
 * Gold in the hall: during an attack the loader moves part of the collectors' gold into Storage
 * (scaled by EffectiveStolen); hits on the hall hand that gold out as loot, like any storage.
 * In the village of the main player its level is the main base level of BuildingManager, and it
 * houses the builders.
 */
using UnityEngine;

public class TownHall : BuildingResource
{
    public delegate void ChangeLifes(int currentLifes, int maxLifes);
    public event ChangeLifes onChangeLifes;

    private StorageType _goldStorage;
    private StolenLoot _goldLoot;
    private int _currentLifes;

    public float EffectiveStolen { get; set; }

    /// <summary>
    /// Gold put in the hall for an attack, handed out as loot when the hall is hit.
    /// </summary>
    public Storage Storage
    {
        get { return _goldStorage; }
    }

    //------------------------------------------------------------------------
    public override bool init(BattleMap world, BuildingModel bModel, Player p, Point cell, int id, bool readyForBattle)
    {
        _goldStorage = new StorageType(EResource.GOLD, int.MaxValue);
        _goldLoot = null;
        EffectiveStolen = 1f;

        bool ret = base.init(world, bModel, p, cell, id, readyForBattle);

        _currentLifes = getMaxLifes();
        if (p != null && p.getPlayerInfo() != null)
        {
            SimpleJSON.JSONNode lifesNode = p.getPlayerInfo().getData()["lv"];
            if (lifesNode != null && !string.IsNullOrEmpty(lifesNode.Value))
            {
                _currentLifes = Mathf.Clamp(lifesNode.AsInt, 0, getMaxLifes());
            }
        }

        if (isMainPlayerVillage())
        {
            Singleton<BuildingManager>.Instance.setMainBaseLevelUp(bModel.Level);
            getListenersInterface().addFinishUpgradeListener(onFinishUpgrade);

            // the builders (player info "b") live in the hall; a bought one joins them (BuilderPurchased)
            if (SingletonMono<SceneManager>.Instance.isLoadingScene())
            {
                p.getWorkerManager().AddTownhall(this);

                // its stores join the player's maxima once it has loaded (the loader gives them to
                // the storages and collectors only)
                getListenersInterface().addFinishLoadListener(onFinishLoad);
            }
        }

        return ret;
    }

    private void onFinishLoad(bool ok)
    {
        getListenersInterface().removeFinishLoadListener(onFinishLoad);
        updateStorage(ok);
    }

    private bool isMainPlayerVillage()
    {
        return player != null && player.isMainPlayer() && SingletonMono<SceneManager>.Instance.isVillage();
    }

    private void onFinishUpgrade(bool ok)
    {
        if (ok && isMainPlayerVillage())
        {
            Singleton<BuildingManager>.Instance.setMainBaseLevelUp(buildingModel.Level);
        }
    }

    //------------------------------------------------------------------------
    // Lives
    //------------------------------------------------------------------------
    public int getMaxLifes()
    {
        return BaseModel<GlobalsModel>.FindByName("MAX_TOWN_HALL_LIVES", 1).NumberValue;
    }

    public int getCurrentLifes()
    {
        return _currentLifes;
    }

    public bool isFullLifes()
    {
        return _currentLifes >= getMaxLifes();
    }

    public void setCurrentLifes(int lifes)
    {
        int max = getMaxLifes();
        _currentLifes = Mathf.Clamp(lifes, 0, max);

        if (player != null && player.getPlayerInfo() != null)
        {
            player.getPlayerInfo().getData()["lv"] = _currentLifes.ToString();
        }

        if (onChangeLifes != null)
        {
            onChangeLifes(_currentLifes, max);
        }
    }

    public void loseLife()
    {
        setCurrentLifes(_currentLifes - 1);
    }

    /// <summary>
    /// The end of a repair: the hall is whole again.
    /// </summary>
    public void repairLifes()
    {
        setCurrentLifes(getMaxLifes());
    }

    //------------------------------------------------------------------------
    // Gold in the hall
    //------------------------------------------------------------------------
    protected override void takeHitPoints(int val, int senderId)
    {
        if (_goldLoot == null && _goldStorage.get() > 0)
        {
            _goldLoot = new StolenLoot(_goldStorage);
            _goldLoot.calculateLootyCanBeStolen(1f, false, buildingModel.Hitpoints);
        }

        if (_goldLoot != null && hitPoints > 0)
        {
            int stolen = _goldLoot.takeResourceStolen(val, hitPoints);
            if (stolen > 0)
            {
                onResourceStolen(this, EResource.GOLD, stolen);
                Locator.getEffectSys().playEffect("Steal Gold", new EffectArgs() { { EffKey.owner_id, getID() } });
            }
        }

        base.takeHitPoints(val, senderId);
    }

    public override void destroy()
    {
        onChangeLifes = null;
        base.destroy();
    }
}
