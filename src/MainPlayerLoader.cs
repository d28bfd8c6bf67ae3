/*
 * Loads the main player's village from its game state (the twin of EnemyPlayerLoader): the
 * player and its systems, the map (obstacles, buildings, traps, defending units), the resource
 * totals spread over the storages, the trained army and its housing space, the unit production
 * queues ("pq"), the research in progress ("rq") and the clan's support units.
 */
using System.Collections.Generic;
using EvtaDor.Production;
using SimpleJSON;

public class MainPlayerLoader
{
    private static readonly EResource[] STORED_RESOURCES = { EResource.GOLD, EResource.FOOD, EResource.MANA, EResource.STONES };

    BattleMapLoader mapLoader;

    public MainPlayerLoader(BattleMapLoader mapLoader)
    {
        this.mapLoader = mapLoader;
    }

    public void load(JSONNode gameState)
    {
        // The queues of the last village are loaded again from this game state.
        SingletonMono<UnitProductionManager>.Instance.reset();

        // The main-player base that a new player starts from has no id of its own: it is the credentials' player.
        if (string.IsNullOrEmpty(gameState["pi"]["pid"].Value))
        {
            gameState["pi"]["pid"] = Prot2D.Game.Client.GameClient.getID();
        }

        Player player = new Player(gameState, DataPersistent.MAIN_PLAYER);
        Singleton<DataPersistent>.Instance.setPlayer(player);

        IDictionary<int, UnitProfiles> supportUnitsDict = new Dictionary<int, UnitProfiles>(3);
        LinkedList<BuildingResource>[,] storageAndCollectors = createStorageAndCollectorsHolderList();

        mapLoader.loadBattleMap(gameState["bm"], gameState, supportUnitsDict, storageAndCollectors, player, false);

        distributeResources(player);

        player.getAttackSys().load(gameState["au"]);

        UnitProductionManager productionManager = SingletonMono<UnitProductionManager>.Instance;
        productionManager.loadProductions(gameState["pq"]);
        productionManager.startAllProductions();

        loadResearch(gameState["rq"]);

        player.getSupportSys().load(supportUnitsDict);
    }

    /// <summary>
    /// The storages got their capacity while loading; now the player's totals are spread over
    /// them.
    /// </summary>
    void distributeResources(Player player)
    {
        ResourceManager resourceManager = player.getResourceManager();
        for (int i = 0; i < STORED_RESOURCES.Length; i++)
        {
            resourceManager.distributeResourcesAmountStorages(STORED_RESOURCES[i]);
        }
        resourceManager.updateAllListeners();
    }

    /// <summary>
    /// Each research lab takes the entries of the research queue that are its own.
    /// </summary>
    void loadResearch(JSONNode researchQueueNode)
    {
        JSONArray queue = researchQueueNode != null ? researchQueueNode.AsArray : null;
        TID[] labs = { TID.TID_BUILDING_RESEARCH_LAB, TID.TID_BUILDING_SPECIAL_RESEARCH_LAB };

        for (int l = 0; l < labs.Length; l++)
        {
            ResearchLab lab = SingletonMono<BattleMap>.Instance.getBuildingByType<ResearchLab>(labs[l]);
            if (lab == null)
            {
                continue;
            }

            lab.init();

            if (queue == null)
            {
                continue;
            }

            JSONArray labQueue = new JSONArray();
            for (int i = 0; i < queue.Count; i++)
            {
                if (queue[i]["i"].AsInt == lab.getID())
                {
                    labQueue.Add(queue[i]);
                }
            }

            if (labQueue.Count > 0)
            {
                lab.loadResearchQueue(labQueue);
            }
        }
    }

    LinkedList<BuildingResource>[,] createStorageAndCollectorsHolderList()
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
