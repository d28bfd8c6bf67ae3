/*
 * Answers movement questions on a grid of TID values for a unit whose footprint is heigh rows by
 * width columns, anchored at its lowest row and column. For a step in one of eight directions,
 * each method looks only at the cells the footprint newly enters. canMoveToTargetCell says whether
 * all of those cells are on the grid and walkable for tidImAvoiding. getTidThatBlockMyPath returns
 * the first blocking value, and getCostToMoveToTargetCell returns their highest cost.
 * getNeighbourCells lists the cells touching the footprint's four sides.
 */
using UnityEngine;

public class NavGrid : Grid
{
	public NavGrid(int rows, int cols) : base(rows, cols) {}
	
	public bool canMoveToTargetCell(int row, int col, int targetRow, int targetCol, int heigh, int width, int tidImAvoiding, bool DEBUG_CALLED_BY_PATH_FINDER = false)
	{
		int dirX = targetCol - col;
		int dirY = targetRow - row;
		
		if(dirX == 0 && dirY == 0) { return true; }
		// A 1x1 unit tests only the target cell, with no isValidCell check, so the target must lie
		// on the grid.
		if(heigh == 1 && width == 1) {  return ((TID)tidImAvoiding).isWalkable((TID)nodes[targetRow, targetCol]); }
		
		//Right
		if(dirY == 0 && dirX == 1)
		{
			// Moving right adds column col + width across rows row to row + heigh - 1. For
			// example, a unit with heigh 2 and width 3 at row 4, col 4 checks (4,7) and (5,7).
			for(int i = 0; i < heigh; i++)
			{
				// isValidCell is tested first, so the short-circuit keeps isWalkable, which
				// indexes nodes directly, inside the grid; an off-grid cell blocks the move.
				if(!isValidCell(row + i, col + width) || !isWalkable(row + i, col + width, tidImAvoiding)) { return false; }
			}
		}
		//Left
		else if(dirY == 0 && dirX == -1)
		{
			for(int i = 0; i < heigh; i++)
			{
				if(!isValidCell(row + i, col - 1) || !isWalkable(row + i, col - 1, tidImAvoiding)) { return false; }
			}
		}
		//Up
		else if(dirY == 1 && dirX == 0)
		{
			for(int i = 0; i < width; i++)
			{
				if(!isValidCell(row + heigh, col + i) || !isWalkable(row + heigh, col + i, tidImAvoiding)) { return false; }
			}
		}
		//Down
		else if(dirY == -1 && dirX == 0)
		{
			for(int i = 0; i < width; i++)
			{
				if(!isValidCell(row - 1, col + i) || !isWalkable(row - 1, col + i, tidImAvoiding)) { return false; }
			}
		}
		
		//Diag down right
		else if(dirY == -1 && dirX == 1)
		{
			// Down-right shifts the footprint to rows row - 1 to row + heigh - 2 and columns col +
			// 1 to col + width. The new cells are column col + width above row - 1, row row - 1
			// left of col + width, and their shared corner. A 2x2 unit at (5,5) checks (5,7), then
			// (4,6), then the corner (4,7).
			for(int i = 0; i < heigh - 1; i++)
			{
				if(!isValidCell(row + i, col + width) || !isWalkable(row + i, col + width, tidImAvoiding)) { return false; }
			}
			for(int i = 1; i < width; i++)
			{
				if(!isValidCell(row - 1, col + i) || !isWalkable(row - 1, col + i, tidImAvoiding)) { return false; }
			}
			if(!isValidCell(row - 1, col + width) || !isWalkable(row - 1, col + width, tidImAvoiding)) { return false; }
		}
		//Diag down left
		else if(dirY == -1 && dirX == -1)
		{
			// Down-left enters column col - 1 and row row - 1. Each loop stops one short because
			// the corner (row - 1, col - 1) is checked separately.
			for(int i = 0; i < heigh - 1; i++)
			{
				if(!isValidCell(row + i, col - 1) || !isWalkable(row + i, col - 1, tidImAvoiding)) { return false; }
			}
			for(int i = 0; i < width - 1; i++)
			{
				if(!isValidCell(row - 1, col + i) || !isWalkable(row - 1, col + i, tidImAvoiding)) { return false; }
			}
			if(!isValidCell(row - 1, col - 1) || !isWalkable(row - 1, col - 1, tidImAvoiding)) { return false; }
		}
		//Diag up right
		else if(dirY == 1 && dirX == 1)
		{
			// Up-right starts both loops at 1 because the new footprint begins one row up and one
			// column right. The corner is (row + heigh, col + width).
			for(int i = 1; i < heigh; i++)
			{
				if(!isValidCell(row + i, col + width) || !isWalkable(row + i, col + width, tidImAvoiding)) { return false; }
			}
			for(int i = 1; i < width; i++)
			{
				if(!isValidCell(row + heigh, col + i) || !isWalkable(row + heigh, col + i, tidImAvoiding)) { return false; }
			}
			if(!isValidCell(row + heigh, col + width) || !isWalkable(row + heigh, col + width, tidImAvoiding)) { return false; }
		}
		//Diag up left
		else if(dirY == 1 && dirX == -1)
		{
			// Up-left checks column col - 1 from row + 1 upward, row row + heigh from col up to
			// col + width - 2, and then the corner (row + heigh, col - 1).
			for(int i = 1; i < heigh; i++)
			{
				if(!isValidCell(row + i, col - 1) || !isWalkable(row + i, col - 1, tidImAvoiding)) { return false; }
			}
			for(int i = 0; i < width - 1; i++)
			{
				if(!isValidCell(row + heigh, col + i) || !isWalkable(row + heigh, col + i, tidImAvoiding)) { return false; }
			}
			if(!isValidCell(row + heigh, col - 1) || !isWalkable(row + heigh, col - 1, tidImAvoiding)) { return false; }
		}
		// Only the eight one-cell steps are examined; any other offset matches no branch and
		// reaches this return.
		return true;
	}
	
	//Esse eh um caso especial, usado somente por unidades em movimento o path1
	//So funciona com celulas imoveis, celulas Units NAO FUNCIONA, obviamente
	public int getTidThatBlockMyPath(int row, int col, int targetRow, int targetCol, int heigh, int width, byte tidImAvoiding)
	{
		// Uses the same cell pattern as canMoveToTargetCell. However, off-grid cells are skipped
		// instead of blocking, and the nodes value of the first unwalkable cell is returned; 0
		// means none was found.
		int dirX = targetCol - col;
		int dirY = targetRow - row;
		
		// For a 1x1 unit whose target is walkable or off-grid, control falls into the direction
		// branches. For 1x1 those branches examine only that same target cell, so they also end at
		// 0.
		if(dirX == 0 && dirY == 0) { return 0; }
		
		//Esse eh para edificios que estao saindo de cima de outro (ele tambem deve estar pegando qualquer celula occupada)
		if(heigh == 1 && width == 1 && isValidCell(targetRow, targetCol) && !isWalkable(targetRow, targetCol, tidImAvoiding)) 
		{  return nodes[targetRow, targetCol]; }
		
		//Right
		if(dirY == 0 && dirX == 1)
		{
			for(int i = 0; i < heigh; i++)
			{
				if(isValidCell(row + i, col + width) && !isWalkable(row + i, col + width, tidImAvoiding)) 
				{ return nodes[row + i, col + width]; }
			}
		}
		//Left
		else if(dirY == 0 && dirX == -1)
		{
			for(int i = 0; i < heigh; i++)
			{
				if(isValidCell(row + i, col - 1) && !isWalkable(row + i, col - 1, tidImAvoiding)) 
				{ return nodes[row + i, col - 1]; }
			}
		}
		//Up
		else if(dirY == 1 && dirX == 0)
		{
			for(int i = 0; i < width; i++)
			{
				if(isValidCell(row + heigh, col + i) && !isWalkable(row + heigh, col + i, tidImAvoiding)) 
				{ return nodes[row + heigh, col + i]; }
			}
		}
		//Down
		else if(dirY == -1 && dirX == 0)
		{
			for(int i = 0; i < width; i++)
			{
				if(isValidCell(row - 1, col + i) && !isWalkable(row - 1, col + i, tidImAvoiding)) 
				{ return nodes[row - 1, col + i]; }
			}
		}
		
		//Diag down right
		else if(dirY == -1 && dirX == 1)
		{
			// Each diagonal scans its column part, then its row part, then the corner, so with
			// several blockers the first one found in that order is reported.
			for(int i = 0; i < heigh - 1; i++)
			{
				if(isValidCell(row + i, col + width) && !isWalkable(row + i, col + width, tidImAvoiding)) 
				{ return nodes[row + i, col + width]; }
			}
			for(int i = 1; i < width; i++)
			{
				if(isValidCell(row - 1, col + i) && !isWalkable(row - 1, col + i, tidImAvoiding)) 
				{ return nodes[row - 1, col + i]; }
			}
			if(isValidCell(row - 1, col + width) && !isWalkable(row - 1, col + width, tidImAvoiding)) 
			{ return nodes[row - 1, col + width]; }
		}
		//Diag down left
		else if(dirY == -1 && dirX == -1)
		{
			for(int i = 0; i < heigh - 1; i++)
			{
				if(isValidCell(row + i, col - 1) && !isWalkable(row + i, col - 1, tidImAvoiding)) 
				{ return nodes[row + i, col - 1]; }
			}
			for(int i = 0; i < width - 1; i++)
			{
				if(isValidCell(row - 1, col + i) && !isWalkable(row - 1, col + i, tidImAvoiding)) 
				{ return nodes[row - 1, col + i]; }
			}
			if(isValidCell(row - 1, col - 1) && !isWalkable(row - 1, col - 1, tidImAvoiding)) 
			{ return nodes[row - 1, col - 1]; }
		}
		//Diag up right
		else if(dirY == 1 && dirX == 1)
		{
			for(int i = 1; i < heigh; i++)
			{
				if(isValidCell(row + i, col + width) && !isWalkable(row + i, col + width, tidImAvoiding)) 
				{ return nodes[row + i, col + width]; }
			}
			for(int i = 1; i < width; i++)
			{
				if(isValidCell(row + heigh, col + i) && !isWalkable(row + heigh, col + i, tidImAvoiding)) 
				{ return nodes[row + heigh, col + i]; }
			}
			if(isValidCell(row + heigh, col + width) && !isWalkable(row + heigh, col + width, tidImAvoiding)) 
			{ return nodes[row + heigh, col + width]; }
		}
		//Diag up left
		else if(dirY == 1 && dirX == -1)
		{
			for(int i = 1; i < heigh; i++)
			{
				if(isValidCell(row + i, col - 1) && !isWalkable(row + i, col - 1, tidImAvoiding)) 
				{ return nodes[row + i, col - 1]; }
			}
			for(int i = 0; i < width - 1; i++)
			{
				if(isValidCell(row + heigh, col + i) && !isWalkable(row + heigh, col + i, tidImAvoiding)) 
				{ return nodes[row + heigh, col + i]; }
			}
			if(isValidCell(row + heigh, col - 1) && !isWalkable(row + heigh, col - 1, tidImAvoiding)) 
			{ return nodes[row + heigh, col - 1]; }
		}
		return 0;
	}
	
	public int getCostToMoveToTargetCell(int row, int col, int targetRow, int targetCol, int heigh, int width, bool canJumpWalls, bool DEBUG_CALLED_BY_PATH_FINDER = false)
	{
		// These branches compare with >= and <=, so a longer step is classed by its direction.
		// Even then, only the cells touching the current footprint on that side are priced.
		int dirX = targetCol - col;
		int dirY = targetRow - row;
		int max = 1;
		
		// A zero step logs a message and costs 0.
		if(dirX == 0 && dirY == 0) { Debug.Log("canMoveToTargetCell dirX = 0 and dirY = 0"); return 0; }
		// A 1x1 unit returns the target cell's own cost directly, without the floor of 1 and
		// without a bounds check.
		if(heigh == 1 && width == 1) {  return ((TID)nodes[targetRow, targetCol]).getCost(canJumpWalls); }
		
		//Right
		if(dirY == 0 && dirX >= 1)
		{
			// Off-grid cells are skipped, and max starts at 1, so multi-cell units never get less
			// than 1. For example, a unit with heigh 2 moving right past cells costing 1 and 3
			// gets 3.
			for(int i = 0; i < heigh; i++)
			{
				if(isValidCell(row + i, col + width)) 
				{ 
					max = Mathf.Max(max, getCost(row + i, col + width, canJumpWalls)); 
				}
			}
		}
		//Left
		else if(dirY == 0 && dirX <= -1)
		{
			for(int i = 0; i < heigh; i++)
			{
				if(isValidCell(row + i, col - 1)) 
				{ 
					max = Mathf.Max(max, getCost(row + i, col - 1, canJumpWalls)); 
				}
			}
		}
		//Up
		else if(dirY >= 1 && dirX == 0)
		{
			for(int i = 0; i < width; i++)
			{
				if(isValidCell(row + heigh, col + i)) 
				{ 
					max = Mathf.Max(max, getCost(row + heigh, col + i, canJumpWalls)); 
					
				}
			}
		}
		//Down
		else if(dirY <= -1 && dirX == 0)
		{
			for(int i = 0; i < width; i++)
			{
				if(isValidCell(row - 1, col + i)) 
				{ 
					max = Mathf.Max(max, getCost(row - 1, col + i, canJumpWalls)); 
				}
			}
		}
		
		//Diag down right
		else if(dirY <= -1 && dirX >= 1)
		{
			for(int i = 0; i < heigh - 1; i++)
			{
				if(isValidCell(row + i, col + width)) 
				{ 
					max = Mathf.Max(max, getCost(row + i, col + width, canJumpWalls)); 
				}
			}
			for(int i = 1; i < width; i++)
			{
				if(isValidCell(row - 1, col + i)) 
				{ 
					max = Mathf.Max(max, getCost(row - 1, col + i, canJumpWalls)); 
				}
			}
			if(isValidCell(row - 1, col + width))
			{ 
				max = Mathf.Max(max, getCost(row - 1, col + width, canJumpWalls)); 
			}
		}
		//Diag down left
		else if(dirY <= -1 && dirX <= -1)
		{
			for(int i = 0; i < heigh - 1; i++)
			{
				if(isValidCell(row + i, col - 1)) 
				{ 
					max = Mathf.Max(max, getCost( row + i, col - 1, canJumpWalls)); 
				}
			}
			for(int i = 0; i < width - 1; i++)
			{
				if(isValidCell(row - 1, col + i)) 
				{ 
					max = Mathf.Max(max, getCost( row - 1, col + i, canJumpWalls)); 
				}
			}
			if(isValidCell(row - 1, col - 1)) 
			{ 
				max = Mathf.Max(max, getCost( row - 1, col - 1, canJumpWalls)); 
			}
		}
		//Diag up right
		else if(dirY >= 1 && dirX >= 1)
		{
			for(int i = 1; i < heigh; i++)
			{
				if(isValidCell(row + i, col + width)) 
				{ 
					max = Mathf.Max(max, getCost( row + i, col + width, canJumpWalls)); 
				}
			}
			for(int i = 1; i < width; i++)
			{
				if(isValidCell(row + heigh, col + i)) 
				{ 
					max = Mathf.Max(max, getCost( row + heigh, col + i, canJumpWalls)); 
				}
			}
			if(isValidCell(row + heigh, col + width)) 
			{ 
				max = Mathf.Max(max, getCost( row + heigh, col + width, canJumpWalls)); 
			}
		}
		//Diag up left
		else if(dirY >= 1 && dirX <= -1)
		{
			for(int i = 1; i < heigh; i++)
			{
				if(isValidCell(row + i, col - 1)) 
				{ 
					max = Mathf.Max(max, getCost( row + i, col - 1, canJumpWalls)); 
				}
			}
			for(int i = 0; i < width - 1; i++)
			{
				if(isValidCell(row + heigh, col + i)) 
				{ 
					max = Mathf.Max(max, getCost( row + heigh, col + i, canJumpWalls)); 
				}
			}
			if(isValidCell(row + heigh, col - 1)) 
			{ 
				max = Mathf.Max(max, getCost( row + heigh, col - 1, canJumpWalls)); 
			}
		}
		return max;
	}
	
	/// <summary>
	/// Allocates 2 * width + 2 * heigh points: the row below and the row above for each footprint
	/// column, then the columns left and right for each footprint row. Corners are left out and
	/// nothing is bounds-checked. Each Point is built column first, then row, so a 1x1 cell at cy
	/// 3, cx 4 yields (4,2), (4,4), (3,3), (5,3).
	/// </summary>
	public Point[] getNeighbourCells(int cy, int cx, int heigh, int width)
	{
		int size = (width << 1) + (heigh << 1);
		Point[] points = new Point[size]; //NOTE Alocation
		int i = cy - 1;
		int j = cy + heigh;
		int k = cx;
		int indx = 0;
		for(; k < cx + width; k++)
		{
			points[indx++] = new Point(k, i);
			points[indx++] = new Point(k, j);
		}
		i = cy;
		k = cx - 1;
		int l = cx + width;
		for(; i < cy + heigh; i++)
		{
			points[indx++] = new Point(k, i);
			points[indx++] = new Point(l, i);
		}
		return points;
	}
	
	/// <summary>
	/// Indexes nodes directly, so callers must test isValidCell first.
	/// </summary>
	private bool isWalkable(int cy, int cx, int tidImAvoiding)
	{
		return ((TID)tidImAvoiding).isWalkable((TID)nodes[cy, cx]);
	}
	
	/// <summary>
	/// Reads the cell's cost through TID.getCost, passing the flag through unchanged; there is no
	/// bounds check.
	/// </summary>
	public int getCost(int cy, int cx, bool isDefender)
	{
		return ((TID)nodes[cy, cx]).getCost(isDefender);
	}
	
	public override void render()
	{
		base.render();
	}
	
	public void paintCell(int cy, int cx, bool DEBUG_CALLED_BY_PATH_FINDER)
	{
	}
}
