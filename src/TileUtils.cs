/*
 * Tile geometry of the battle map. Grid-space distances are measured between cells (a footprint
 * counts from its nearest cell), so a range is a circle on the grid and an ellipse on screen:
 * one tile of range is distX wide and distY high in world units. Also the screen depth order of
 * sprites (lower on screen is drawn in front), footprint overlap tests and the conversions
 * between tile counts and world units.
 */
using UnityEngine;

public static class TileUtils
{
	// world size of one tile of range along the screen axes (a tile's diagonal over sqrt 2)
	public static readonly float distX = Constants.TILE_SIZE_X / Mathf.Sqrt(2f);
	public static readonly float distY = Constants.TILE_SIZE_Y / Mathf.Sqrt(2f);

	// scale that makes a one-unit range sprite cover one tile
	public static readonly float scale1TileX = distX;
	public static readonly float scale1TileY = distY;

	// sorting steps per world unit of height
	private const float SORTING_ORDER_PER_UNIT = 100f;

	//---------------------------------------------------------------------------------------------
	// Ranges

	// Compares the grid distance between two footprints (lower-left cell and size; from the
	// nearest cells, centre to centre for single cells) with range.
	public static bool insideRangeEllipse(Point cell, int width, int height, Point cellOther, int widthOther, int heightOther, float range, Comparation comp) {
		return insideRangeEllipse(cell.x, cell.y, width, height, cellOther.x, cellOther.y, widthOther, heightOther, range, comp);
	}

	public static bool insideRangeEllipse(int cx, int cy, int width, int height, int tx, int ty, int tWidth, int tHeight, float range, Comparation comp) {
		int dx = gap(cx, width, tx, tWidth);
		int dy = gap(cy, height, ty, tHeight);
		return ComparationUtils.compare(dx * dx + dy * dy, range * range, comp);
	}

	// cells between two spans on one axis (0 when they overlap)
	private static int gap(int from, int size, int fromOther, int sizeOther) {
		int to = from + Mathf.Max(size - 1, 0);
		int toOther = fromOther + Mathf.Max(sizeOther - 1, 0);
		if (fromOther > to) {
			return fromOther - to;
		}
		if (from > toOther) {
			return from - toOther;
		}
		return 0;
	}

	// Half axes, in world units, of the screen ellipse of a range of radius tiles.
	public static Vector2 elipseRadius(this int radius) {
		return elipseRadius((float)radius);
	}

	public static Vector2 elipseRadius(float radius) {
		return new Vector2(radius * distX, radius * distY);
	}

	// The same for a sprite whose world size is unitSize.
	public static Vector2 elipseRadius(float radius, float unitSize) {
		return elipseRadius(radius) / unitSize;
	}

	//---------------------------------------------------------------------------------------------
	// Sorting order (lower on screen is drawn in front)

	public static int calculateLayerSortingOrder(float worldY) {
		return -(int)(worldY * SORTING_ORDER_PER_UNIT);
	}

	// Order of a cell of the battle-map grid (numCols is the columns of that grid).
	public static int calculateLayerSortingOrder(Point cell, int numCols) {
		return calculateLayerSortingOrder(cell.x, cell.y, numCols);
	}

	public static int calculateLayerSortingOrder(int x, int y, int numCols) {
		GridSpace gridSpace = numCols == Constants.BATTLE_MAP_HRCHY_GRID_SPACE.numCols ? Constants.BATTLE_MAP_HRCHY_GRID_SPACE : Constants.BATTLE_MAP_GRID_SPACE;
		return calculateLayerSortingOrder(GridExtensions.gridSpaceToWorldSpace(x, y, gridSpace).y);
	}

	//---------------------------------------------------------------------------------------------
	// Cells

	// Size in hierarchical cells of a footprint given in small cells (at least one).
	public static Point getHrchySize(Point size) {
		int w = size.x / 4 + (size.x % 4 > 0 ? 1 : 0);
		int h = size.y / 4 + (size.y % 4 > 0 ? 1 : 0);
		return new Point(Mathf.Max(1, w), Mathf.Max(1, h));
	}

	// Moves cell so that a footprint of width x heigh fits on the battle-map grid; false when it
	// cannot fit at all.
	public static bool fixCellGivenSize(ref Point cell, int heigh, int width) {
		int maxX = Constants.BATTLE_MAP_GRID_SPACE.numCols - width;
		int maxY = Constants.BATTLE_MAP_GRID_SPACE.numRows - heigh;
		if (maxX < 0 || maxY < 0) {
			return false;
		}
		cell.x = Mathf.Clamp(cell.x, 0, maxX);
		cell.y = Mathf.Clamp(cell.y, 0, maxY);
		return true;
	}

	// Is cell inside the group from (gx, gy) to (gx + gw, gy + gh), both ends included?
	public static bool cellInCellGroupEqual(int cx, int cy, int gx, int gy, int gw, int gh) {
		return cx >= gx && cx <= gx + gw && cy >= gy && cy <= gy + gh;
	}

	// Do two groups touch or overlap? Each spans from (x, y) to (x + w, y + h), ends included.
	public static bool cellGroupInCellGroupEqual(int x, int y, int w, int h, int xOther, int yOther, int wOther, int hOther) {
		return x <= xOther + wOther && xOther <= x + w && y <= yOther + hOther && yOther <= y + h;
	}

	// Do two footprints overlap? Each covers w x h cells from (x, y).
	public static bool cellGroupInCellGroup(int x, int y, int w, int h, int xOther, int yOther, int wOther, int hOther) {
		return x < xOther + wOther && xOther < x + w && y < yOther + hOther && yOther < y + h;
	}

	// A random cell between lowerLeft and topRight (battle-map cells, both included) that is
	// empty (0) in grid, or lowerLeft when none is. A coarser grid (the hierarchical one) is read
	// at the cell that holds each battle-map cell.
	public static Point getRandEmptyCell(Grid grid, Point lowerLeft, Point topRight) {
		int scale = Mathf.Max(1, Constants.BATTLE_MAP_GRID_SPACE.numCols / grid.nCols);
		int fromX = Mathf.Max(lowerLeft.x, 0), toX = Mathf.Min(topRight.x, grid.nCols * scale - 1);
		int fromY = Mathf.Max(lowerLeft.y, 0), toY = Mathf.Min(topRight.y, grid.nRows * scale - 1);
		if (fromX > toX || fromY > toY) {
			return lowerLeft;
		}
		for (int tries = 0; tries < 16; tries++) {
			int x = Random.Range(fromX, toX + 1);
			int y = Random.Range(fromY, toY + 1);
			if (grid.isValue(x / scale, y / scale, 0)) {
				return new Point(x, y);
			}
		}
		for (int y = fromY; y <= toY; y++) {
			for (int x = fromX; x <= toX; x++) {
				if (grid.isValue(x / scale, y / scale, 0)) {
					return new Point(x, y);
				}
			}
		}
		return lowerLeft;
	}

	//---------------------------------------------------------------------------------------------
	// Tile counts along the screen axes <-> world units

	public static Vector2 convertCellInUnitDist(Point cells) {
		return new Vector2(cells.x * Constants.TILE_SIZE_X, cells.y * Constants.TILE_SIZE_Y);
	}

	public static Point convertUnitsDistInCell(Vector2 dist) {
		return new Point((int)(dist.x / Constants.TILE_SIZE_X), (int)(dist.y / Constants.TILE_SIZE_Y));
	}

	//---------------------------------------------------------------------------------------------
	// Extensions

	public static Vector2 gridSpaceToWorldSpace(this Point cell, GridSpace gridSpace) {
		return GridExtensions.gridSpaceToWorldSpace(cell, gridSpace);
	}

	public static Point gridSpaceToGridSpace(this Point cell, GridSpace curGridSpace, GridSpace newGridSpace) {
		return GridExtensions.gridSpaceToGridSpace(cell, curGridSpace, newGridSpace);
	}

	public static int cellToIndx(this Point cell, GridSpace gridSpace) {
		return GridExtensions.cellToIndx(cell, gridSpace);
	}

	public static Point worldSpaceToGridSpace(this Vector2 worldPos, GridSpace gridSpace) {
		return GridExtensions.worldSpaceToGridSpace(worldPos, gridSpace);
	}

	public static Point indxToCell(this int indx, GridSpace gridSpace) {
		return GridExtensions.indxToCell(indx, gridSpace);
	}

	public static Point indxToCell(this int indx, int numCellsX, int numCellsY) {
		return GridExtensions.indxToCell(indx, numCellsX, numCellsY);
	}

	public static bool validCell(this int x, int y, LimitSpace limitSpace) {
		return GridExtensions.validCell(x, y, limitSpace);
	}
}
