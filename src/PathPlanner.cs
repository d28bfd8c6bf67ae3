/*
 * A unit's route planner. The unit asks for a path to the nearest building of a kind
 * (requestPathToItem: any building, any defense, walls ...) or to a place (requestPathToPosition,
 * requestPathToCell); the planner queues itself in the battle map's PathManager, which runs the
 * shared PathFinderFastSliced for it a slice at a time through cycleOnce.
 *
 * When the search ends the planner keeps the path (world space edges from the unit to the last
 * cell) and tells its unit by telegram: Msg_EntityDetected with the building found (a wall when
 * one stands in the way of a unit that cannot jump walls) or Msg_EntityNotDetected for building
 * searches, Msg_PathReady or Msg_NoPathAvailable for place searches (a place path stops before a
 * wall that the unit cannot jump; getWallFound tells which). The last cell of the path is the
 * destination cell that the tactical position system keeps spots consistent with.
 *
 * Formation data lives here too: whether the unit is the captain of its squad (only captains look
 * for targets) and the squad's id.
 */
using System.Collections.Generic;
using EvtaDor.Messages;
using UnityEngine;

public class PathPlanner
{
	public bool captain;
	public int formationId;
	// the hidden unit that draws the predicted path while a squad is dragged
	public bool predictPath;
	// buildings the searches must skip
	public List<Building> buildingsUnreachable;
	// changes on every request, so PathManager knows when a finished search asked for another
	public int searchId;

	private Unit owner;
	private IUnitSearchTerminationPolices unitTermPolices;

	private bool searchOn;
	private bool itemSearch;
	private TID searchTID;

	private bool destSet;
	private Point destHrchCell;
	private Vector2 destPos;
	private bool destPosExact;

	// set while a spell lets the unit over walls; otherwise its model decides
	private bool jumpWallsOverridden;
	private bool canJumpWalls;

	private List<PathEdge> path;
	private Building targetFound;
	private Building wallFound;

	public PathPlanner(Unit owner, IUnitSearchTerminationPolices unitTermPolices)
	{
		this.owner = owner;
		this.unitTermPolices = unitTermPolices;
		path = new List<PathEdge>(16);
		setDefaultCanJumpWalls();
	}

	//-----------------------------------------------------------------------------------
	public Unit getOwner()
	{
		return owner;
	}

	public IUnitSearchTerminationPolices getUnitTermPolices()
	{
		return unitTermPolices;
	}

	public void setUnitTermPolices(IUnitSearchTerminationPolices polices)
	{
		unitTermPolices = polices;
	}

	//-----------------------------------------------------------------------------------
	// Looks for the nearest building of the given kind (TID of a building or ANY_BUILDING,
	// ANY_DEFENSE, ANY_RESOURCE ...).
	public void requestPathToItem(TID tid)
	{
		itemSearch = true;
		searchTID = tid;
		destSet = false;
		destPosExact = false;
		startSearch();
	}

	// Looks for a path to a point of the map.
	public void requestPathToPosition(Vector2 pos)
	{
		itemSearch = false;
		setDestinationPos(pos);
		destPosExact = true;
		startSearch();
	}

	// Looks for a path to a cell of the battle map grid.
	public void requestPathToCell(Point cell)
	{
		requestPathToPosition(GridExtensions.gridSpaceToWorldSpace(cell, Constants.BATTLE_MAP_GRID_SPACE));
	}

	private void startSearch()
	{
		searchId++;
		targetFound = null;
		searchOn = true;
		owner.battleMap.getPathManager().register(this);
	}

	//-----------------------------------------------------------------------------------
	// One slice of this planner's search (PathManager has set the finder for it).
	public int cycleOnce()
	{
		PathFinderFastSliced finder = owner.battleMap.getPathManager().getPathFinderSearch();
		int result = finder.cycleOnce();
		if (result == (int)Search.TARGET_FOUND)
		{
			onSearchEnded(finder, true);
		}
		else if (result == (int)Search.TARGET_NOT_FOUND)
		{
			onSearchEnded(finder, false);
		}
		return result;
	}

	// Called by PathManager when the finder could not even start this planner's search.
	public void InavalidSearchOrTargetFound()
	{
		path.Clear();
		targetFound = null;
		wallFound = null;
		searchOn = false;
		notify(false);
	}

	private void onSearchEnded(PathFinderFastSliced finder, bool found)
	{
		searchOn = false;
		path.Clear();
		targetFound = null;
		wallFound = null;
		if (found)
		{
			targetFound = finder.getTargetFound();
			wallFound = finder.getWallFound();
			List<Point> nodes = finder.getPathNodes();
			buildEdges(nodes, !itemSearch && finder.getWallFound() == null);
			if (nodes.Count > 0)
			{
				destHrchCell = nodes[nodes.Count - 1];
				destSet = true;
			}
			if (itemSearch && targetFound == null)
			{
				found = false;
			}
		}
		notify(found);
	}

	private void notify(bool found)
	{
		MessageType msg;
		object info = null;
		if (itemSearch)
		{
			msg = found ? MessageType.Msg_EntityDetected : MessageType.Msg_EntityNotDetected;
			info = targetFound;
		}
		else
		{
			msg = found ? MessageType.Msg_PathReady : MessageType.Msg_NoPathAvailable;
		}
		SingletonMono<MessageDispatcher>.Instance.DispatchMsg(MessageDispatcher.SEND_MSG_IMMEDIATELY,
			MessageDispatcher.SENDER_ID_IRRELEVANT, owner.getID(), msg, info);
	}

	// Turns the cells of the path into world edges from the unit's position. Straight runs of
	// cells become one edge; climbing onto and down from walls get their own edges.
	private void buildEdges(List<Point> nodes, bool endAtDestPos)
	{
		Vector2 from = owner.getPos();
		int count = nodes.Count;
		for (int i = 1; i < count; i++)
		{
			NavGraphEdge.Flags behavior = edgeBehavior(nodes[i - 1], nodes[i]);
			bool last = i == count - 1;
			if (!last && behavior == NavGraphEdge.Flags.normal)
			{
				Point d1 = nodes[i] - nodes[i - 1];
				Point d2 = nodes[i + 1] - nodes[i];
				if (d1 == d2 && edgeBehavior(nodes[i], nodes[i + 1]) == NavGraphEdge.Flags.normal)
				{
					continue;
				}
			}
			Vector2 to = GridExtensions.gridSpaceToWorldSpace(nodes[i], Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
			if (last && endAtDestPos && destPosExact)
			{
				to = destPos;
			}
			path.Add(new PathEdge(from, to, behavior));
			from = to;
		}

		if (endAtDestPos && destPosExact && Vector2Utils.distanceSq(from, destPos) > 0.0001f)
		{
			path.Add(new PathEdge(from, destPos));
		}
	}

	private NavGraphEdge.Flags edgeBehavior(Point from, Point to)
	{
		if (!getCanJumpWalls() || owner.unitModel.IsFlying)
		{
			return NavGraphEdge.Flags.normal;
		}
		Grid grid = owner.battleMap.map.hrchyNavGrid;
		bool fromWall = isWall(grid, from);
		bool toWall = isWall(grid, to);
		if (!fromWall && toWall)
		{
			return NavGraphEdge.Flags.up_wall;
		}
		if (fromWall && !toWall)
		{
			return NavGraphEdge.Flags.down_wall;
		}
		return NavGraphEdge.Flags.normal;
	}

	private static bool isWall(Grid grid, Point cell)
	{
		TID tid = (TID)grid.getValue(cell.x, cell.y);
		return tid == TID.TID_BUILDING_WALL || tid == TID.TID_BUILDING_STONE_WALL;
	}

	//-----------------------------------------------------------------------------------
	// The unit's cell in the hierarchical grid, where its searches start.
	public Point getUnitCell()
	{
		return GridExtensions.gridSpaceToGridSpace(owner.cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
	}

	// The last path found, edges in walking order (a new list the caller may consume).
	public List<PathEdge> getPath()
	{
		return new List<PathEdge>(path);
	}

	// The last path found as a stack whose top is the first edge.
	public Stack<PathEdge> getPathAsStack()
	{
		Stack<PathEdge> stack = new Stack<PathEdge>(path.Count);
		for (int i = path.Count - 1; i >= 0; i--)
		{
			stack.Push(path[i]);
		}
		return stack;
	}

	public int getPathCount()
	{
		return path.Count;
	}

	public void clearPath()
	{
		path.Clear();
	}

	// The building the last building search ended on.
	public Building getTargetFound()
	{
		return targetFound;
	}

	// The wall that cut the last path short (the unit cannot jump it), or null.
	public Building getWallFound()
	{
		return wallFound;
	}

	//-----------------------------------------------------------------------------------
	public void setDestinationPos(Vector2 pos)
	{
		destPos = pos;
		destHrchCell = GridExtensions.worldSpaceToGridSpace(pos, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		destSet = true;
	}

	public Vector2 getDestinationPos()
	{
		return destPos;
	}

	public bool IsDestHrchCellSet()
	{
		return destSet;
	}

	// The hierarchical cell where the path ends (or the destination asked for).
	public Point getEndNode()
	{
		return destHrchCell;
	}

	public bool isItemSearch()
	{
		return itemSearch;
	}

	public TID getSearchTID()
	{
		return searchTID;
	}

	//-----------------------------------------------------------------------------------
	public bool isSearchOn()
	{
		return searchOn;
	}

	public void unregisgerSearch()
	{
		if (searchOn)
		{
			searchOn = false;
			owner.battleMap.getPathManager().unRegister(this);
		}
	}

	public void setCanJumpWalls(bool canJump)
	{
		canJumpWalls = canJump;
		jumpWallsOverridden = true;
	}

	public void setDefaultCanJumpWalls()
	{
		jumpWallsOverridden = false;
	}

	public bool getCanJumpWalls()
	{
		if (jumpWallsOverridden)
		{
			return canJumpWalls;
		}
		return owner != null && owner.unitModel != null && owner.unitModel.JumpWalls;
	}

	// Back to a fresh planner (the unit goes back to its pool).
	public void reset()
	{
		unregisgerSearch();
		path.Clear();
		targetFound = null;
		wallFound = null;
		destSet = false;
		destPosExact = false;
		captain = false;
		formationId = 0;
		predictPath = false;
		buildingsUnreachable = null;
		setDefaultCanJumpWalls();
	}
}
