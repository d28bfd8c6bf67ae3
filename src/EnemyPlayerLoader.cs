/*
 * Builds a player from game-state JSON and loads its map for viewing or attack. load first lets
 * the bandit campaign rewrite the player-info node for PvE attacks, then builds the Player and
 * stores it in DataPersistent. It loads the battle map with readyForAttack true, collecting
 * support units and a grid of storage (row 0) and collector (row 1) lists per resource. In attack
 * or replay a share of collector gold is then moved to the town hall. The node's gold, food and
 * stones are spread over the storages, collectors are adjusted, and support units go to the
 * player's support system.
 */
using UnityEngine;
using System.Collections.Generic;
using EvtaDor.BanditCampaign;

public class EnemyPlayerLoader
{
    BattleMapLoader mapLoader;
    public EnemyPlayerLoader(BattleMapLoader mapLoader)
    {
        this.mapLoader = mapLoader;
    }

    public void load(SimpleJSON.JSONNode gameState)
    {
        var playerInfo = gameState["pi"];
        // This must run before the Player is built, because it edits the "pi" node inside
        // gameState in place, and the Player and the resource amounts read below see the edited
        // values.
        preprocessPlayerInfo(playerInfo);
        Player player = new Player(gameState, 1);
        Singleton<DataPersistent>.Instance.setPlayer(player);

        IDictionary<int, UnitProfiles> supportUnitsDict = new Dictionary<int, UnitProfiles>(3);

        LinkedList<BuildingResource>[,] storageAndCollectors = createSorageAndCollectorsHolderList();

        mapLoader.loadBattleMap(gameState["bm"], gameState, supportUnitsDict, storageAndCollectors, player, true);

        int gold = playerInfo["g"].AsInt;
        int food = playerInfo["f"].AsInt;
        int stones = playerInfo["s"].AsInt;

        bool pvp = player.getPlayerInfo().getTID().isPVP() || player.getPlayerInfo().getTID().isShowdown();

        // Gold moves to the town hall before distribution, so modifyCollectorsResourceStolen sees
        // the collectors' reduced amounts.
        putGoldOnTH(storageAndCollectors);

        // Food read from the node is passed here, but this method's loop only handles gold, food
        // and stones.
        distributeAttackScoutCurResources(gold, food, stones, pvp, false, storageAndCollectors);

        player.getSupportSys().load(supportUnitsDict);
    }

    void putGoldOnTH(LinkedList<BuildingResource>[,] storagesAndCollectors)
    {
        if (!SceneManager.Instance.isAttackOrReplay())
            return;

        // getBuildingByTID is cast to TownHall. A null result ends the method before
        // getEffectiveStolen, which itself needs a town hall.
        TownHall th = (TownHall)BattleMap.Instance.getBuildingByTID(TID.TID_BUILDING_TOWN_HALL);

        if (th == null) // attack maps town halls are optional
            return;

        // Only gold collectors (row 1) give up gold; storages in row 0 are left untouched.
        LinkedListNode<BuildingResource> goldStorage = storagesAndCollectors[1, (int)EResource.GOLD].First;


        // The setting is a percentage. At 20, collectors holding 1,000 and 555 give up 200 and 111
        // (truncated casts), each collector records its share as GoldMovedToTH, and gold totals
        // 311.
        float percentage = BaseModel<GlobalsModel>.FindByName("RESOURCE_TO_TOWNHALL_PC", 1).NumberValue / 100f;
        int totalGold = 0;
        int gold = 0;

        while (goldStorage != null)
        {
            int goldCanStealFromCollector = goldStorage.Value.getMainStorage().get();
            totalGold += goldCanStealFromCollector;

            int goldToTH = (int)(goldCanStealFromCollector * percentage);
            goldStorage.Value.getMainStorage().take(goldToTH);
            goldStorage.Value.getMainStorage().GoldMovedToTH = goldToTH;
            gold += goldToTH;

            goldStorage = goldStorage.Next;
        }

        float effectiveStolen = getEffectiveStolen(EResource.GOLD, gold);
        th.EffectiveStolen = effectiveStolen;
        
        // The town hall gets the moved gold scaled by the steal factor. 311 at a factor of 0.5
        // adds 155 after truncation.
        th.Storage.add((int)(gold * effectiveStolen));
    }

    void putStonesOnTH(LinkedList<BuildingResource>[,] storagesAndCollectors)
    {
        if (!SceneManager.Instance.isAttackOrReplay())
            return;

        TownHall th = (TownHall)BattleMap.Instance.getBuildingByTID(TID.TID_BUILDING_TOWN_HALL);

        if (th == null) // attack maps town halls are optional
            return;

        LinkedListNode<BuildingResource> stoneStorage = storagesAndCollectors[1, (int)EResource.STONES].First;

        float percentage = BaseModel<GlobalsModel>.FindByName("RESOURCE_TO_TOWNHALL_PC", 1).NumberValue / 100f;
        int total = 0;
        int stones = 0;

        while (stoneStorage != null)
        {
            int stonesCanStealFromCollector = stoneStorage.Value.getMainStorage().get();
            total += stonesCanStealFromCollector;
            int stonesToTH = (int)(stonesCanStealFromCollector * percentage);
            stoneStorage.Value.getMainStorage().take(stonesToTH);
            stones += stonesToTH;
            stoneStorage = stoneStorage.Next;
        }

        float effectiveStolen = getEffectiveStolen(EResource.STONES, stones);
        
        UnityEngine.Debug.Log("EFF STOLEN: " + effectiveStolen + " TOTAL TH: " + stones);
        
        th.Storage.add((int)(stones * effectiveStolen));
    }

    /// <summary>
    /// Only PvE opponents in the attack scene are changed: the main player's bandit campaign
    /// adjusts the node's map resources, level and name.
    /// </summary>
    void preprocessPlayerInfo(SimpleJSON.JSONNode playerInfoNode)
    {
        TID tid = (TID)playerInfoNode["t"].AsInt; // @MODEL
        
        if(tid.isPVE() && SceneManager.Instance.isAttack())
        {
            BanditsCampaign banditsCampaign = Singleton<DataPersistent>.Instance.getMainPlayer().getBanditCampaign();
            banditsCampaign.modifyMapResources(playerInfoNode);
            banditsCampaign.modifyLevel(playerInfoNode);
            banditsCampaign.modifyName(playerInfoNode);
        }
    }

    int[] distributeFakePVPResourcesAndCrowns(Player enemy, NpcsModel npcsModel, LinkedList<BuildingResource>[,] storageAndCollectors)
    {
        int gold = npcsModel.Gold;
        int food = npcsModel.Food;
        int crowns = npcsModel.Crowns;

        enemy.getPlayerInfo().setCrowns(crowns); // Modifying the player Info Crowns node in the playerInfoNode

        reduceStorateAndCollectorsMaxCapacity(storageAndCollectors, EResource.GOLD, getEffectiveStolen(EResource.GOLD, gold));

        reduceStorateAndCollectorsMaxCapacity(storageAndCollectors, EResource.FOOD, getEffectiveStolen(EResource.FOOD, food));

        gold = fillBuildingResource(storageAndCollectors[1, (int)EResource.GOLD], EResource.GOLD, gold);
        food = fillBuildingResource(storageAndCollectors[1, (int)EResource.FOOD], EResource.FOOD, food);

        return new int[] { gold, food };
    }

    /// <summary>
    /// Takes the level of the first town hall on the map, so at least one must exist. The factor
    /// comes back through the out parameter of getStealResourceMax, given the main player's level,
    /// that town hall level and the defender's level.
    /// </summary>
    float getEffectiveStolen(EResource res, int totalRes)
    {
        int playerTHlevel = BattleMap.Instance.getAllBuildingsByTypeLink<Building>(TID.TID_BUILDING_TOWN_HALL).First.Value.buildingModel.Level;

        float effectiveStolen;

        TownHallLevelModel.getStealResourceMax(res, totalRes,
                                                                        true,
                                                                        Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().getPlayerLevel(),
                                                                        playerTHlevel,
                                                                        Singleton<DataPersistent>.Instance.getDefender().getPlayerInfo().getPlayerLevel(),
                                                                        out effectiveStolen);
        return effectiveStolen;
    }

    void reduceStorateAndCollectorsMaxCapacity(LinkedList<BuildingResource>[,] storageAndCollectors, EResource res, float effectiveStolen)
    {
        int s = 2;
        while (s-- > 0)
        {
            LinkedListNode<BuildingResource> buildingResourceNode = storageAndCollectors[s, (int)res].First;

            while (buildingResourceNode != null)
            {
                buildingResourceNode.Value.getStorage(res).setMax((int)(buildingResourceNode.Value.getStorage(res).getMax() * effectiveStolen));
                buildingResourceNode = buildingResourceNode.Next;
            }
        }
    }

    int fillBuildingResource(LinkedList<BuildingResource> buildingResources, EResource res, int totalRes)
    {
        LinkedListNode<BuildingResource> enemyBuildingNode = buildingResources.First;

        while (enemyBuildingNode != null)
        {
            enemyBuildingNode.Value.setResource(0, res);
            
            int thisBuildingGetsRes = 0;
            
            if (totalRes - enemyBuildingNode.Value.getStorage(res).getMax() < 0) // res runs out
            {
                thisBuildingGetsRes = totalRes;
            }
            else
            {
                thisBuildingGetsRes = enemyBuildingNode.Value.getStorage(res).getMax();
            }
            
            if (thisBuildingGetsRes == 0)
            break;
            
            totalRes -= thisBuildingGetsRes;
            enemyBuildingNode.Value.startWithVolume(thisBuildingGetsRes);

            enemyBuildingNode = enemyBuildingNode.Next;
        }

        return totalRes;
    }
    
    /// <summary>
    /// For each of gold, food and stones in turn, the amount is spread over that resource's
    /// storages (row 0), then that resource's collectors (row 1) are adjusted, using the pvp flag
    /// for both.
    /// </summary>
    void distributeAttackScoutCurResources(int gold, int food, int stones, bool pvp, bool fakePVP, LinkedList<BuildingResource>[,] storageAndCollectors)
    {
        int[] resTypes = new int[] { gold, food, stones };
        EResource[] eresTypes = new EResource[] { EResource.GOLD, EResource.FOOD, EResource.STONES };

        BuildingManager buildingManager = Singleton<BuildingManager>.Instance;


        for (int resType = 0; resType < eresTypes.Length; resType++)
        {
            if (fakePVP)
            {
                LinkedList<BuildingResource> thsAndMonster = new LinkedList<BuildingResource>();

                LinkedListNode<BuildingResource> buildingResourceNode = storageAndCollectors[0, (int)eresTypes[resType]].Last;
                while (buildingResourceNode != null)
                {
                    LinkedListNode<BuildingResource> previousNode = buildingResourceNode.Previous;
                    if (buildingResourceNode.Value.buildingModel.TID == TID.TID_BUILDING_TOWN_HALL || buildingResourceNode.Value.buildingModel.TID == TID.TID_BUILDING_MONSTER)
                    {
                        thsAndMonster.AddLast(buildingResourceNode.Value);
                        storageAndCollectors[0, (int)eresTypes[resType]].Remove(buildingResourceNode);
                    }
                    buildingResourceNode = previousNode;
                }

                resTypes[resType] = buildingManager.distributeResourcesAmoungStorages(eresTypes[resType], resTypes[resType], thsAndMonster, true, pvp);
            }

            resTypes[resType] = buildingManager.distributeResourcesAmoungStorages(eresTypes[resType], resTypes[resType], storageAndCollectors[0, (int)eresTypes[resType]], true, pvp);

            buildingManager.modifyCollectorsResourceStolen(eresTypes[resType], storageAndCollectors[1, (int)eresTypes[resType]], pvp);
        }
    }
    /// <summary>
    /// Both rows are filled with empty lists for every index, so AddLast and First never meet a
    /// null cell. The second index is (int)EResource, so any resource used must cast below 10.
    /// </summary>
    LinkedList<BuildingResource>[,] createSorageAndCollectorsHolderList()
    {
        LinkedList<BuildingResource>[,] storageAndCollectors = new LinkedList<BuildingResource>[2, 10];
        for (int i = 0; i < 10; i++)
        {
            storageAndCollectors[0, i] = new LinkedList<BuildingResource>();
            storageAndCollectors[1, i] = new LinkedList<BuildingResource>();
        }
        return storageAndCollectors;
    }
}
