/*
 * Defines a rectangular integer grid, row-major as nodes[row, col], plus two plain data structs
 * for margins and grid layout. Grid offers single-cell and block reads and writes, bounds checks,
 * neighbour-cell picking around a rectangular target, and bulk clear and copy. DensityGrid builds
 * on it.
 */
using System;
using UnityEngine;

/// <summary>
/// Four read-only margins, fixed at construction.
/// </summary>
public struct LimitSpace {	

	public readonly int fromLeft;
	public readonly int fromBottom;
	public readonly int toRight;
	public readonly int toTop;

	public LimitSpace (int fromLeft, int fromBottom, int toRight, int toTop) {
		this.fromLeft = fromLeft;
		this.fromBottom = fromBottom;
		this.toRight = toRight;
		this.toTop = toTop;
	}



}



/// <summary>
/// Holds the layout values of a grid: start and lower-left positions, tile size, and column and row
/// counts.
/// </summary>
public struct GridSpace {

	public float startX;
	public float startY;
	
	public float tileSizeX;
	public float tileSizeY;
	
	public int numCols;
	public int numRows;
	
	public float lowerLeftX;
	public float lowerLeftY;

	public int oneHrchTileIsXTiles;

	public TID tid;
	
	public GridSpace (TID tid, float startX, float startY,
			float lowerLeftX, float lowerLeftY,
			float tileSizeX, float tileSizeY,  
			int numCols, int numRows, int oneHrchTileIsXTiles){

		this.tid = tid;
		this.startX = startX;
		this.startY = startY;
		
		this.lowerLeftX = lowerLeftX;
		this.lowerLeftY = lowerLeftY;
		
		this.tileSizeX = tileSizeX;
		this.tileSizeY = tileSizeY;

		this.numCols = numCols;
		this.numRows = numRows;

		this.oneHrchTileIsXTiles = oneHrchTileIsXTiles;
	}


}




public class Grid {

	/// <summary>
	/// Indexed [row, col]; the accessors below take col first and swap the order.
	/// </summary>
	public int[,]  nodes;
	public int       nRows;
	public int       nCols;

	public Grid (int rows, int cols){
		nodes = new int[rows, cols];
		nRows = rows;
		nCols = cols;
	}

	/// <summary>
	/// Wraps the given array rather than copying it, so later writes through either reference are
	/// seen by both.
	/// </summary>
	public Grid (int[,] nodes){
		this.nodes = nodes;
		nRows = nodes.GetLength (0);
		nCols = nodes.GetLength (1);
	}

	public void setValue (int col, int row, int value){
		nodes [row, col] = value;
	}


	public int getValue (int col, int row){
		return nodes [row, col];
	}

	public bool isValue (int col, int row, int value){
		return nodes[row, col] == value;
	}

	public void setValuesAtCells (int col, int row, int nc, int nr, int value){
		GridExtensions.setValuesAtCells (this, col, row, nc, nr, value);
	}



	/// <summary>
	/// Unity's integer Random.Range excludes its maximum, hence the +1. Rows are picked from ty -
	/// heigh to ty + tHeigh, inclusive.
	/// </summary>
	public Point getRandNeighbourCell (int ty, int tx, int tHeigh, int tWidth, 
			int heigh, int width)
	{
		int yi = UnityEngine.Random.Range (ty - heigh, ty + tHeigh + 1);
		int xi = UnityEngine.Random.Range (tx - width, tx + tWidth + 1);

		Point outpPoint = new Point (xi, yi);
		return outpPoint;
	    
	}



	/// <summary>
	/// Picks a cell on the far side of a target of size tHeigh by tWidth at (ty, tx) from the point
	/// (cy, cx). Ties go to the earlier branch. Example: target at (10,10), size 2x2, caller at
	/// (5,5): the first branch returns Point(12, 12).
	/// </summary>
	public Point getOppositeQuadCell (int ty, int tx, int tHeigh, int tWidth, int cy, int cx, int heigh, int width)
	{
		if (cy <= ty && cx <= tx) {
			return new Point (tx + tWidth, ty + tHeigh);
		}
		else if (cy >= ty && cx >= tx) {
			return new Point (tx - width, ty - heigh);
		}
		else if (cy >= ty && cx <= tx) {
			return new Point (tx + tWidth + width, ty - heigh);
		}
		else if (cy <= ty && cx >= tx) {
			return new Point (tx - width, ty + tHeigh);
		}

		int yi = UnityEngine.Random.Range (ty - heigh, ty + tHeigh + 1);
		int xi = UnityEngine.Random.Range (tx - width, tx + tWidth + 1);
		
		Point outpPoint = new Point (xi, yi);
		return outpPoint;
	}




	protected bool isValidCell (int cy, int cx){
		return cy >= 0 && cx >= 0 && cy < nRows && cx < nCols;
	}

	public bool areValidCells (int cy, int cx, int heigh, int width)
	{		
		for (int i = 0; i < heigh; i++) {
			for (int j = 0; j < width; j++) {
				if (!isValidCell (cy + i, cx + j)) return false;
			}
		}
		return true;
	}

	/// <summary>
	/// Returns true when any cell of the block is out of bounds or holds targetTid, so cells past
	/// the edge count as taken.
	/// </summary>
	public bool isTidAtCells (int cy, int cx, int heigh, int width, int targetTid)
	{		
		for (int i = 0; i < heigh; i++) {
			for (int j = 0; j < width; j++) {
				if (!isValidCell (cy + i, cx + j) || isTidAtCell (cy + i, cx + j, targetTid)) return true;
			}
		}

		return false;
	}


	/// <summary>
	/// No bounds check; call isValidCell first when the cell may lie off the grid.
	/// </summary>
	public bool isTidAtCell (int cy, int cx, int tid)
	{
		return nodes[cy, cx] == tid;
	}


	public virtual void render (){

	}

	public void clear () {
		for (int i = 0; i < nRows; i++) {
			for (int j = 0; j < nCols; j++) {
				nodes[i, j] = 0; 
			}
		}
	}

	/// <summary>
	/// Writes only this grid's nRows by nCols cells, so other must be at least that large.
	/// </summary>
	public void CopyTo (Grid other) {
		for (int i = 0; i < nRows; i++) {
			for (int j = 0; j < nCols; j++) {
				other.nodes[i, j] = nodes[i, j]; 
			}
		}
	}

}
