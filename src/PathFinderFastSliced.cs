/*
 * The one path search that PathManager shares among all units. It runs on the hierarchical
 * navigation grid (40 x 45 cells of 4 x 4 tiles), as a Dijkstra search cut in slices: set()
 * prepares the search of one PathPlanner from its unit's cell, and each cycleOnce() closes one
 * cell, so PathManager can spread the work over frames.
 *
 * A search looks either for a building (the planner asked for a TID: any building, any defense,
 * walls ...) or for a cell. A building search ends on the first cell next to a building that the
 * unit may attack (its TID, detectable, alive, not marked unreachable, accepted by the unit's
 * search termination polices); a unit that shoots from afar also stops on the first cell from
 * which the building is inside its attack range. A cell search ends on the cell (or next to it,
 * when a building stands there).
 *
 * Cells: free ground, forests, range marks and walls can be walked; other buildings, rocks and
 * blocked cells cannot. Crossing a wall costs 5 (2 for units that jump walls); a unit that cannot
 * jump takes the wall on its path as its target instead. Flying units cross everything. With the
 * battle map limits on, a path that has entered the building area does not leave it again.
 */
using System.Collections.Generic;
using UnityEngine;

public class PathFinderFastSliced
{
	// the eight neighbours, orthogonal ones first (fixed order keeps searches repeatable)
	private static readonly int[] DIR_X = { 1, -1, 0, 0, 1, -1, 1, -1 };
	private static readonly int[] DIR_Y = { 0, 0, 1, -1, 1, 1, -1, -1 };
	private const float DIAGONAL_COST = 1.41421356f;
	private const float WALL_JUMP_COST = 2f;
	private const float CROWD_COST = 0.05f;
	private const int MAX_CROWD = 10;

	private Grid navGrid;
	private Grid rangeGrid;
	private DensityGrid densityGrid;
	private SpatialHashGrid spatialHashGrid;
	private IDictionary<Point, Building> hrchCellToBuilding;

	private int nCols;
	private int nRows;

	// per cell search state; a cell belongs to the current search only when its stamp matches
	private float[] costSoFar;
	private int[] parent;
	private int[] stamp;
	private bool[] closed;
	private int curStamp;

	private List<OpenNode> openList;
	private int pushCounter;

	private bool invalidSearch;
	private bool useBattleMapLimits;
	private LimitSpace hrchyLimits;

	// the search prepared by set()
	private PathPlanner planner;
	private Unit owner;
	private bool isItemSearch;
	private bool flying;
	private bool canJumpWalls;
	private Point startCell;
	private Point destCell;
	private bool destWalkable;
	private List<Building> candidates;
	private HashSet<int> candidateIds;
	private bool checkRanges;

	// the outcome of the last search
	private List<Point> pathNodes;
	private Building targetFound;
	private Building wallFound;

	private struct OpenNode
	{
		public float cost;
		public int order;
		public int indx;
	}

	public PathFinderFastSliced(Grid hrchyNavGrid, Grid hrchyRangeGrid, DensityGrid hrchyDensityGrid,
		SpatialHashGrid spatialHashGrid, IDictionary<Point, Building> hrchCellToBuilding)
	{
		navGrid = hrchyNavGrid;
		rangeGrid = hrchyRangeGrid;
		densityGrid = hrchyDensityGrid;
		this.spatialHashGrid = spatialHashGrid;
		this.hrchCellToBuilding = hrchCellToBuilding;

		nCols = navGrid.nCols;
		nRows = navGrid.nRows;
		int size = nCols * nRows;
		costSoFar = new float[size];
		parent = new int[size];
		stamp = new int[size];
		closed = new bool[size];
		openList = new List<OpenNode>(size);

		candidates = new List<Building>(32);
		candidateIds = new HashSet<int>();
		pathNodes = new List<Point>(64);

		Point lowerLeft = GridExtensions.gridSpaceToGridSpace(Constants.BUILDING_LIMIT_SPACE.fromLeft, Constants.BUILDING_LIMIT_SPACE.fromBottom,
			Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		Point upperRight = GridExtensions.gridSpaceToGridSpace(Constants.BUILDING_LIMIT_SPACE.toRight, Constants.BUILDING_LIMIT_SPACE.toTop,
			Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		hrchyLimits = new LimitSpace(lowerLeft.x, lowerLeft.y, upperRight.x, upperRight.y);
	}

	public bool InvalidSearch
	{
		get { return invalidSearch; }
	}

	public void setUseBattleMapLimits(bool useLimits)
	{
		useBattleMapLimits = useLimits;
	}

	//-----------------------------------------------------------------------------------
	// Prepares the search of the given planner, starting at startHrchCell.
	public void set(Point startHrchCell, PathPlanner pathPlanner)
	{
		planner = pathPlanner;
		owner = pathPlanner.getOwner();
		invalidSearch = false;
		targetFound = null;
		wallFound = null;
		pathNodes.Clear();
		openList.Clear();
		pushCounter = 0;
		candidates.Clear();
		candidateIds.Clear();

		curStamp++;
		if (curStamp == int.MaxValue)
		{
			curStamp = 1;
			for (int i = 0; i < stamp.Length; i++)
			{
				stamp[i] = 0;
			}
		}

		if (owner == null || !isValid(startHrchCell.x, startHrchCell.y))
		{
			invalidSearch = true;
			return;
		}

		startCell = startHrchCell;
		isItemSearch = pathPlanner.isItemSearch();
		flying = owner.unitModel.IsFlying;
		canJumpWalls = pathPlanner.getCanJumpWalls();

		if (isItemSearch)
		{
			checkRanges = pathPlanner.getUnitTermPolices() != null && pathPlanner.getUnitTermPolices().takeAccountRanges()
				&& owner.combatRangeBehavior != null;
			collectCandidates(pathPlanner.getSearchTID());
			if (candidates.Count == 0)
			{
				// nothing to look for: the first cycle ends the search without a target
				return;
			}
		}
		else
		{
			destCell = pathPlanner.getEndNode();
			if (!isValid(destCell.x, destCell.y))
			{
				invalidSearch = true;
				return;
			}
			destWalkable = flying || isWalkable(destCell.x, destCell.y);
		}

		push(indxOf(startCell.x, startCell.y), 0f, -1);
	}

	//-----------------------------------------------------------------------------------
	// Closes one cell; returns a Search value.
	public int cycleOnce()
	{
		if (invalidSearch)
		{
			return (int)Search.TARGET_NOT_FOUND;
		}

		int indx = popCheapest();
		if (indx == -1)
		{
			return (int)Search.TARGET_NOT_FOUND;
		}

		int cx = indx % nCols;
		int cy = indx / nCols;

		if (isItemSearch)
		{
			Building b = buildingReachedFrom(cx, cy);
			if (b != null)
			{
				targetFound = b;
				buildPath(indx);
				return (int)Search.TARGET_FOUND;
			}
		}
		else if (isDestinationReached(cx, cy))
		{
			buildPath(indx);
			return (int)Search.TARGET_FOUND;
		}

		expand(cx, cy, indx);
		return (int)Search.SEARCH_IN_PROGRESS;
	}

	//-----------------------------------------------------------------------------------
	// The cells of the path found, from the unit's cell to the last cell, in hierarchical cells.
	public List<Point> getPathNodes()
	{
		return pathNodes;
	}

	// The building the search ended on (a wall when one stood in the way), null for cell searches.
	public Building getTargetFound()
	{
		return targetFound;
	}

	// The wall that stood on the way to the target, if the path was cut there.
	public Building getWallFound()
	{
		return wallFound;
	}

	public void clear()
	{
		openList.Clear();
		pathNodes.Clear();
		candidates.Clear();
		candidateIds.Clear();
		targetFound = null;
		wallFound = null;
		planner = null;
		owner = null;
		invalidSearch = false;
	}

	//-----------------------------------------------------------------------------------
	private void collectCandidates(TID searchTID)
	{
		Player opponent = owner.player != null ? owner.player.getOpponent() : null;
		if (opponent == null || opponent.getEntitties() == null)
		{
			return;
		}

		bool lookingForWalls = searchTID == TID.TID_BUILDING_WALL || searchTID == TID.TID_BUILDING_STONE_WALL;
		List<Building> buildings = opponent.getEntitties().getBuildings();
		IUnitSearchTerminationPolices polices = planner.getUnitTermPolices();
		List<Building> unreachable = planner.buildingsUnreachable;

		for (int i = 0; i < buildings.Count; i++)
		{
			Building b = buildings[i];
			if (b == null || b.isDisabled() || b.isDead() || !b.isDetectable())
			{
				continue;
			}
			TID tid = b.buildingModel.TID;
			if (b.buildingModel.isPassable())
			{
				continue;
			}
			if (b.isWall && !lookingForWalls)
			{
				continue;
			}
			if (lookingForWalls)
			{
				if (!b.isWall)
				{
					continue;
				}
			}
			else if (!PathFinderExtensions.isTid(searchTID, tid))
			{
				continue;
			}
			if (unreachable != null && unreachable.Contains(b))
			{
				continue;
			}
			if (polices != null && !polices.satisfiesBuilding(b, owner.cellsCollH, owner.cellsCollW, true, Side.all_sides))
			{
				continue;
			}
			candidates.Add(b);
			candidateIds.Add(b.getID());
		}
	}

	// A target building next to the cell (or, for units that shoot from afar, in range of it).
	private Building buildingReachedFrom(int cx, int cy)
	{
		Building b;
		if (hrchCellToBuilding.TryGetValue(new Point(cx, cy), out b) && candidateIds.Contains(b.getID()))
		{
			return b;
		}
		for (int d = 0; d < 8; d++)
		{
			int nx = cx + DIR_X[d];
			int ny = cy + DIR_Y[d];
			if (!isValid(nx, ny))
			{
				continue;
			}
			if (hrchCellToBuilding.TryGetValue(new Point(nx, ny), out b) && candidateIds.Contains(b.getID()))
			{
				return b;
			}
		}

		if (checkRanges)
		{
			Point smallCell = new Point(cx * Constants.BATTLE_MAP_HRCHY_GRID_SPACE.oneHrchTileIsXTiles + 1,
				cy * Constants.BATTLE_MAP_HRCHY_GRID_SPACE.oneHrchTileIsXTiles + 1);
			for (int i = 0; i < candidates.Count; i++)
			{
				Building c = candidates[i];
				if (owner.combatRangeBehavior.isTargetAttackable(smallCell, owner.cellsCollW, owner.cellsCollH,
					c.getBlockingPivotCell(), c.cellsCollW, c.cellsCollH))
				{
					return c;
				}
			}
		}
		return null;
	}

	private bool isDestinationReached(int cx, int cy)
	{
		if (cx == destCell.x && cy == destCell.y)
		{
			return true;
		}
		if (!destWalkable)
		{
			int dx = destCell.x - cx;
			int dy = destCell.y - cy;
			return dx >= -1 && dx <= 1 && dy >= -1 && dy <= 1;
		}
		return false;
	}

	private void expand(int cx, int cy, int indx)
	{
		bool fromInsideLimits = isInsideLimits(cx, cy);
		float baseCost = costSoFar[indx];

		for (int d = 0; d < 8; d++)
		{
			int nx = cx + DIR_X[d];
			int ny = cy + DIR_Y[d];
			if (!isValid(nx, ny))
			{
				continue;
			}
			int nIndx = indxOf(nx, ny);
			if (stamp[nIndx] == curStamp && closed[nIndx])
			{
				continue;
			}
			if (useBattleMapLimits && fromInsideLimits && !isInsideLimits(nx, ny))
			{
				continue;
			}

			bool diagonal = d >= 4;
			if (!flying)
			{
				if (!isWalkable(nx, ny))
				{
					continue;
				}
				// no cutting corners between blocked cells
				if (diagonal && (!isWalkable(cx + DIR_X[d], cy) || !isWalkable(cx, cy + DIR_Y[d])))
				{
					continue;
				}
			}

			float step = (diagonal ? DIAGONAL_COST : 1f) * cellCost(nx, ny) + crowdCost(nx, ny);
			float newCost = baseCost + step;
			if (stamp[nIndx] != curStamp || newCost < costSoFar[nIndx])
			{
				push(nIndx, newCost, indx);
			}
		}
	}

	private float cellCost(int cx, int cy)
	{
		if (flying)
		{
			return 1f;
		}
		TID tid = (TID)navGrid.getValue(cx, cy);
		if (tid == TID.TID_BUILDING_WALL || tid == TID.TID_BUILDING_STONE_WALL)
		{
			return canJumpWalls ? WALL_JUMP_COST : PathFinderExtensions.getHrchCost(navGrid.nodes, cy, cx, canJumpWalls);
		}
		return PathFinderExtensions.getHrchCost(navGrid.nodes, cy, cx, canJumpWalls);
	}

	// Cells crowded with units cost a little more, so squads spread over parallel ways.
	private float crowdCost(int cx, int cy)
	{
		if (flying)
		{
			return 0f;
		}
		int density = densityGrid.getDensity(cy, cx);
		return density > 0 ? CROWD_COST * Mathf.Min(density, MAX_CROWD) : 0f;
	}

	// Can a walking unit stand in the cell?
	private bool isWalkable(int cx, int cy)
	{
		if (cx == startCell.x && cy == startCell.y)
		{
			return true;
		}
		int value = navGrid.getValue(cx, cy);
		if (value == Navigation.NULL || value.isRangeCode())
		{
			return true;
		}
		TID tid = (TID)value;
		switch (tid)
		{
			case TID.TID_BUILDING_WALL:
			case TID.TID_BUILDING_STONE_WALL:
			case TID.TID_ENV_FOREST_1:
			case TID.TID_ENV_FOREST_2:
			case TID.TID_ENV_FOREST_3:
			case TID.TID_HIGHT_COST:
			case TID.ANY_UNIT_STATIC:
			case TID.ANY_UNIT_DYNAMIC:
				return true;
		}
		if (planner != null && planner.predictPath && tid.isBuilding())
		{
			Building b;
			if (hrchCellToBuilding.TryGetValue(new Point(cx, cy), out b) && b.predictDestroyedTag == DijkstraPath.CurrentTag)
			{
				return true;
			}
		}
		return false;
	}

	private bool isWallCell(int cx, int cy)
	{
		TID tid = (TID)navGrid.getValue(cx, cy);
		return tid == TID.TID_BUILDING_WALL || tid == TID.TID_BUILDING_STONE_WALL;
	}

	private bool isInsideLimits(int cx, int cy)
	{
		return GridExtensions.validCell(cx, cy, hrchyLimits);
	}

	private bool isValid(int cx, int cy)
	{
		return GridExtensions.validCell(cx, cy, nCols, nRows);
	}

	private int indxOf(int cx, int cy)
	{
		return cy * nCols + cx;
	}

	//-----------------------------------------------------------------------------------
	// Walks the parents back from the last cell. A unit that cannot jump walls stops before the
	// first wall of the path, and that wall becomes what it found.
	private void buildPath(int lastIndx)
	{
		pathNodes.Clear();
		int indx = lastIndx;
		while (indx != -1)
		{
			pathNodes.Add(new Point(indx % nCols, indx / nCols));
			indx = parent[indx];
		}
		pathNodes.Reverse();

		if (!flying && !canJumpWalls)
		{
			for (int i = 1; i < pathNodes.Count; i++)
			{
				Point p = pathNodes[i];
				if (isWallCell(p.x, p.y))
				{
					Building wall;
					if (hrchCellToBuilding.TryGetValue(p, out wall) && !wall.isDisabled())
					{
						wallFound = wall;
						if (isItemSearch)
						{
							targetFound = wall;
						}
						pathNodes.RemoveRange(i, pathNodes.Count - i);
					}
					break;
				}
			}
		}
	}

	//-----------------------------------------------------------------------------------
	// Open list: a binary heap on cost, ties broken by the order of arrival.
	private void push(int indx, float cost, int parentIndx)
	{
		if (stamp[indx] != curStamp)
		{
			stamp[indx] = curStamp;
			closed[indx] = false;
		}
		costSoFar[indx] = cost;
		parent[indx] = parentIndx;

		OpenNode node = new OpenNode();
		node.cost = cost;
		node.order = pushCounter++;
		node.indx = indx;
		openList.Add(node);

		int i = openList.Count - 1;
		while (i > 0)
		{
			int up = (i - 1) >> 1;
			if (!isBefore(openList[i], openList[up]))
			{
				break;
			}
			OpenNode tmp = openList[up];
			openList[up] = openList[i];
			openList[i] = tmp;
			i = up;
		}
	}

	// The cheapest open cell not closed yet, closed now; -1 when none is left.
	private int popCheapest()
	{
		while (openList.Count > 0)
		{
			OpenNode top = openList[0];
			int last = openList.Count - 1;
			openList[0] = openList[last];
			openList.RemoveAt(last);

			int i = 0;
			int count = openList.Count;
			while (true)
			{
				int left = i * 2 + 1;
				if (left >= count)
				{
					break;
				}
				int right = left + 1;
				int best = (right < count && isBefore(openList[right], openList[left])) ? right : left;
				if (!isBefore(openList[best], openList[i]))
				{
					break;
				}
				OpenNode tmp = openList[best];
				openList[best] = openList[i];
				openList[i] = tmp;
				i = best;
			}

			// stale entries (the cell was reached cheaper later) are skipped
			if (closed[top.indx] || top.cost > costSoFar[top.indx])
			{
				continue;
			}
			closed[top.indx] = true;
			return top.indx;
		}
		return -1;
	}

	private static bool isBefore(OpenNode a, OpenNode b)
	{
		if (a.cost != b.cost)
		{
			return a.cost < b.cost;
		}
		return a.order < b.order;
	}
}
