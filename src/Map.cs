/*
 * Keeps the battle map's coarse hierarchy grids, a cell-to-building lookup and the game trigger
 * system, and keeps them in step as entities are placed and removed. The constructor creates only
 * the trigger system and factory. init must run before any grid or lookup method, because every
 * grid and dictionary stays null until loadMap assigns it. blockFromCenter and unblockFromCenter
 * convert an entity's fine-grid cell into hierarchy space, then update the nav grid, the spawn
 * protection grid, the lookup and, for walls, their connections. onGameClose empties every
 * structure.
 */
using UnityEngine;
using System.Collections.Generic;

public class Map
{
    public Grid hrchyNavGrid;
    public Grid hrchyRangeGrid;
    public DensityGrid hrchyDensityGrid;
    public SpawnProtectionAreaGrid spawnProtecAreaGrid;
	public GameTriggerSystem triggerSystem;
    private TriggerFactory triggerFactory;
    public IDictionary<Point, Building> hrchCellToBuilding;
    public IDictionary<Point, List<Building>> rangeHrchCellToBuildings;

    public Map (BattleMap world) {
		triggerSystem = new GameTriggerSystem ();
        // The factory is given the world's child transform named "TrapsPool", located through
        // Unity's Transform.Find.
        triggerFactory = new TriggerFactory(world, world.transform.Find("TrapsPool"));
	}

    public void init(){
		loadMap ();
	}

	public void registerGameTrigger (GameTrigger gameTrigger) {
		triggerSystem.register (gameTrigger);
	}

	public void addSoundGameTrigger (Unit soundSource, double range) {

    }

	/// <summary>
	/// The arguments go through in the same order: defender units, buildings, dead characters and
	/// traps, then attacker units and dead characters, then the elapsed time.
	/// </summary>
	public void updateGameTriggerSystem (List<Unit> defUnits, List<Building> defBuildings, List<DeadCharacter> defDeadChar,  List<Trap> defTraps, 
										 List<Unit> atkUnits, List<DeadCharacter> atkDeadChar, float dt) {
		triggerSystem.update (defUnits, defBuildings, defDeadChar, defTraps, atkUnits, atkDeadChar, dt);
	}

	public TriggerFactory getTriggerFactory () {
		return triggerFactory;
	}

    /// <summary>
    /// Both hrchyNavGrid and hrchyRangeGrid are created as NavGrid instances, and all four grids
    /// share the same 45 by 40 size. The result is always true and init ignores it.
    /// </summary>
    private bool loadMap()
    {
		hrchyNavGrid = new NavGrid(45, 40);
		hrchyRangeGrid = new NavGrid(45, 40);
        spawnProtecAreaGrid = new SpawnProtectionAreaGrid(45, 40);
		hrchyDensityGrid = new DensityGrid(45, 40);
		hrchCellToBuilding = new Dictionary <Point, Building> ();
		rangeHrchCellToBuildings = new Dictionary<Point, List<Building>>();
		return true;
    }

    /// <summary>
    /// Passable entities are never written by blockFromCenter, so there is nothing to undo for
    /// them. The spawn protection grid is left untouched here.
    /// </summary>
    public void unblockFromCenter(BattleMapGameEntity entity, bool alsoHrchCell)
    {
		if (entity.getCommonModel().isPassable())
        {
            return;
        }
		Point cell = GridExtensions.gridSpaceToGridSpace(entity.cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		Point size = TileUtils.getHrchySize (new Point (entity.width, entity.height));
		// Every footprint cell is removed from the lookup, whichever building it currently maps
		// to.
		opBuildingToHash(entity, cell, size, false);
		bool isWall = entity.getCommonModel().getTID() == TID.TID_BUILDING_WALL || entity.getCommonModel().getTID() == TID.TID_BUILDING_STONE_WALL;
		if (isWall)
        {
			((Wall)entity).updateMyConnections();
        }
        // The nav grid is reset to 0 only when asked, so a caller can drop the lookup entries and
        // keep the cells blocked.
        if (alsoHrchCell)
        {
			hrchyNavGrid.setValuesAtCells(cell.x, cell.y, size.x, size.y, 0);
        }
    }

    /// <summary>
    /// Marks one cell with a nonzero value, which isSpawnProtectionArea then reports as protected.
    /// </summary>
    public void addExtraProtectionSpawnArea(Point hrchCell)
    {
        spawnProtecAreaGrid.setValue(hrchCell.x, hrchCell.y, 50000);
    }

    /// <summary>
    /// Each footprint cell in the nav grid is set to the entity's TID value. The lookup entries are
    /// added last, after any wall connections have been updated.
    /// </summary>
    public void blockFromCenter(BattleMapGameEntity entity, bool spawnProcArea)
    {
		if (entity.getCommonModel().isPassable())
        {
            return;
        }
        Point cell = GridExtensions.gridSpaceToGridSpace(entity.cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		Point hrchSize = TileUtils.getHrchySize (new Point (entity.width, entity.height));
		// The protection area is the footprint grown by one cell on each side. For example, cell
		// (10,10) with size (2,2) gives origin (9,9) and size (4,4), which covers cells 9 to 12 on
		// both axes.
		Point hrchCellWithCorners = cell - new Point (1, 1);
		Point hrchSizeWithCorners = hrchSize + new Point (2, 2);
		hrchyNavGrid.setValuesAtCells(cell.x, cell.y, hrchSize.x, hrchSize.y, (int)(entity.getCommonModel().getTID()));
		if (spawnProcArea) 
		{
			spawnProtecAreaGrid.setValuesAtCells(hrchCellWithCorners.x, hrchCellWithCorners.y, hrchSizeWithCorners.x, hrchSizeWithCorners.y, 50000);
		}
		bool isWall = entity.getCommonModel().getTID() == TID.TID_BUILDING_WALL || entity.getCommonModel().getTID() == TID.TID_BUILDING_STONE_WALL;
		if (isWall)
        {
			((Wall)entity).updateMyConnections();
        }
		opBuildingToHash(entity, cell, hrchSize, true);
    }

    /// <summary>
    /// Only hrchTID is written, so the caller chooses between blocking and unblocking through that
    /// value.
    /// </summary>
    public void blockOrUnblockEnvEntity(Point cell, int width, int height, TID TID, TID hrchTID, bool blockSmallGrid = true)
    {
		Point hrchCell = GridExtensions.gridSpaceToGridSpace(cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		// Converts fine cells to hierarchy cells by ceiling division by 4, with a minimum of 1.
		// Width 5 gives 1 + 1 = 2, width 8 gives 2, and width 0 gives 0, which is raised to 1.
		int hrchWidth = (width / 4);
        hrchWidth += (width % 4 > 0) ? 1 : 0;
        int hrchHeight = (height / 4);
		hrchHeight += (height % 4 > 0) ? 1 : 0;
		hrchWidth = Mathf.Max (1, hrchWidth);
		hrchHeight = Mathf.Max (1, hrchHeight);

		hrchyNavGrid.setValuesAtCells (hrchCell.x, hrchCell.y, hrchWidth, hrchHeight, (int)hrchTID);
    }

    /// <summary>
    /// Walks the footprint row by row. When adding, only Building entities are stored, and the
    /// indexer overwrites any building already mapped to a cell. Entities that are not buildings
    /// leave the lookup unchanged.
    /// </summary>
    private bool opBuildingToHash(BattleMapGameEntity entity, Point bigCell, Point bigSize, bool add)
    {
        bool removedFromMap = false;
        Point bigCurrCell = new Point();
        for (int y = 0; y < bigSize.y; y++)
        {
            for (int x = 0; x < bigSize.x; x++)
            {
                bigCurrCell.set(x + bigCell.x, y + bigCell.y);
                if (add)
                {
                    var building = entity as Building;

                    if (building != null) hrchCellToBuilding[bigCurrCell] = building;
                }
                else
                {
                    removedFromMap = hrchCellToBuilding.Remove(bigCurrCell);
                }
            }
        }
        return removedFromMap;
    }

    /// <summary>
    /// Any nonzero value counts as protected, whatever its size.
    /// </summary>
    public bool isSpawnProtectionArea(Point hrchCell)
    {
        return !spawnProtecAreaGrid.isValue(hrchCell.x, hrchCell.y, 0);
    }

    /// <summary>
    /// Only the exact TID_HRCHY_BLOCKED value counts, so cells holding another TID written by
    /// blockFromCenter are not reported as blocked.
    /// </summary>
    public bool isHrchCellBlocked(Point hrchCell)
    {
        return hrchyNavGrid.getValue(hrchCell.x, hrchCell.y) == (int)TID.TID_HRCHY_BLOCKED;
    }


    /// <summary>
    /// Contents are cleared through the existing instances. The fields keep their objects and are
    /// not reassigned.
    /// </summary>
    public void onGameClose()
	{
		triggerSystem.clear ();
		hrchyNavGrid.clear ();
		hrchyRangeGrid.clear ();
		spawnProtecAreaGrid.clear ();
		hrchCellToBuilding.Clear ();
		rangeHrchCellToBuildings.Clear ();
		hrchyDensityGrid.clear ();
    }
}
