/*
 * Builds a JSON snapshot of a player's game state in the 4.00 layout. getPlayerGameState gathers a
 * meta node, player info with resource amounts, attack units, equipped spells and heroes, research
 * levels, the battle map, productions and the research queue. The battle map entities come from
 * the defender in DataPersistent, and the research queue and battle map come from the BattleMap
 * singleton. Most values are written as strings, and a few are written as ints through AsInt.
 */
using System.Collections.Generic;
using SimpleJSON;
using CodeStage.AntiCheat.ObscuredTypes;
using EvtaDor.Production;

public class GameStateVP400 {

	protected JSONNode getSpellsEquipped(SpellEquipped spellEquipped) {
		JSONArray spellsNode = new JSONArray();
		List<TID> spells = spellEquipped.getSpells();
		for(int i=0;i<spells.Count;i++) {
			// Zero TIDs are skipped, so spells [5,0,7] are written as ["5","7"]; the hero list
			// below works the same way.
			if(spells[i] != 0)
				spellsNode.Add(((int)spells[i]).ToString());
		}
		return spellsNode;
	}

	protected JSONNode getHeroEquipped(HerosEquipped heroEquipped) {
		JSONArray heroesNode = new JSONArray();
		List<TID> heroes = heroEquipped.getHeroes();
		for(int i=0;i<heroes.Count;i++) {
			if(heroes[i] != 0)
				heroesNode.Add(((int)heroes[i]).ToString());
		}
		return heroesNode;
	}

	protected JSONNode getReserachInfo(ResearchInfo researchInfo) {
		JSONArray researchNode = new JSONArray();
		foreach(KeyValuePair<TID, ObscuredInt> research in researchInfo.getAllResearch()) {
			// The ObscuredInt level is turned into a plain int before it is written.
			int level = research.Value;
			// Parsing "{}" gives an empty object node for the entry.
			JSONNode node = JSONNode.Parse("{}", false);
			node["t"] = research.Key.ToStringAsInt();
			node["l"] = level.ToString();
			researchNode.Add(node);
		}
		return researchNode;
	}

	protected JSONNode getBuildingsNode(BattleMap battleMap) {
		JSONArray buildingsNode = new JSONArray();
		// The battleMap argument is not read; buildings come from the defender's entities.
		foreach(Building building in Singleton<DataPersistent>.Instance.getDefender().getEntitties().getBuildings()) {
			buildingsNode.Add(buildingData(building));
		}
		return buildingsNode;
	}

	private JSONNode buildingData(Building building) {
		BuildingModel model = building.buildingModel;
		JSONNode node = JSONNode.Parse("{}", false).AsObject;
		node["i"] = building.getID().ToString();
		node["t"] = ((int)model.TID).ToString();
		node["h"] = "1";

		// "ct" stays 0 unless the building is upgrading, and "s" holds the current time in seconds
		// from GlobalTimePlanner.
		double completeTime = 0;
		if(building.getController().isUpgrading()) {
			completeTime = building.getController().getBarHelper().getCompletedTimeSec();
		}
		node["ct"] = completeTime.ToString();
		node["s"] = SingletonMono<GlobalTimePlanner>.Instance.nowSec().ToString();

		int level = model.Level;
		// A building still being created is written with level 0.
		if(building.getController().isCreating()) {
			level = 0;
		}
		node["l"] = level.ToString();
		// Coordinates and "u" are stored as ints, unlike the string fields above.
		node["x"].AsInt = building.getCell().x;
		node["y"].AsInt = building.getCell().y;
		node["u"].AsInt = 0;

		buildingDataByType(node, building);
		return node;
	}

	private void buildingDataByType(JSONNode buildingNode, Building building) {
		TID tid = building.buildingModel.TID;
		// Only these four collector types are cast to BuildingResource and get a "v" field with
		// their main storage amount.
		if(tid == TID.TID_BUILDING_FOOD_COLLECTOR || tid == TID.TID_BUILDING_GOLD_MINE ||
		   tid == TID.TID_BUILDING_GEM_COLLECTOR || tid == TID.TID_BUILDING_STONE_COLLECTOR) {
			BuildingResource resource = (BuildingResource)building;
			buildingNode["v"].AsInt = resource.getMainStorage().get();
		}
	}

	protected JSONNode getEnvEntitiesNode(BattleMap battleMap) {
		JSONArray envNode = new JSONArray();
		foreach(EnvironmentEntity envEntity in Singleton<DataPersistent>.Instance.getDefender().getEntitties().getEnv()) {
			envNode.Add(getJSONNodeOf(envEntity));
		}
		return envNode;
	}

	protected JSONNode getJSONNodeOf(EnvironmentEntity envEntity) {
		JSONNode node = JSONNode.Parse("{}", false).AsObject;
		EnvironmentModel model = envEntity.envModel;
		BattleMapEntityController controller = envEntity.getController();
		node["i"] = envEntity.getID().ToString();
		node["t"] = ((int)model.TID).ToString();
		node["x"] = envEntity.cell.x.ToString();
		node["y"] = envEntity.cell.y.ToString();

		double completeTime = 0;
		// For environment entities "ct" is nonzero only while they are being removed.
		if(controller.isRemoving()) {
			completeTime = controller.getBarHelper().getCompletedTimeSec();
		}
		node["ct"] = completeTime.ToString();
		return node;
	}

	protected JSONNode getTrapsNode(BattleMap battleMap) {
		JSONArray trapsNode = new JSONArray();
		foreach(Trap trap in Singleton<DataPersistent>.Instance.getDefender().getEntitties().getTraps()) {
			JSONNode node = JSONNode.Parse("{}", false).AsObject;
			TrapModel model = trap.trapModel;
			BattleMapEntityController controller = trap.getController();
			node["i"] = trap.getID().ToString();
			node["t"] = ((int)model.TID).ToString();
			node["l"] = model.Level.ToString();
			node["x"] = trap.cell.x.ToString();
			node["y"] = trap.cell.y.ToString();
			// "tr" is "0" for a live trap and "1" otherwise.
			node["tr"] = trap.isAlive() ? "0" : "1";

			double completeTime = 0;
			if(controller.isUpgrading()) {
				completeTime = controller.getBarHelper().getCompletedTimeSec();
			}
			node["ct"] = completeTime.ToString();
			trapsNode.Add(node);
		}
		return trapsNode;
	}

	protected JSONNode getAttackUnitsData() {
		JSONArray unitsNode = new JSONArray();
		AttackSys attackSys = Singleton<DataPersistent>.Instance.getMainPlayer().getAttackSys();
		IIterator iter = attackSys.getCurUnitsIter();
		while(iter.hasNext()) {
			JSONNode node = JSONNode.Parse("{}", false).AsObject;
			// The iterator yields plain objects, which are cast to UnitPrototypeData; the count is
			// cast to int.
			UnitProfiles.UnitPrototypeData unitData = (UnitProfiles.UnitPrototypeData)iter.next();
			int count = (int)unitData.count;
			node["t"] = ((int)unitData.tid).ToString();
			node["l"] = unitData.level.ToString();
			node["c"] = count.ToString();
			unitsNode.Add(node);
		}
		return unitsNode;
	}

	protected JSONNode getBattleMapNode(BattleMap battleMap, bool isVillage) {
		JSONNode node = JSONNode.Parse("{}", false);
		// The three arrays go under "e", "t" and "b".
		node["e"] = getEnvEntitiesNode(battleMap);
		node["t"] = getTrapsNode(battleMap);
		node["b"] = getBuildingsNode(battleMap);
		return node;
	}

	protected JSONNode getResearchLabQueue(BattleMap battleMap) {
		JSONArray queueNode = new JSONArray();
		ResearchLab lab = battleMap.getBuildingByType<ResearchLab>(TID.TID_BUILDING_RESEARCH_LAB);
		// The queue holds at most one entry, and only when a research lab exists and is
		// researching.
		if(lab != null && lab.isResearchingOn()) {
			JSONNode node = JSONNode.Parse("{}", false).AsObject;
			node["i"] = lab.getID().ToString();
			ICommonModel researching = lab.getElementResearching();
			// "l" is the main player's current level for the element being researched.
			node["l"].AsInt = (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(researching.getTID());
			node["t"] = ((int)researching.getTID()).ToString();
			node["ty"] = ((int)researching.getTIDType()).ToString();
			// The completion time comes from the time planner found by the lab's ID.
			TimePlanner planner = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(lab.getID());
			node["ct"] = planner.completeTimeSec.ToString();
			queueNode.Add(node);
		}
		return queueNode;
	}

	private JSONNode getProductions(UnitProductionManager UPM) {
		// The production data is fixed and UPM is not read: one empty unit queue under "60" with
		// "tl" and "ct" at "0", an empty "aq" array and an empty "rq" object.
		JSONNode productions = new JSONClass();
		JSONNode unitQueue = new JSONClass();
		JSONNode unitQueues = new JSONClass();
		unitQueue["q"] = new JSONArray();
		unitQueue["tl"] = "0";
		unitQueue["ct"] = "0";
		unitQueues.Add("60", unitQueue);
		productions["uq"] = unitQueues;
		productions["aq"] = new JSONArray();
		productions["rq"] = new JSONClass();
		return productions;
	}

	protected JSONNode getMetaGameState() {
		JSONNode meta = JSONNode.Parse("{}", false).AsObject;
		// Meta records this layout's version string, with "s" and "sd" fixed at "0".
		meta["vp"] = GameStateVPDispatcher.VersionParser400;
		meta["s"] = "0";
		meta["sd"] = "0";
		return meta;
	}

	public JSONNode getPlayerGameState(Player player) {
		JSONNode meta = getMetaGameState();
		PlayerInfo playerInfo = player.getPlayerInfo();
		ResourceManager resources = player.getResourceManager();

		// The player info JSON is extended with each resource amount as a string, and "mp" and
		// "dp" are fixed at "0".
		JSONNode playerNode = playerInfo.asJSON();
		playerNode["g"] = resources.getCurrentValue(EResource.GOLD).ToString();
		playerNode["f"] = resources.getCurrentValue(EResource.FOOD).ToString();
		playerNode["s"] = resources.getCurrentValue(EResource.STONES).ToString();
		playerNode["ge"] = resources.getCurrentValue(EResource.GEMS).ToString();
		playerNode["ma"] = resources.getCurrentValue(EResource.MANA).ToString();
		playerNode["xp"] = resources.getCurrentValue(EResource.EXPERIENCE).ToString();
		playerNode["mp"] = "0";
		playerNode["dp"] = "0";
		playerNode["e"] = player.getEnergySystem().AsJson();

		// Quests are always written as an empty object.
		JSONNode quests = new JSONClass();
		JSONNode attackUnits = getAttackUnitsData();
		JSONNode spells = getSpellsEquipped(player.getSpellEquipped());
		JSONNode heroes = getHeroEquipped(player.getHerosEquipped());
		JSONNode research = getReserachInfo(player.getResearchInfo());
		JSONNode battleMap = getBattleMapNode(SingletonMono<BattleMap>.Instance, true);
		JSONNode productions = getProductions(SingletonMono<UnitProductionManager>.Instance);
		JSONNode researchQueue = getResearchLabQueue(SingletonMono<BattleMap>.Instance);

		JSONNode state = new JSONClass();
		state["meta"] = meta;
		state["pi"] = playerNode;
		state["au"] = attackUnits;
		state["qst"] = quests;
		state["se"] = spells;
		state["he"] = heroes;
		state["ri"] = research;
		state["bm"] = battleMap;
		state["pq"] = productions;
		state["rq"] = researchQueue;
		return state;
	}
}
