/*
 * Picks the grid cell where a newly placed building first appears and moves the camera toward it.
 * For a wall that follows another wall, getAvailableCellForWall steps one coarse hierarchy cell
 * away from the last wall, keeping a preferred direction in preferedOr while usingPrefOr is set,
 * and getCamOffset shifts the camera that way. Any other building starts from the cell under the
 * screen centre, which is clamped to the building limits and snapped to a valid spot. Cells are
 * worked out on the coarse hierarchy grid and converted to the fine battle map grid on return, and
 * lastWallConstructedAt clears the preferred direction when the last wall ends up in another
 * coarse cell.
 */
using UnityEngine;



public class BuildingPositionSetup
{
	/// <summary>
	/// TID of the building handled by the previous getAvaliableCell call; a wall that follows a
	/// wall is placed by chaining.
	/// </summary>
	public TID lastBuildingTID;
	private Utils.Orientation preferedOr;
	private bool usingPrefOr;

	/// <summary>
	/// Coarse hierarchy cell of the last placed or proposed wall, from which the next chained wall
	/// starts.
	/// </summary>
	public Point lastWallHrchyCell = default(Point);
	public BuildingPositionSetup()
	{
	}

	/// <summary>
	/// Converts the fine-grid cell to the hierarchy grid. Only when that cell differs from the
	/// remembered one does it drop the preferred direction, so the next wall works out again which
	/// line it continues.
	/// </summary>
	public void lastWallConstructedAt(Point smallCell)
	{
		Point cell = GridExtensions.gridSpaceToGridSpace(smallCell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		if(cell != lastWallHrchyCell)
		{
			usingPrefOr = false;
			lastWallHrchyCell = cell;
		}
	}

	public Point getAvaliableCell(ICommonModel commonModel)
	{
		Point cell = new Point();
		Point resultCell = new Point();
		bool createNewCell = true;

		// Only the two wall TIDs can take the chaining path; every other building falls through to
		// placement at the screen centre.
		switch(commonModel.getTID())
		{
			case TID.TID_BUILDING_WALL:
			case TID.TID_BUILDING_STONE_WALL:
			bool lastBuildWasAWall = lastBuildingTID == TID.TID_BUILDING_WALL || lastBuildingTID == TID.TID_BUILDING_STONE_WALL;
			bool currentBuildingWall = commonModel.getTID() == TID.TID_BUILDING_WALL || commonModel.getTID() == TID.TID_BUILDING_STONE_WALL;
			if(lastBuildWasAWall && currentBuildingWall)
			{
				cell = getAvailableCellForWall();
				// Moves the camera target on by half a coarse tile in the chosen direction so it
				// follows the growing wall.
				Vector2 finalTargetPos = Camera.main.GetComponent<TouchCameraController>().getFinishPos();
				Camera.main.GetComponent<TouchCameraController>().setFinalPos(finalTargetPos + getCamOffset());
				createNewCell = false;
			}
			else
			{
				createNewCell = true;
			}
			
			break;
		}
		if(createNewCell)
		{
			// The world point at the screen centre is snapped to a coarse cell and then converted
			// back to the fine grid, so the start lies on a coarse cell.
			Vector2 finalTargetPos = Camera.main.ScreenToWorldPoint(new Vector2(Screen.width/2, Screen.height/2));
			cell = finalTargetPos.worldSpaceToGridSpace(Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
			Point tmpCell = cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
			// Copy kept so it can be checked afterwards whether clamping moved the cell.
			Point tmpCell1 = tmpCell;
			Point tmpSize = commonModel.getTotalSize();
			// Clamps the footprint inside the building limits. For example, with toRight 42, x 40
			// and width 3, 43 > 42, so x becomes 39.
			if(tmpCell.x + tmpSize.x > Constants.BUILDING_LIMIT_SPACE.toRight)
			{
				tmpCell.x = Constants.BUILDING_LIMIT_SPACE.toRight - tmpSize.x;
			}
			else if(tmpCell.x < Constants.BUILDING_LIMIT_SPACE.fromLeft)
			{
				tmpCell.x = Constants.BUILDING_LIMIT_SPACE.fromLeft;
			}

			if(tmpCell.y + tmpSize.y > Constants.BUILDING_LIMIT_SPACE.toTop)
			{
				tmpCell.y = Constants.BUILDING_LIMIT_SPACE.toTop - tmpSize.y;
			}
			else if(tmpCell.y < Constants.BUILDING_LIMIT_SPACE.fromBottom)
			{
				tmpCell.y = Constants.BUILDING_LIMIT_SPACE.fromBottom;
			}

			// The battle map turns the clamped cell and footprint into a valid fine cell, which is
			// then converted back to the coarse grid.
			Point validCell = BattleMapGameEntity.getBattleMapValidCell(tmpCell, tmpSize);

			cell = validCell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
			
			// The footprint is divided by 4 before fixCellGivenPos adjusts the coarse cell. Any
			// exception is swallowed, which leaves the cell as converted.
			tmpSize = tmpSize / 4;
			try{
			GridExtensions.fixCellGivenPos(SingletonMono<BattleMap>.Instance.map.hrchyNavGrid, ref cell, tmpSize.x, tmpSize.y);
			}catch{

			}
			// The camera is recentred on the chosen cell only when clamping changed it, not when
			// only the validity step moved it.
			if(tmpCell != tmpCell1)
			{
				finalTargetPos = cell.gridSpaceToWorldSpace(Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
				Camera.main.GetComponent<TouchCameraController>().setFinalPos(finalTargetPos);
				DebugUtils.drawCircle(finalTargetPos, 1, Color.red, 10, 100, false, true);
			}
		}
		
		///Final Setup
		lastBuildingTID = commonModel.getTID();
		// Stored on the coarse grid so that a following wall chains from here; the caller gets the
		// fine-grid equivalent.
		lastWallHrchyCell = cell;
		resultCell = cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
		return resultCell;
	}

	/// <summary>
	/// Returns a coarse neighbour of lastWallHrchyCell whose grid value is 0 and stores it as the
	/// new last wall cell. For example, with the last wall at (5,5), a wall at (4,5) and 0 at
	/// (6,5), it picks east and returns (6,5).
	/// </summary>
	private Point getAvailableCellForWall()
	{
		Grid tmpGrid = SingletonMono<BattleMap>.Instance.map.hrchyNavGrid;		
		Point tmpPoint = new Point();
		
		int xx = lastWallHrchyCell.x, yy = lastWallHrchyCell.y;
		// When a preferred direction is set, that neighbour is tried first. If its value is not 0,
		// the fallback below tries E, W, N, S in that order and updates preferedOr.
		if(usingPrefOr)
		{
			bool select = false;
			switch(preferedOr)
			{
				case Utils.Orientation.Or_E:
				select = tmpGrid.isValue(xx+1, yy, 0);
				if(select)
				{
					tmpPoint.set(xx+1, yy);
				}
				else
				{

				}
				break;
				case Utils.Orientation.Or_W:
				select = tmpGrid.isValue(xx-1, yy, 0);
				if(select)
				{
					tmpPoint.set(xx-1, yy);
				}
				else
				{

				}
				break;
				case Utils.Orientation.Or_N:
				select = tmpGrid.isValue(xx, yy+1, 0);
				if(select)
				{
					tmpPoint.set(xx, yy+1);
				}
				else
				{

				}
				break;
				case Utils.Orientation.Or_S:
				select = tmpGrid.isValue(xx, yy-1, 0);
				if(select)
				{
					tmpPoint.set(xx, yy-1);
				}
				else
				{

				}
				break;
			}
			
			
			if(!select)
			{
				if(tmpGrid.isValue(xx+1, yy, 0))
				{
					preferedOr = Utils.Orientation.Or_E;
					tmpPoint.set(xx+1, yy);
				}
				else if(tmpGrid.isValue(xx-1, yy, 0))
				{
					preferedOr = Utils.Orientation.Or_W;
					tmpPoint.set(xx-1, yy);		
				}
				else if(tmpGrid.isValue(xx, yy+1, 0))
				{
					preferedOr = Utils.Orientation.Or_N;
					tmpPoint.set(xx, yy+1);	
				}
				else if(tmpGrid.isValue(xx, yy-1, 0))
				{
					preferedOr = Utils.Orientation.Or_S;
					tmpPoint.set(xx, yy-1);	
				}
				else
				{
					// If no neighbour holds 0, east is returned anyway.
					preferedOr = Utils.Orientation.Or_E;
					tmpPoint.set(xx+1, yy);
				}
			}
		}
		else
		{
			// Without a preferred direction, it looks for a side that holds 0 with a wall or stone
			// wall on the opposite side, so the new wall extends an existing straight line. The
			// direction found becomes the preference for later calls.
			bool found = false;
			if(tmpGrid.isValue(xx+1, yy, 0) && tmpGrid.isValue(xx-1, yy, TID.TID_BUILDING_WALL) 
				|| tmpGrid.isValue(xx+1, yy, 0) && tmpGrid.isValue(xx-1, yy, TID.TID_BUILDING_STONE_WALL))
			{
				found = true;
				preferedOr = Utils.Orientation.Or_E;
				tmpPoint.set(xx+1, yy);				
			}
			else if(tmpGrid.isValue(xx-1, yy, 0) && tmpGrid.isValue(xx+1, yy, TID.TID_BUILDING_WALL)
				|| tmpGrid.isValue(xx-1, yy, 0) && tmpGrid.isValue(xx+1, yy, TID.TID_BUILDING_STONE_WALL))
			{
				found = true;
				preferedOr = Utils.Orientation.Or_W;
				tmpPoint.set(xx-1, yy);				
			}
			else if(tmpGrid.isValue(xx, yy+1, 0) && tmpGrid.isValue(xx, yy-1, TID.TID_BUILDING_WALL)
				|| tmpGrid.isValue(xx, yy+1, 0) && tmpGrid.isValue(xx, yy-1, TID.TID_BUILDING_STONE_WALL))
			{
				found = true;
				preferedOr = Utils.Orientation.Or_N;
				tmpPoint.set(xx, yy+1);				
			}
			else if(tmpGrid.isValue(xx, yy-1, 0) && tmpGrid.isValue(xx, yy+1, TID.TID_BUILDING_WALL)
				|| tmpGrid.isValue(xx, yy-1, 0) && tmpGrid.isValue(xx, yy+1, TID.TID_BUILDING_STONE_WALL))
			{
				found = true;
				preferedOr = Utils.Orientation.Or_S;
				tmpPoint.set(xx, yy-1);				
			}

			if(!found)
			{
				if(tmpGrid.isValue(xx+1, yy, 0))
				{
					preferedOr = Utils.Orientation.Or_E;
					tmpPoint.set(xx+1, yy);
				}
				else if(tmpGrid.isValue(xx-1, yy, 0))
				{
					preferedOr = Utils.Orientation.Or_W;
					tmpPoint.set(xx-1, yy);		
				}
				else if(tmpGrid.isValue(xx, yy+1, 0))
				{
					preferedOr = Utils.Orientation.Or_N;
					tmpPoint.set(xx, yy+1);	
				}
				else if(tmpGrid.isValue(xx, yy-1, 0))
				{
					preferedOr = Utils.Orientation.Or_S;
					tmpPoint.set(xx, yy-1);	
				}
				else
				{
					preferedOr = Utils.Orientation.Or_E;
					tmpPoint.set(xx+1, yy);
				}
			}

			// Later calls keep to this direction until lastWallConstructedAt resets it.
			usingPrefOr = true;
		}

		lastWallHrchyCell = tmpPoint;

		return tmpPoint;
	}
	
	/// <summary>
	/// Gives half a coarse tile on each axis, signed by preferedOr: E gives (+x/2, -y/2), W (-x/2,
	/// +y/2), N (+,+) and S (-,-). Any other value leaves a zero vector.
	/// </summary>
	public Vector2 getCamOffset()
	{
		Vector2 result = new Vector2();
		switch(preferedOr)
		{
			case Utils.Orientation.Or_E:
			result.Set(Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeX/2f, -Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeY/2f);
			break;
			case Utils.Orientation.Or_W:
			result.Set(-Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeX/2f, Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeY/2f);
			break;
			case Utils.Orientation.Or_N:
			result.Set(Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeX/2f, Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeY/2f);
			break;
			case Utils.Orientation.Or_S:
			result.Set(-Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeX/2f, -Constants.BATTLE_MAP_HRCHY_GRID_SPACE.tileSizeY/2f);
			break;
		}

		return result;
	}
}
