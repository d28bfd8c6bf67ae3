/*
 * Static helpers that compare the tid found in a grid cell with a category tid. isWalkable says
 * whether a cell can be passed by something avoiding that category. isTid says whether a cell
 * matches a category being looked for. getCost and getHrchCost turn a cell's tid into a step cost,
 * and in getCost walls cost less when canJumpWalls is set.
 */
using UnityEngine;
using C5;

public static class PathFinderExtensions
{

    public static bool isWalkable(TID tidImAvoiding, TID tidFound)
    {
			
			// Each category branch lets through any tid outside that category. ANY lets through
			// only empty or range-code cells, and a specific, non-category tid falls to the last
			// branch and allows only TID_NONE.
			if (tidImAvoiding == TID.ANY_UNIT_STATIC)
				return tidFound != TID.ANY_UNIT_STATIC;
			else if (tidImAvoiding == TID.ANY_UNIT_DYNAMIC)
				return tidFound != TID.ANY_UNIT_DYNAMIC;
			else if (tidImAvoiding == TID.ANY_BUILDING)
				return !tidFound.isBuilding();
			else if (tidImAvoiding == TID.ANY_UNIT)
				return tidFound != TID.ANY_UNIT_STATIC && tidFound != TID.ANY_UNIT_DYNAMIC;
			else if (tidImAvoiding == TID.ANY_BUILDING_BUT_WALL)
				return !tidFound.isAnyBuildingButWall();
			else if (tidImAvoiding == TID.ANY_UNIT_STATIC_OR_BUILDING_BUT_WALL)
				return !tidFound.isAnyBuildingButWall() && tidFound != TID.ANY_UNIT_STATIC;
			else if (tidImAvoiding == TID.ANY)
				return tidFound == TID.TID_NONE || TIDExtensions.isRangeCode((int)tidFound);
			else if (tidImAvoiding == TID.ANY_BUT_WALL)
				return tidFound == TID.TID_BUILDING_WALL || tidFound == TID.TID_BUILDING_STONE_WALL || tidFound == TID.TID_NONE || TIDExtensions.isRangeCode((int)tidFound);
			else
        return tidFound == TID.TID_NONE;
    }

    public static bool isTid(TID tidImLooking, TID tidFound)
    {
        // Category tids match by class, and any other tid matches only itself, so ANY matches
        // every tid except TID_NONE.
        if (tidImLooking == TID.ANY_UNIT_STATIC)
            return tidFound == TID.ANY_UNIT_STATIC;
        else if (tidImLooking == TID.ANY_UNIT_DYNAMIC)
            return tidFound == TID.ANY_UNIT_DYNAMIC;
        else if (tidImLooking == TID.ANY_BUILDING)
            return tidFound.isBuilding();
        else if (tidImLooking == TID.ANY_UNIT)
            return (tidFound == TID.ANY_UNIT_STATIC || tidFound == TID.ANY_UNIT_DYNAMIC);
        else if (tidImLooking == TID.ANY_BUILDING_BUT_WALL)
            return tidFound.isAnyBuildingButWall();
        else if (tidImLooking == TID.ANY)
            return tidFound != TID.TID_NONE;
		    else if (tidImLooking == TID.ANY_RESOURCE)
		        return tidFound.isBuildingResource();
		    else if (tidImLooking == TID.ANY_DEFENSE)
		        return tidFound.isBuildingDefense();
        else
            return tidImLooking == tidFound;
    }
	
  public static int getCost(TID tidFound, bool canJumpWalls)
  {
		// Example: a wall costs 2 with canJumpWalls and 10 without, against 1 for an empty cell,
		// so walls stay passable but are avoided. Walls are tested before the 1000-cost building
		// branch, and unhandled tids cost 0.
		if (tidFound == TID.TID_BLOCKED)
			return 1000000;
		else if (tidFound == TID.TID_NONE)
			return 1;
    else if (tidFound == TID.ANY_UNIT_STATIC)
		{
			return 100;
		}
		else if (tidFound == TID.ANY_UNIT_DYNAMIC)
		{
			return 1;
		}
		else if (tidFound == TID.TID_BUILDING_WALL || tidFound == TID.TID_BUILDING_STONE_WALL)
		{
			return (canJumpWalls ? 2 : 10);
		}
		else if (tidFound.isAnyBuildingButWall())
		{
			return 1000;
		}
		else if (tidFound.isEnvirorment())
		{
			return 1000;
		}
		else if (TIDExtensions.isRangeCode((int)tidFound))
		{
			return 1;
		}
		else
			return 0;
    }
	
	public static float getHrchCost(int[,] grid, int cy, int cx, bool canJumpWalls){
		// The cell is read row first, as grid[cy, cx], and its int value is cast to a tid.
		TID tidFound = (TID)grid[cy, cx];

		/*Fastest walkable tids*/
		if (tidFound == TID.TID_ENV_FOREST_1 ||
				tidFound == TID.TID_ENV_FOREST_2 ||
				tidFound == TID.TID_ENV_FOREST_3 ||
				tidFound == TID.TID_NONE)
		{
			return 1;
		}

		/*Chargable defense*/
		if (tidFound == TID.TID_BUILDING_WALL ||
				tidFound == TID.TID_BUILDING_STONE_WALL)
		{
			// Walls cost just under 5 whether or not canJumpWalls is set.
			if (canJumpWalls)
				return 5 - .0001f;
			else
				return 5 - .0001f;
		}

		if(tidFound == TID.TID_HIGHT_COST)
			return 6;

    // Buildings other than walls, range codes and any unmatched tid all cost 1, the same as empty
    // cells.
    if (tidFound.isAnyBuildingButWall())
			return 1;

    if (TIDExtensions.isRangeCode((int)tidFound))
			return 1;

		return 1;
	}
}
