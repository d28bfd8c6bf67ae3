/*
 * What kind of thing a TID names, read from the numeric blocks of TID (each fenced by its
 * _____START/END_____ markers), plus the path-finding and range codes kept in the map grids.
 * A range code marks the hierarchical range grid cells covered by a building's attack range:
 * the hundreds tell what covers the cell (overlap of several buildings, resource, defense, wall,
 * other), the rest is the range.
 */
public static class TIDExtensions
{
	private const int RANGE_CODE_STEP = 100;

	//---------------------------------------------------------------------------------------------
	// Blocks

	public static bool isBuilding(this TID tid) {
		return tid > TID._____START_BUILDING_____ && tid < TID._____END_BUILDING_____;
	}

	public static bool isEnvirorment(this TID tid) {
		return tid > TID._____START_ENV_____ && tid < TID._____END_ENV_____;
	}

	public static bool isSpellTid(this TID tid) {
		return tid > TID._____START_SPELL_____ && tid < TID._____END_SPELL_____;
	}

	// Units, heroes included.
	public static bool isUnit(this TID tid) {
		return tid > TID._____START_UNIT_____ && tid < TID._____END_UNIT_____;
	}

	public static bool isHero(this TID tid) {
		return tid > TID._____START_UNIT_HERO_____ && tid < TID._____END_UNIT_HERO_____;
	}

	public static bool isTrap(this TID tid) {
		return tid > TID._____START_TRAP_____ && tid < TID._____END_TRAP_____;
	}

	public static bool isDeadCharacter(this TID tid) {
		return tid > TID._____START_DEAD_CHARACTER_____ && tid < TID._____END_DEAD_CHARACTER_____;
	}

	//---------------------------------------------------------------------------------------------
	// Kinds of building

	public static bool isAnyBuildingButWall(this TID tid) {
		return tid.isBuilding() && tid != TID.TID_BUILDING_WALL && tid != TID.TID_BUILDING_STONE_WALL;
	}

	// Storages and collectors (BuildingResource); the town hall keeps its loot apart.
	public static bool isBuildingResource(this TID tid) {
		switch (tid) {
			case TID.TID_BUILDING_GOLD_MINE:
			case TID.TID_BUILDING_GOLD_STORAGE:
			case TID.TID_BUILDING_FOOD_COLLECTOR:
			case TID.TID_BUILDING_FOOD_STORAGE:
			case TID.TID_BUILDING_MANA_STORAGE:
			case TID.TID_BUILDING_STONE_COLLECTOR:
			case TID.TID_BUILDING_STONE_STORAGE:
			case TID.TID_BUILDING_GEM_COLLECTOR:
				return true;
		}
		return false;
	}

	// Buildings that shoot, or help those that do.
	public static bool isBuildingDefense(this TID tid) {
		switch (tid) {
			case TID.TID_BUILDING_CANNON:
			case TID.TID_BUILDING_ARCHER_TOWER:
			case TID.TID_BUILDING_WIZARD_TOWER:
			case TID.TID_BUILDING_AIR_DEFENSE:
			case TID.TID_BUILDING_AIR_BALLISTA_TOWER:
			case TID.TID_BUILDING_CONE_TOWER:
			case TID.TID_BUILDING_ANTI_AIR_TOWER:
			case TID.TID_BUILDING_SHORT_RANGE_TOWER:
			case TID.TID_BUILDING_MONSTER:
			case TID.TID_BUILDING_HEALING_TOTEM:
			case TID.TID_BUILDING_MANA_CHARGE_TOWER:
			case TID.TID_BUILDING_BOOSTER_TOWER:
			case TID.TID_BUILDING_MORTAR:
			case TID.TID_BUILDING_AIR_WAVE_TOWER:
			case TID.TID_BUILDING_ICE_BEAM_TOWER:
			case TID.TID_BUILDING_AIR_FLARE_TOWER:
			case TID.TID_BUILDING_BOMB_TOWER:
			case TID.TID_BUILDING_DOOM_TOWER:
				return true;
		}
		return false;
	}

	// The TID a unit looks for when it prefers a BuildingClass ("Defense", "Resource", "Wall").
	public static TID buildingClassToTID(string buildingClass) {
		switch (buildingClass) {
			case "Defense":
				return TID.ANY_DEFENSE;
			case "Resource":
				return TID.ANY_RESOURCE;
			case "Wall":
				return TID.TID_BUILDING_WALL;
		}
		return TID.ANY_BUILDING;
	}

	//---------------------------------------------------------------------------------------------
	// Kinds of player / map node

	public static bool isPVE(this TID tid) {
		return BigMapNodeModel.isPVE(tid);
	}

	public static bool isPVP(this TID tid) {
		return BigMapNodeModel.isPVP(tid);
	}

	public static bool isPVP_or_FakePVP(this TID tid) {
		return tid.isPVP() || tid == TID.TID_BIG_MAP_NODE_FAKE_PVP;
	}

	public static bool isShowdown(this TID tid) {
		return tid == TID.TID_SHOWDOWN_PVP;
	}

	//---------------------------------------------------------------------------------------------
	// Path finding (see PathFinderExtensions)

	public static bool isTid(this TID tidImLooking, TID tidFound) {
		return PathFinderExtensions.isTid(tidImLooking, tidFound);
	}

	// Can a walker that avoids tidImAvoiding cross a cell holding tidFound?
	public static bool isWalkable(this TID tidImAvoiding, TID tidFound) {
		return PathFinderExtensions.isWalkable(tidImAvoiding, tidFound);
	}

	public static int getCost(this TID tidFound, bool canJumpWalls) {
		return PathFinderExtensions.getCost(tidFound, canJumpWalls);
	}

	//---------------------------------------------------------------------------------------------
	// Range codes

	public static int getRangeCodeOf(this TID buildingTid, int range) {
		TID kind;
		if (buildingTid.isBuildingResource()) {
			kind = TID.TID_RANGE_ANY_RESOURCE;
		} else if (buildingTid.isBuildingDefense()) {
			kind = TID.TID_RANGE_ANY_DEFENSE;
		} else if (buildingTid == TID.TID_BUILDING_WALL || buildingTid == TID.TID_BUILDING_STONE_WALL) {
			kind = TID.TID_RANGE_ANY_WALL;
		} else {
			kind = TID.TID_RANGE_ANY;
		}
		return (int)kind + clampRange(range);
	}

	// The code of a cell covered by the ranges of more than one building.
	public static int getOverlapRangeCode(this int range) {
		return (int)TID.TID_RANGE_OVERLAP + clampRange(range);
	}

	public static bool isRangeCode(this int value) {
		return value > (int)TID.TID_RANGE_FROM && value < (int)TID.TID_RANGE_TO;
	}

	public static bool isOverlapRangeCode(this int value) {
		return value >= (int)TID.TID_RANGE_OVERLAP && value < (int)TID.TID_RANGE_OVERLAP + RANGE_CODE_STEP;
	}

	public static int getRangeOfRangeCode(this int rangeCode) {
		return rangeCode % RANGE_CODE_STEP;
	}

	private static int clampRange(int range) {
		return range < 0 ? 0 : (range >= RANGE_CODE_STEP ? RANGE_CODE_STEP - 1 : range);
	}

	//---------------------------------------------------------------------------------------------

	// The number of the TID as text (how TIDs travel in commands and game states).
	public static string ToStringAsInt(this TID tid) {
		return ((int)tid).ToString();
	}
}
