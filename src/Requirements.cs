/// <summary>
/// Answers whether the player may build, upgrade, train or clear something. It compares resource
/// amounts from the main player's resource manager, model data for buildings, units and spells, and
/// the town hall level taken from the battle map or the building manager. Each method is a query
/// that reads state and changes nothing.
/// </summary>
public class Requirements : Singleton<Requirements>
{
    public enum ERequisites
    {
        PERFECT,
        NO_RESOURCE,
        NO_MAIN_BASE_LEVEL,
        NO_BUILDER_FREE
    }

    public Requirements() {
    }

    /// <summary>
    /// Checks capacity, not holdings: a 5000 cap allows a 5000 cost even if the store is empty.
    /// </summary>
    public bool haveEnoughResourceMaximum(EResource resource, int amount)
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(resource) >= amount;
    }

    /// <summary>
    /// True when the free space, maximum minus current, can take the amount; with a 1000 cap and
    /// 800 held, 150 fits and 250 does not.
    /// </summary>
    public bool haveEnoughEmptyResource(EResource resource, int currentResource)
    {
        return currentResource <= Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(resource) - Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(resource);
    }

    public bool haveEnoughResource(EResource resource, int currentResource)
    {
        return currentResource <= Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(resource);
    }

    public bool haveEnoughBuildingLevel(ICommonModel model, TID tidBuilding = TID.TID_BUILDING_TOWN_HALL, bool checkFirstLevel = false)
    {
        // The town hall itself is never limited by the town hall level.
        if (model.getTID() == TID.TID_BUILDING_TOWN_HALL)
        {
            return true;
        }

        var lTownHallList = SingletonMono<BattleMap>.Instance.getAllBuildingsByType(tidBuilding);
        // With no building of the given type on the map, the check passes.
        if (lTownHallList.Count == 0)
        {
            return true;
        }
        var lTownHallLevel = lTownHallList[0].getCommonModel().getLevel();

        // The first building found sets the level. With checkFirstLevel the model's own required
        // town hall level is compared; otherwise the level required for its next level is
        // compared.
        if (checkFirstLevel)
        {
            if (model.getTHLevel() <= lTownHallLevel)
            {
                return true;                  
            }
        }
        else if (model.getTHNextLevel() <= lTownHallLevel)
        {
            return true;
        }

        return false;
    }

    public bool haveEnoughBuildingAmount(ICommonModel commonModel)
    {
		int maxBuildings = TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel, Singleton<BuildingManager>.Instance.getMainBaseLevel());
        // One more building must stay within the cap: with a cap of 3, two built passes and three
        // built fails.
        if (maxBuildings >= Singleton<BuildingManager>.Instance.getAmountBuilt(commonModel.getTID()) + 1)
        {
            return true;
        }

        return false;
    }

    //Is there anyone free in the queue builders
    public bool thereAreFreeBuilder()
    {
        // Reads the defender's worker manager rather than the main player's.
        bool free = Singleton<DataPersistent>.Instance.getDefender().getWorkerManager().hasFreeBuilder();
        return free;
    }

    public bool haveEnoughUnitLevel()
    {
        // Always true; unit level adds no constraint.
        return true;
    }

    public int getNextTownHallLevelforBuildMore(ICommonModel commonModel)
    {
        int townHallLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();
        int maxBuildings = TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel, townHallLevel);
        
        int maxBuildingsAux = maxBuildings;
        // The level-1 town hall model supplies the highest town hall level through getLastLevel.
        ICommonModel townHall = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_TOWN_HALL, 1);
        int maxTHLevel = townHall.getLastLevel().getLevel();
        // Steps the town hall level up one at a time until this building's cap rises or the last
        // level is reached. Example: at level 4 with a cap of 2, a cap of 2 at level 5 and 3 at
        // level 6 returns 6.
        for (int lIdx = townHallLevel; maxBuildingsAux <= maxBuildings && lIdx < maxTHLevel; lIdx++)
        {
            townHallLevel++;
            maxBuildingsAux = TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel, townHallLevel);
        }

        // When the cap never rises by the last level, 0 is returned; this also happens when the
        // town hall is already at its last level, since the loop does not run.
        if (maxBuildingsAux == maxBuildings && townHallLevel == maxTHLevel)
        {
            townHallLevel = 0;
        }

        return townHallLevel;
    }

    public int getMaxAmountOfBuildingByTownHallLevel(ICommonModel commonModel, int townHallLevel)
    {
        int maxBuildings = 0;

        maxBuildings = TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel, townHallLevel);
        return maxBuildings;
    }

    public int getMaxAmountOfBuilding(ICommonModel commonModel)
    {
		int maxBuildings = TownHallLevelModel.getMaxBuildingPerTHLevel(commonModel, Singleton<BuildingManager>.Instance.getMainBaseLevel());
        return maxBuildings;
    }

    public int getLevelRequiredToUnit (TID tid, int level)
    {
        return BaseModel<UnitModel>.getByTID(tid, level).BuildingUnlockLevel;
    }

    public int getTownHallLevelRequired(TID tidBuilding, int level)
    {
        return BaseModel<BuildingModel>.getByTID(tidBuilding, level).TownHallLevel;
    }

    public bool canBuildUnit (TID tid, int unitLevel, int buildingLevel)
    {
        // A unit level is available once the training building's level reaches the model's
        // BuildingUnlockLevel.
        return BaseModel<UnitModel>.getByTID(tid, unitLevel).BuildingUnlockLevel <= buildingLevel;
    }

    public bool canBuildSpell(TID tid, int buildingLevel)
    {
        int researchLevel = (int) Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(tid);
        //research not started
        if (researchLevel <= 0)
        {
            // A research level of 0 or less means research has not started, so the level-1 spell
            // model is checked.
            researchLevel++;
        }
        return BaseModel<SpellModel>.getByTID(tid, researchLevel).SpellHouseLevel <= buildingLevel;
    }
    
    public bool canRemoveEntityForestFull(BattleMapGameEntity battleMapEntity)
    {
        bool canBeRemoved = true;

        // Only the three forest types are restricted, and a forest in the Middle state may not be
        // removed; any other entity may be removed.
        if (battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_1 ||
            battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_2 ||
            battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_3)
        {
            EnvironmentEntity lEvironmentEntity = (EnvironmentEntity)battleMapEntity;
            canBeRemoved = lEvironmentEntity.entityState != EntityProcessor.EntityState.Middle;
        }

        return canBeRemoved;
    }

    public bool canRemoveEntityForestTHLevel(BattleMapGameEntity battleMapEntity, int townHallLevel)
    {
        bool canBeRemoved = true;

        if (battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_1 ||
            battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_2 ||
            battleMapEntity.getCommonModel().getTID() == TID.TID_ENV_FOREST_3)
        {
            EnvironmentEntity lEvironmentEntity = (EnvironmentEntity)battleMapEntity;
            // A forest needs a town hall at or above its environment model's TownHallLevel.
            canBeRemoved = lEvironmentEntity.envModel.TownHallLevel <= townHallLevel;
        }
        return canBeRemoved;
    }
}
