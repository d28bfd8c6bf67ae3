/*
 * Creates the map's buildings from a JSON array in two passes. The first pass loads each entry;
 * any entry that throws is logged and its index recorded, so the rest still load. The second pass
 * finds a free cell for each failed entry with BuildingPositionSetup and writes it into the entry.
 * In the village it also sends a MoveBuilding command, then loads the entry again. loadBuilding
 * creates, registers and resumes each building. loadBuildingByType then adds per-type state: a
 * defender unit model, carried support troops in supportUnitsDict, a spell house mana fraction, or
 * resource lists in storageAndCollectors.
 */
using UnityEngine;
using System.Collections.Generic;

public class BuildingsLoader
{
    public BuildingsLoader()
    {
    }

    public void load(SimpleJSON.JSONNode buildingsNode, SimpleJSON.JSONNode gameState, 
        IDictionary<int, UnitProfiles> supportUnitsDict, LinkedList<BuildingResource>[,] storageAndCollectors, Player p, bool readyForAttack)
    {
        int i;
        var buildings = buildingsNode.AsArray;
        
        List<int> brokenBuildingsPositions = new List<int>();

        for (i = 0; i < buildings.Count; i++)
        {
            try // in case one building has a conflict with the grid, continue with others
            {
                SimpleJSON.JSONNode building = buildings[i].AsObject;

                loadBuilding(building, gameState, supportUnitsDict, storageAndCollectors, p, readyForAttack);
            }
            catch (System.Exception e)
            {
                UnityEngine.Debug.LogException(e);
                // Only the index is kept; the second pass rereads the same JSON entry through it.
                brokenBuildingsPositions.Add(i);
            }
        }

        if (brokenBuildingsPositions.Count > 0)
        {
            SimpleJSON.JSONNode buildingRef;

            bool amIInVillage = SceneManager.Instance.isVillage();

            BuildingPositionSetup buildingPositionSetup = new BuildingPositionSetup();
            
            for (i = 0; i < brokenBuildingsPositions.Count; i++)
            {
                buildingRef = buildings[brokenBuildingsPositions[i]].AsObject;

                TID tid = (TID)buildingRef["t"].AsInt;

                // The free cell is searched for the level-1 model of the building's TID, whatever
                // level the entry records.
                Point point = buildingPositionSetup.getAvaliableCell(BaseModel<BuildingModel>.getByTID(tid, 1));

                // If no valid cell is found, the building is logged as an error and stays
                // unloaded.
                if (GridExtensions.validCell(point.x, point.y, Constants.BUILDING_LIMIT_SPACE))
                {
                    // The new coordinates are written back into the original JSON node as strings,
                    // and the retry reads them again through AsInt.
                    buildingRef["x"] = point.x.ToString();
                    buildingRef["y"] = point.y.ToString();

                    Debug.Log("Auto Repositioning building at: " + point + "backup for building id: " + (string)buildingRef["i"] + " of Type " + tid);

                    if (amIInVillage)
                    {
                        // The command payload is an array holding one object with the building's
                        // id and new x and y.
                        SimpleJSON.JSONArray array = new SimpleJSON.JSONArray();
                        SimpleJSON.JSONClass buildingPos = new SimpleJSON.JSONClass();
                        buildingPos["i"] = buildingRef["i"];
                        buildingPos["x"] = buildingRef["x"];
                        buildingPos["y"] = buildingRef["y"];
                       array.Add(buildingPos);
                   
                       Prot2D.Game.Client.sendCmd(Prot2D.Game.CMD.MoveBuilding, array.ToString());
                    }

                    // This retry is outside the try, so an exception here propagates out of load
                    // and stops the remaining repositioning.
                    loadBuilding(buildingRef, gameState, supportUnitsDict, storageAndCollectors, p, readyForAttack);
                }
                else
                    Debug.LogError("Cannot find position backup for building id: " + (string)buildingRef["i"] + " of Type " + tid);
            }
        }
    }

    void loadBuilding(SimpleJSON.JSONNode node, SimpleJSON.JSONNode gameState,
        IDictionary<int, UnitProfiles> supportUnitsDict, LinkedList<BuildingResource>[,] storageAndCollectors, Player p, bool readyForAttack)
    {
        BattleMap battleMap = BattleMap.Instance;

        TID tid;
        Point point;
        Building building = null;

        tid = (TID)node["t"].AsInt;
        point = new Point(node["x"].AsInt, node["y"].AsInt);
        // int.Parse throws on a non-numeric id; in the first pass the loop's catch sends that
        // entry to repositioning.
        int id = int.Parse(node["i"]);
        int level = node["l"].AsInt;
        bool upgradeBruteForceFromAttack = node["u"].AsInt == 1;
        
        // The exception is deliberate: it lets the first pass in load catch this entry and move it
        // to a free cell.
        if (!GridExtensions.validCell(point.x, point.y, Constants.BUILDING_LIMIT_SPACE))
        {
            throw new System.InvalidOperationException("Building outside grid!, gridcell negative reposition this building to an empty space, may overlap others");
        }
        
        
        double constructionTime = node["ct"].AsDouble;
        
        // Level 0 means the building is under construction. It is built as level 1 and then capped
        // at the model's level count. For example, level 0 with 10 levels gives level 1 under
        // construction; level 12 gives 10.
        bool buildingBeingConstructed = (level == 0);
        level = (level == 0) ? 1 : level;
        int buildingMaxlevel = BaseModel<BuildingModel>.getLevelCount(tid);
        level = (level > buildingMaxlevel) ? buildingMaxlevel : level;
        
        // Food collectors and food storages are parsed and validated but never created on the map.
        if (tid == TID.TID_BUILDING_FOOD_COLLECTOR ||
            tid == TID.TID_BUILDING_FOOD_STORAGE)
            return;

        building = battleMap.create(BaseModel<BuildingModel>.getByTID(tid, level), p, id, point, readyForAttack);
        battleMap.add(building);
        
        // When "u" is 1, the upgrade is completed at once: the main player gains the model's
        // ConstructionXP and the completion effect plays. No timer is resumed.
        if (upgradeBruteForceFromAttack)
        {
            int XP = building.buildingModel.ConstructionXP;
            Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().modifyCurrentValue(EResource.EXPERIENCE, XP, null);
            Locator.getEffectSys().playEffect("Building Complete", null, false);
        }
        else if (constructionTime > 0)
            building.getController().continueToUpgrade(constructionTime, buildingBeingConstructed);
        
        // This runs for every created building, whether or not a construction timer was resumed.
        building.getController().finishLoadFromServer();
        
        loadBuildingByType(building, node, gameState, supportUnitsDict, storageAndCollectors);
        // Each loaded building's id is passed to AdminID.lastUsedID, as environment entity ids
        // are.
        AdminID.lastUsedID(building.getID());
    }

    void loadBuildingByType(Building building, SimpleJSON.JSONNode node, SimpleJSON.JSONNode gameState,
        IDictionary<int, UnitProfiles> supportUnitsDict, LinkedList<BuildingResource>[,] storageAndCollectors)
    {
        switch (building.buildingModel.TID)
        {
            case TID.TID_BUILDING_PVE_DEFENSE_ARMY:
            case TID.TID_BUILDING_ARMY_CAMP:

                // The defender troop type comes from "ut" and falls back to footman when it is
                // TID_NONE.
                TID tidTroop = (TID)node["ut"].AsInt; // @MODEL

                if (tidTroop == TID.TID_NONE)
                    tidTroop = TID.TID_FOOTMAN;

                // The troop level comes from the main player's research, not from the map owner p.
                int levelTroop = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(tidTroop);

                UnitModel unitModel = BaseModel<UnitModel>.getByTID(tidTroop, levelTroop);
                DefenseArmy defenseArmy = (DefenseArmy)building;
                defenseArmy.setUnitModel(unitModel);
                break;
            case TID.TID_BUILDING_SUPPORT_ARMY:
                // Only in attack or replay are carried unit models attached to the support army
                // for battle. Otherwise troops are recorded only in the profile.
                bool createGameObjectCarrieds = SceneManager.Instance.isAttackOrReplay();

                SimpleJSON.JSONArray nodeUnits = node["p"].AsArray;
                
                SupportArmy supportArmy = (SupportArmy)building;
                
                UnitProfiles unitProfiles = new UnitProfiles();
                // The profile is stored under the support army's id before it is filled; it is
                // filled in place by the loop below.
                supportUnitsDict.Add(supportArmy.getID(), unitProfiles);

                for (int j = 0; j < nodeUnits.Count; j++)
                {
                    var nodeUnit = nodeUnits[j];
                    TID tidUnit = (TID)nodeUnit["t"].AsInt;  // @MODEL

                    int levelUnit = nodeUnit["l"].AsInt;

                    double ct = nodeUnit["ct"].AsDouble;

                    // A troop entry counts only when isComplete returns true for its "ct" value;
                    // each counted entry adds one unit of that type and level.
                    bool troopCTremaining = SingletonMono<GlobalTimePlanner>.Instance.isComplete(ct);

                    if (troopCTremaining)
                    {
                        if (createGameObjectCarrieds)
                        {
                            UnitModel unitModelCarried = BaseModel<UnitModel>.getByTID(tidUnit, levelUnit);
                            supportArmy.addUnitModelForBattle(unitModelCarried);
                        }

                        unitProfiles.addUnitsInFirstGroupOfType(tidUnit, levelUnit, 1);
                    }
                }

                break;

            case TID.TID_BUILDING_SPELL_HOUSE:

                if (!Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.MANA))
                {
                    // Only the fractional part of the "pi"/"ma" value is kept. For example, 37.25
                    // becomes 0.25; a cast toward zero turns -1.5 into -0.5.
                    float extraManaPercent = gameState["pi"]["ma"].AsFloat;
                    extraManaPercent -= (int)extraManaPercent;
                    SpellHouse spellhouse = building as SpellHouse;
                    spellhouse.setExtraMana(extraManaPercent);
                }
                break;

                
            default:
                
                
                // A resource building joins one list per resource it stores or produces, in row 1
                // if it is a collector and row 0 otherwise. A building with both MaxStoredGold and
                // MaxStoredMana above zero lands in both the gold and the mana lists.
                if (TIDExtensions.isBuildingResource(building.buildingModel.TID))
                {
                    BuildingResource buildingResource = building as BuildingResource;
                    bool isCollector = buildingResource.isBuildingCollector();
                    
                    // if power > 0 one is a storage for that power
                    bool addedToStorage = false;
                    if (building.buildingModel.MaxStoredGold > 0 || building.buildingModel.ProducesResource == "Gold")
                    {
                        addedToStorage = true;
                        storageAndCollectors[isCollector?1:0, (int)EResource.GOLD].AddLast(buildingResource);
                    }
                    if (building.buildingModel.MaxStoredFood > 0 || building.buildingModel.ProducesResource == "Food")
                    {
                        addedToStorage = true;
                        storageAndCollectors[isCollector ? 1 : 0, (int)EResource.FOOD].AddLast(buildingResource);
                    }
                    if (building.buildingModel.MaxStoredMana > 0 || building.buildingModel.ProducesResource == "Mana")
                    {
                        addedToStorage = true;
                        storageAndCollectors[isCollector ? 1 : 0, (int)EResource.MANA].AddLast(buildingResource);
                    }
                    // ProducesResource is matched by exact string, and the value checked for
                    // stones is "Stones".
                    if (building.buildingModel.MaxStoredStone > 0 || building.buildingModel.ProducesResource == "Stones")
                    {
                        addedToStorage = true;
                        storageAndCollectors[isCollector ? 1 : 0, (int)EResource.STONES].AddLast(buildingResource);
                    }

                    // Storage is refreshed only for buildings placed in at least one list.
                    if(addedToStorage)
                        buildingResource.updateStorage(true);
                    
                    // Collectors start with the volume given by the entry's "v" value.
                    if (isCollector)
                    {
                        float volume = node["v"].AsFloat; // volume
                        buildingResource.startWithVolume(volume);
                    }
                }
                break;
        }
    }
}
