/*
 * Converts between row-major cell indices, cell coordinates, isometric world positions and coarser
 * hierarchy grids, and answers occupancy and movement questions against a Grid of tile ids. A
 * placement search spirals outward from a requested cell until a block of empty or allowed tiles
 * fits. The one-step movement checks (obstruction, blocking tile id, cost) share one rule: the
 * footprint is given by its lower-left cell, and only the cells a step newly enters are examined.
 * The neighbour and ellipse builders list candidate lower-left cells for another unit around a
 * target footprint. Each candidate is a PointMetadata entry tagged with a side and its list
 * position, and insertLine adds the straight runs of the ellipse.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Prot2D.Ai.TPS;


/// <summary>
/// Grid indexing is from lower left (starting from 0) to upper right. x axis is positive to right.
/// </summary>
public class GridExtensions
{
    /// <summary>
    /// Half-open bounds: 0 ≤ x &lt; numCellsX and 0 ≤ y &lt; numCellsY. For a 10×8 grid, (9,7) is
    /// valid and (10,7) is not. Most bounds tests below call this overload.
    /// </summary>
    public static bool validCell(int x, int y, int numCellsX, int numCellsY)
    {
        return x >= 0 && y >= 0 && x < (numCellsX) && y < (numCellsY);
    }

    /// <summary>
    /// Same half-open rule against a sub-rectangle. fromLeft and fromBottom are inclusive, while
    /// toRight and toTop are exclusive, so a horizontal limit of 2..6 admits columns 2 to 5.
    /// </summary>
    public static bool validCell(int x, int y, LimitSpace limitSpace)
    {
        return x >= limitSpace.fromLeft && y >= limitSpace.fromBottom && x < (limitSpace.toRight) && y < (limitSpace.toTop);
    }

    /*
     * Is cell at indexes x,y within the area in which you can spawn units?
     * */
    public static bool validSpawnCell(int x, int y, int numCellsX, int numCellsY)
    {
        // Accepts any column inside the grid, but only rows 20 through numCellsY - 1, because the
        // row test is strictly greater than 19.
        return x >= 0 && x < (numCellsX) && y > 19/*E.g chosen to be bottom left of grid*/ && y < (numCellsY);
    }

    /*Cell of point indxs to a index in the grid*/
    public static int cellToIndx(Point cell, int numCellsX, int numCellsY)
    {
        // Row-major: each row holds numCellsX cells, so with numCellsX = 10 the cell (3,2) becomes
        // 2*10 + 3 = 23. No bounds check is made, so an x past the last column lands in a later
        // row's index: (12,2) gives 32, which is also (2,3).
        return (cell.y * numCellsX) + cell.x;
    }

    public static int cellToIndx(int x, int y, int numCellsX, int numCellsY)
    {
        // Same row-major formula for separate coordinates.
        return (y * numCellsX) + x;
    }

    /// <summary>
    /// Same row-major formula using the grid space's column count.
    /// </summary>
    public static int cellToIndx(Point cell, GridSpace gridSpace)
    {
        return (cell.y * gridSpace.numCols) + cell.x;
    }

    /*Index to cell in point indexs*/
    public static Point indxToCell(int indx, int numCellsX, int numCellsY)
    {
        // Inverse of cellToIndx: the remainder gives the column and integer division gives the
        // row, so index 23 with 10 columns becomes (3,2).
        int cellX = indx % numCellsX;
        int cellY = indx / numCellsX;
        return new Point(cellX, cellY);
    }

    public static Point indxToCell(int indx, GridSpace gridSpace)
    {
        int cellX = indx % gridSpace.numCols;
        int cellY = indx / gridSpace.numCols;
        return new Point(cellX, cellY);
    }

    /// <summary>
    /// Same conversion when only the column count is at hand.
    /// </summary>
    public static Point indxToCell(int indx, int maxCols)
    {
        int cellX = indx % maxCols;
        int cellY = indx / maxCols;
        return new Point(cellX, cellY);
    }

    /// <summary>
    /// Writes the column and row into the caller's Point through ref rather than returning a new
    /// Point.
    /// </summary>
    public static void indxToCell(ref Point cell, int indx, GridSpace gridSpace)
    {
        cell.x = indx % gridSpace.numCols;
        cell.y = indx / gridSpace.numCols;
    }

    /*Grid to world coords*/
    public static Vector2 gridSpaceToWorldSpace(Point cell, float tileSizeX, float tileSizeY, float gridStartX, float gridStartY)
    {
        // Isometric projection. Each step in cell.y moves half a tile right and half a tile up;
        // each step in cell.x moves half a tile right and half a tile down. With 64×32 tiles, cell
        // (2,1) lands at start + (32*1 + 32*2, 16*1 - 16*2) = start + (96, -16).
        float worldPosY = gridStartY + (tileSizeY / 2) * cell.y - (tileSizeY / 2) * cell.x;
        float worldPosX = gridStartX + (tileSizeX / 2) * cell.y + (tileSizeX / 2) * cell.x;
        return new Vector2(worldPosX, worldPosY);
    }

    public static Vector2 gridSpaceToWorldSpace(int cx, int cy, float tileSizeX, float tileSizeY, float gridStartX, float gridStartY)
    {
        // Same projection for separate coordinates.
        float worldPosY = gridStartY + (tileSizeY / 2) * cy - (tileSizeY / 2) * cx;
        float worldPosX = gridStartX + (tileSizeX / 2) * cy + (tileSizeX / 2) * cx;
        return new Vector2(worldPosX, worldPosY);
    }

    public static Vector2 gridSpaceToWorldSpace(int cx, int cy, GridSpace gridSpace)
    {
        // Same projection, taking the origin and tile size from the GridSpace.
        float worldPosY = gridSpace.startY + (gridSpace.tileSizeY / 2) * cy - (gridSpace.tileSizeY / 2) * cx;
        float worldPosX = gridSpace.startX + (gridSpace.tileSizeX / 2) * cy + (gridSpace.tileSizeX / 2) * cx;
        return new Vector2(worldPosX, worldPosY);
    }

    /// <summary>
    /// Same projection for a Point and a GridSpace.
    /// </summary>
    public static Vector2 gridSpaceToWorldSpace(Point cell, GridSpace gridSpace)
    {
        float worldPosY = gridSpace.startY + (gridSpace.tileSizeY / 2) * cell.y - (gridSpace.tileSizeY / 2) * cell.x;
        float worldPosX = gridSpace.startX + (gridSpace.tileSizeX / 2) * cell.y + (gridSpace.tileSizeX / 2) * cell.x;
        return new Vector2(worldPosX, worldPosY);
    }

    /*Grid space to grid space*/
    public static Point gridSpaceToGridSpace(Point cell, GridSpace curGridSpace, GridSpace newGridSpace)
    {
        // Rescales a cell between two grid spaces: multiply by the current space's
        // oneHrchTileIsXTiles, then divide by the new space's. With factors 1 and 4, cell (8,12)
        // becomes (2,3); converting back with 4 and 1 turns (2,3) into (8,12).
        return new Point(
            Convert.ToInt32((cell.x * curGridSpace.oneHrchTileIsXTiles) / newGridSpace.oneHrchTileIsXTiles)
            , Convert.ToInt32((cell.y * curGridSpace.oneHrchTileIsXTiles) / newGridSpace.oneHrchTileIsXTiles));
    }

    public static Point lowerLeftOfHrcCell(Point smallCell)
    {
        // Round-trips a fine battle-map cell through the hierarchy grid space and back. The result
        // is the fine cell that the coarse cell holding smallCell maps back to, which is its
        // lower-left corner when the coarse conversion drops the remainder.
        Point cellLwLeftHrc = GridExtensions.gridSpaceToGridSpace(smallCell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        return GridExtensions.gridSpaceToGridSpace(cellLwLeftHrc, Constants.BATTLE_MAP_HRCHY_GRID_SPACE, Constants.BATTLE_MAP_GRID_SPACE);
    }

    public static Point gridSpaceToGridSpace(int cx, int cy, GridSpace curGridSpace, GridSpace newGridSpace)
    {
        // Same rescaling for separate coordinates.
        return new Point(
            Convert.ToInt32((cx * curGridSpace.oneHrchTileIsXTiles) / newGridSpace.oneHrchTileIsXTiles)
            , Convert.ToInt32((cy * curGridSpace.oneHrchTileIsXTiles) / newGridSpace.oneHrchTileIsXTiles));
    }

    /*World space to grid space*/
    public static Point worldSpaceToGridSpace(Vector2 worldPos, GridSpace gridSpace )
    {
        // Shifts the position so the grid space's lower-left point becomes the origin. worldPos is
        // a Vector2 struct passed by value, so the caller's vector is not changed.
        worldPos.x -= gridSpace.lowerLeftX;
        worldPos.y -= gridSpace.lowerLeftY;
        // Half the column count recentres the diagonal axes. An offset of cx tiles along x and cy
        // tiles along y maps to column cx - cy + numCols/2 and row cx + cy - numCols/2. With 10
        // columns and 64×32 tiles, an offset of (320, 32) gives cx = 5 and cy = 1, which is cell
        // (9,1).
        float iHalf = gridSpace.numCols * 0.5f;
        float cx = worldPos.x / gridSpace.tileSizeX;
        float cy = worldPos.y / gridSpace.tileSizeY;
        // The int casts truncate toward zero, so a fractional result such as -0.5 becomes 0, not
        // -1. Positions just below the low edge can therefore still yield cell 0.
        return new Point((int)(cx - cy + iHalf), (int)(cx + cy - iHalf));
    }

    /*Grid*/
    public static bool fixCellGivenPos(Grid grid, ref Point cell, int heigh, int width, params TID[] validTIDs /*The tid's will be ignored or can be used to create invalid space*/)
    {
        // Searches outward from the requested cell along a square spiral of offsets: (0,0), (1,0),
        // (1,1), (0,1), (-1,1), (-1,0), (-1,-1), (0,-1), (1,-1), (2,-1) and onward. It takes the
        // first offset whose width×heigh block qualifies. On success, cell is moved there and true
        // is returned.
        int cxOld = cell.x, cyOld = cell.y;

        int tileX = 0;
        int tileY = 0;// going right

        int ddx = 0;
        tileX = ddx = 0;

        // (ddx, dy) is the current step direction. Starting at (0,-1) means the first turn, at the
        // origin, points the walk to the right.
        int dy = -1;
        int ybigger = Math.Max(cxOld, cyOld); 

        // Each iteration tests one spiral offset, so this bound limits how many candidate cells
        // are tried.
        for (int i = 0; i < 10000000; i++)
        {
            // Only the candidate's lower-left cell is bounds-checked here. The rest of the block
            // is read through isValueAtCells and Grid.isValue.
            if (GridExtensions.validCell(tileX + cxOld, tileY + cyOld, grid.nCols, grid.nRows))
            {
                /*valid wall or empty cell*/
                bool isValid = isValueAtCells(grid, tileX + cxOld, tileY + cyOld, width, heigh, 0);
                // A block qualifies when every cell is 0, or when every cell equals one single
                // allowed TID. A block that mixes 0 with an allowed TID, or holds two different
                // allowed TIDs, matches neither test.
                if (!isValid)
                {
                    /*also valid type of obstaculo*/
                    for (int j = 0; j < validTIDs.Length; j++)
                    {
                        if(isValueAtCells(grid, tileX + cxOld, tileY + cyOld, width, heigh, (int)validTIDs[j]))
                        {
                            isValid = true;
                            break;
                        }
                    }
                }     
           
                // The first qualifying offset wins, so nearer rings are preferred, and within a
                // ring the earlier position in walk order wins.
                if (isValid)
                {
                    cell.x = (tileX + cxOld);
                    cell.y = (tileY + cyOld);
                    return true;
                }
            }

            /*new position*/
            if (tileX == tileY || tileX < 0 && tileX == -tileY || tileX > 0 && tileX == 1 - tileY)
            {
                // Turn rule: the direction rotates a quarter turn counterclockwise, (dx, dy) to
                // (-dy, dx). It turns on the diagonal tileX == tileY, on the anti-diagonal when x
                // is negative, and one cell past the anti-diagonal when x is positive, so each
                // ring is one cell wider than the last. ybigger serves only as a temporary here.
                ybigger = ddx;
                ddx = -dy;
                dy = ybigger;
            }
            tileX += ddx;
            tileY += dy;
        
        }
     

        // Reached only after every iteration failed. cell was never written, so it still holds the
        // caller's value.
        return false;
    }

    public static bool fixCellGivenSizeAndPos(Grid grid, ref Point cell, int heigh, int width, params TID[] validTIDs)
    {
        // The TileUtils size adjustment runs first, and the spiral search starts from the cell it
        // leaves. Because &= evaluates its right side, the spiral search runs even after a false
        // first step, and the result is true only if both steps succeed.
        bool ok = TileUtils.fixCellGivenSize(ref cell, heigh, width);
        ok &= fixCellGivenPos(grid, ref cell, heigh, width, validTIDs);
        return ok;
    }

    public static Point pivotCellOfItemAt(byte[,] grid, int cy, int cx)
    {
        // The byte grid is indexed [row, column]. The walk goes down while the cell below holds
        // the same value, then left along that lower row. An item covering columns 4..6 and rows
        // 2..3, probed at (6,3), reaches (4,2). Only values are compared, so touching cells of
        // equal value are walked as one item.
        byte tidValue = grid[cy, cx];

        while (cy > 0 && grid[cy - 1, cx] == tidValue)
        {
            cy--;
        }

        while (cx > 0 && grid[cy, cx - 1] == tidValue)
        {
            cx--;
        }

        return new Point(cx, cy);
    }
    
    public static int leftCellXOfItemAt(int[,] grid, int cy, int cx)
    {
        // Same leftward walk as pivotCellOfItemAt, on an int grid, returning only the column. It
        // stops at column 0 or at the first differing value.
        int tidValue = grid[cy, cx];

        while (cx > 0 && grid[cy, cx - 1] == tidValue)
        {
            cx--;
        }
        return cx;
    }

    public static int bottomCellYOfItemAt(int[,] grid, int cy, int cx)
    {
        // Same downward walk, returning only the row. It stops at row 0 or at the first differing
        // value.
        int tidValue = grid[cy, cx];

        while (cy > 0 && grid[cy - 1, cx] == tidValue)
        {
            cy--;
        }
        return cy;
    }

    public static bool validCells(int col, int row, int width, int height, int gridSizeX, int gridSizeY)
    {
        // True only if every cell of the width×height block at (col,row) lies inside the grid. A
        // zero or negative width or height gives true, because no cell is tested.
        for (int r = 0; r < height; r++)
        {
            for (int c = 0; c < width; c++)
            {
                if (!validCell(col + c, row + r, gridSizeX, gridSizeY))
                    return false;
            }
        }
        return true;
    }

    public static void setValuesAtCells(Grid grid, int col, int row, int nc, int nr, int value)
    {
        // Writes value into the nc×nr block whose lower-left is (col,row). No bounds check is done
        // here; validCells can test the block first.
        for (int r = 0; r < nr; r++)
        {
            for (int c = 0; c < nc; c++)
            {
                grid.setValue(col + c, row + r, value);
            }
        }
    }

    public static bool isValueAtCells(Grid grid, int col, int row, int nc, int nr, int value)
    {
        // Returns false at the first cell whose value differs. An empty block (nc or nr ≤ 0)
        // returns true.
        for (int r = 0; r < nr; r++)
        {
            for (int c = 0; c < nc; c++)
            {
                if (!grid.isValue(col + c, row + r, value))
                {
                    return false;
                }
            }
        }
        return true;
    }

    public static bool areCellsObstructed(Grid grid, int col, int row, int width, int height, TID idObstaclesToAvoid)
    {
        // Reports an obstruction at the first block cell that is outside the grid or that
        // PathFinderExtensions.isWalkable rejects for idObstaclesToAvoid. The bounds test comes
        // first and || short-circuits, so getValue is only called on in-grid cells.
        for (int r = 0; r < height; r++)
        {
            for (int c = 0; c < width; c++)
            {
                if (!validCell(col+c,row+r, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + c, row + r)))
                {
                    return true;
                }
            }
        }
        return false;
    }

    public bool isPathObstructed(Grid grid, int col, int row, int tCol, int tRow, int width, int height, TID idObstaclesToAvoid )
    {
        // The step is the offset from the footprint's current lower-left (col,row) to the target
        // lower-left (tCol,tRow). Each branch below handles one of the eight unit steps.
        int difX = tCol - col;
        int difY = tRow - row;
        
        // Not moving is never obstructed.
        if (difX == 0 && difY == 0)
        {
            return false;
        }

        // A single-cell footprint only needs its target cell checked, whatever the direction.
        if (height == 1 && width == 1)
        {
            return !(GridExtensions.validCell(tCol, tRow, grid.nCols, grid.nRows) && PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(tCol, tRow)));
        }

        // Moving right by one column, the only newly entered cells are in the column just past the
        // right edge, x = col + width, across all footprint rows. Left, up and down test the
        // opposite or perpendicular edge in the same way.
        if (difY == 0 && difX == 1)
        {
            /*Right*/
            for (int h = 0; h < height; h++)
            {
                if (!GridExtensions.validCell(col + width, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + h)))
                {
                    return true;
                }
            }
        }
        else if (difY == 0 && difX == -1)
        {
            /*Left*/
            for (int h = 0; h < height; h++)
            {
                if (!GridExtensions.validCell(col - 1, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + h)))
                {
                    return true;
                }
            }
        }
        else if (difY == 1 && difX == 0)
        {
            /*Up*/
            for (int w = 0; w < width; w++)
            {
                if (!GridExtensions.validCell(col + w, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row + height)))
                {
                    return true;
                }
            }
        }
        else if (difY == -1 && difX == 0)
        {
            /*Down*/
            for (int w = 0; w < width; w++)
            {
                if (!GridExtensions.validCell(col + w, row -1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row - 1)))
                {
                    return true;
                }
            }
        }
        else if (difY == -1 && difX == 1)
        {
            /*Down-right*/
            for (int h = 0; h < height-1; h++)
            {
                // A down-right step enters a new right column and a new bottom row. This loop
                // covers the right column for rows row..row+height-2, the next covers the bottom
                // row for columns col+1..col+width-1, and the last check covers the shared corner
                // (col+width, row-1). For a 2×2 footprint at (5,5) that is (7,5), (6,4) and (7,4).
                if (!GridExtensions.validCell(col + width, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + h)))
                {
                    return true;
                }
            }

            for (int w = 1; w < width; w++)
            {
                if (!GridExtensions.validCell(col + w, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row - 1)))
                {
                    return true;
                }
            }

            if (!GridExtensions.validCell(col + width, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row - 1)))
            {
                return true;
            }
        }
        else if (difY == -1 && difX == -1)
        {
            /*Down-left*/
            for (int h = 0; h < height-1; h++)
            {
                // Down-left mirrors down-right. It checks the left column col-1 for rows
                // row..row+height-2, then the bottom row for columns col..col+width-2, then the
                // corner (col-1, row-1).
                if (!GridExtensions.validCell(col - 1, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + h)))
                {
                    return true;
                }
            }
            for (int w = 0; w < width-1; w++)
            {
                if (!GridExtensions.validCell(col + w, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row - 1)))
                {
                    return true;
                }
            }

            if (!GridExtensions.validCell(col - 1, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row - 1)))
            {
                return true;
            }
        }
        else if (difY == 1 && difX == 1)
        {
            /*Up-right*/
            for (int h = 1; h < height; h++)
            {
                // Up-right checks the right column for rows row+1..row+height-1, then the top row
                // row+height for columns col+1..col+width-1, then the corner (col+width,
                // row+height).
                if (!GridExtensions.validCell(col + width, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + h)))
                {
                    return true;
                }
            }
            for (int w = 1; w < width; w++)
            {
                if (!GridExtensions.validCell(col + w, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row + height)))
                {
                    return true;
                }
            }

            if (!GridExtensions.validCell(col + width, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + height)))
            {
                return true;
            }
        }
        else if (difY == 1 && difX == -1)
        {
            /*Up-left*/
            for (int h = 1; h < height; h++)
            {
                // Up-left checks the left column for rows row+1..row+height-1, then the top row
                // for columns col..col+width-2, then the corner (col-1, row+height).
                if (!GridExtensions.validCell(col - 1, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + h)))
                {
                    return true;
                }
            }
            for (int w = 0; w < width-1; w++)
            {
                if (!GridExtensions.validCell(col + w, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row + height)))
                {
                    return true;
                }
            }

            if (!GridExtensions.validCell(col - 1, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + height)))
            {
                return true;
            }
        }

        // Offsets that are not unit steps, such as (2,0), match no branch and report no
        // obstruction. So does a step whose entered cells are all in-grid and walkable.
        return false;
    }

    public TID getTidThatObstructedPath(Grid grid, int col, int row, int tCol, int tRow, int width, int height, TID idObstaclesToAvoid)
    {
        // Visits the same entered cells as isPathObstructed, in the same order, but returns the
        // tile id that blocks instead of a flag.
        int difX = tCol - col;
        int difY = tRow - row;

        // Not moving has no blocker, reported as TID_NONE.
        if (difX == 0 && difY == 0)
        {
            return TID.TID_NONE;
        }

        if (height == 1 && width == 1)
        {
            // A 1×1 target that is outside the grid or walkable falls through to the directional
            // branches. With width and height 1 those examine the same target cell, so an
            // out-of-grid target still ends as TID_BLOCKED and a walkable one as TID_NONE.
            if (GridExtensions.validCell(tCol, tRow, grid.nCols, grid.nRows) && !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(tCol, tRow)))
            {
                return (TID)grid.getValue(tCol, tRow);
            }
        }

        if (difY == 0 && difX == 1)
        {
            /*Right*/
            for (int h = 0; h < height; h++)
            {
                if (!GridExtensions.validCell(col + width, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + h)))
                {
                    // The first failing cell decides the result. If it lies outside the grid there
                    // is no value to read, so TID_BLOCKED is returned; otherwise the cell's own
                    // tile id is returned. Every branch below follows this pattern.
                    return GridExtensions.validCell(col + width, row + h, grid.nCols, grid.nRows) ? (TID)grid.getValue(col + width, row + h) : TID.TID_BLOCKED;
                }
            }
        }
        else if (difY == 0 && difX == -1)
        {
            /*Left*/
            for (int h = 0; h < height; h++)
            {
                if (!GridExtensions.validCell(col - 1, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + h)))
                {
                    return GridExtensions.validCell(col - 1, row + h, grid.nCols, grid.nRows) ? (TID)grid.getValue(col - 1, row + h) : TID.TID_BLOCKED;
                }
            }
        }
        else if (difY == 1 && difX == 0)
        {
            /*Up*/
            for (int w = 0; w < width; w++)
            {
                if (!GridExtensions.validCell(col + w, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row + height)))
                {
                    return GridExtensions.validCell(col + w, row + height, grid.nCols, grid.nRows) ? (TID)grid.getValue(col + w, row + height) : TID.TID_BLOCKED;
                }
            }
        }
        else if (difY == -1 && difX == 0)
        {
            /*Down*/
            for (int w = 0; w < width; w++)
            {
                if (!GridExtensions.validCell(col + w, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row - 1)))
                {
                    return GridExtensions.validCell(col + w, row - 1, grid.nCols, grid.nRows) ? (TID)grid.getValue(col + w, row - 1) : TID.TID_BLOCKED;
                }
            }
        }
        else if (difY == -1 && difX == 1)
        {
            /*Down-right*/
            for (int h = 0; h < height - 1; h++)
            {
                if (!GridExtensions.validCell(col + width, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + h)))
                {
                    return GridExtensions.validCell(col + width, row + h, grid.nCols, grid.nRows) ? (TID)grid.getValue(col + width, row + h) : TID.TID_BLOCKED;
                }
            }

            for (int w = 1; w < width; w++)
            {
                if (!GridExtensions.validCell(col + w, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row - 1)))
                {
                    return GridExtensions.validCell(col + w, row - 1, grid.nCols, grid.nRows) ? (TID)grid.getValue(col + w, row - 1) : TID.TID_BLOCKED;
                }
            }

            if (!GridExtensions.validCell(col + width, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row - 1)))
            {
                return GridExtensions.validCell(col + width, row - 1, grid.nCols, grid.nRows) ? (TID)grid.getValue(col + width, row - 1) : TID.TID_BLOCKED;
            }
        }
        else if (difY == -1 && difX == -1)
        {
            /*Down-left*/
            for (int h = 0; h < height - 1; h++)
            {
                if (!GridExtensions.validCell(col - 1, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + h)))
                {
                    return GridExtensions.validCell(col - 1, row + h, grid.nCols, grid.nRows) ? (TID)grid.getValue(col - 1, row + h) : TID.TID_BLOCKED;
                }
            }
            for (int w = 0; w < width - 1; w++)
            {
                if (!GridExtensions.validCell(col + w, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row - 1)))
                {
                    return GridExtensions.validCell(col + w, row - 1, grid.nCols, grid.nRows) ? (TID)grid.getValue(col + w, row - 1) : TID.TID_BLOCKED;
                }
            }

            if (!GridExtensions.validCell(col - 1, row - 1, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row - 1)))
            {
                return GridExtensions.validCell(col - 1, row - 1, grid.nCols, grid.nRows) ? (TID)grid.getValue(col - 1, row - 1) : TID.TID_BLOCKED;
            }
        }
        else if (difY == 1 && difX == 1)
        {
            /*Up-right*/
            for (int h = 1; h < height; h++)
            {
                if (!GridExtensions.validCell(col + width, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + h)))
                {
                    return GridExtensions.validCell(col + width, row + h, grid.nCols, grid.nRows) ? (TID)grid.getValue(col + width, row + h) : TID.TID_BLOCKED;
                }
            }
            for (int w = 1; w < width; w++)
            {
                if (!GridExtensions.validCell(col + w, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row + height)))
                {
                    return GridExtensions.validCell(col + w, row + height, grid.nCols, grid.nRows) ? (TID)grid.getValue(col + w, row + height) : TID.TID_BLOCKED;
                }
            }

            if (!GridExtensions.validCell(col + width, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + width, row + height)))
            {
                return GridExtensions.validCell(col + width, row + height, grid.nCols, grid.nRows) ? (TID)grid.getValue(col + width, row + height) : TID.TID_BLOCKED;
            }
        }
        else if (difY == 1 && difX == -1)
        {
            /*Up-left*/
            for (int h = 1; h < height; h++)
            {
                if (!GridExtensions.validCell(col - 1, row + h, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + h)))
                {
                    return GridExtensions.validCell(col - 1, row + h, grid.nCols, grid.nRows) ? (TID)grid.getValue(col - 1, row + h) : TID.TID_BLOCKED;
                }
            }
            for (int w = 0; w < width - 1; w++)
            {
                if (!GridExtensions.validCell(col + w, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col + w, row + height)))
                {
                    return GridExtensions.validCell(col + w, row + height, grid.nCols, grid.nRows) ? (TID)grid.getValue(col + w, row + height) : TID.TID_BLOCKED;
                }
            }

            if (!GridExtensions.validCell(col - 1, row + height, grid.nCols, grid.nRows) || !PathFinderExtensions.isWalkable(idObstaclesToAvoid, (TID)grid.getValue(col - 1, row + height)))
            {
                return GridExtensions.validCell(col - 1, row + height, grid.nCols, grid.nRows) ? (TID)grid.getValue(col - 1, row + height) : TID.TID_BLOCKED;
            }
        }

        // No entered cell failed, or the offset is not a unit step.
        return TID.TID_NONE;
    }

    public static int getPathCost(Grid grid, int col, int row, int tCol, int tRow, int width, int height, bool isDefender)
    {
        // Scores a one-step move as the highest PathFinderExtensions.getCost among the entered
        // cells, visited in the same edge pattern as isPathObstructed. Cells outside the grid are
        // skipped rather than counted as blocking.
        int difX = tCol - col;
        int difY = tRow - row;
        // -1 is the starting maximum, so it is returned when every entered cell is outside the
        // grid or the offset is not a unit step.
        int max = -1;

        // Staying in place costs 1.
        if (difX == 0 && difY == 0)
        {
            return 1;
        }

        // A 1×1 footprint with an in-grid target returns that cell's cost directly. An out-of-grid
        // target falls through to the branches, which test the same cell, skip it and leave -1.
        if (height == 1 && width == 1 && GridExtensions.validCell(tCol, tRow, grid.nCols, grid.nRows))
        {
            return PathFinderExtensions.getCost((TID)grid.getValue(tCol, tRow), isDefender);
        }

        if (difY == 0 && difX == 1)
        {
            /*Right*/
            for (int h = 0; h < height; h++)
            {
                if (GridExtensions.validCell(col + width, row + h, grid.nCols, grid.nRows))
                {
                    // Mathf.Max keeps the largest cost. For a right step of a footprint 1 wide and
                    // 3 tall, with entered cells costing 1, 4 and 2, the result is 4.
                    max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col + width, row + h), isDefender));
                }
            }
        }
        else if (difY == 0 && difX == -1)
        {
            /*Left*/
            for (int h = 0; h < height; h++)
            {
                if (GridExtensions.validCell(col - 1, row + h, grid.nCols, grid.nRows))
                {
                    max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col-1, row + h), isDefender));
                }
            }
        }
        else if (difY == 1 && difX == 0)
        {
            /*Up*/
            for (int w = 0; w < width; w++)
            {
                if (GridExtensions.validCell(col + w, row + height, grid.nCols, grid.nRows))
                {
                    max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col + w, row + height), isDefender));
                }
            }
        }
        else if (difY == -1 && difX == 0)
        {
            /*Down*/
            for (int w = 0; w < width; w++)
            {
                if (GridExtensions.validCell(col + w, row - 1, grid.nCols, grid.nRows))
                {
                    max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col + w, row - 1), isDefender));
                }
            }
        }
        else if (difY == -1 && difX == 1)
        {
            /*Down-right*/
            for (int h = 0; h < height - 1; h++)
            {
                if (GridExtensions.validCell(col + width, row + h, grid.nCols, grid.nRows))
                {
                    max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col + width, row + h), isDefender));
                }
            }

            for (int w = 1; w < width; w++)
            {
                if (GridExtensions.validCell(col + w, row - 1, grid.nCols, grid.nRows))
                {
                    max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col + w, row - 1), isDefender));
                }
            }

            if (GridExtensions.validCell(col + width, row - 1, grid.nCols, grid.nRows))
            {
                max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col + width, row - 1), isDefender));
            }
        }
        else if (difY == -1 && difX == -1)
        {
            /*Down-left*/
            for (int h = 0; h < height - 1; h++)
            {
                if (GridExtensions.validCell(col - 1, row + h, grid.nCols, grid.nRows))
                {
                    max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col - 1, row + h), isDefender));
                }
            }
            for (int w = 0; w < width - 1; w++)
            {
                if (GridExtensions.validCell(col + w, row - 1, grid.nCols, grid.nRows))
                {
                    max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col + w, row - 1), isDefender));
                }
            }

            if (GridExtensions.validCell(col - 1, row - 1, grid.nCols, grid.nRows))
            {
                max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col - 1, row - 1), isDefender));
            }
        }
        else if (difY == 1 && difX == 1)
        {
            /*Up-right*/
            for (int h = 1; h < height; h++)
            {
                if (GridExtensions.validCell(col + width, row + h, grid.nCols, grid.nRows))
                {
                    max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col + width, row + h), isDefender));
                }
            }
            for (int w = 1; w < width; w++)
            {
                if (GridExtensions.validCell(col + w, row + height, grid.nCols, grid.nRows))
                {
                    max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col + w, row + height), isDefender));
                }
            }

            if (GridExtensions.validCell(col + width, row + height, grid.nCols, grid.nRows))
            {
                max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col + width, row + height), isDefender));
            }
        }
        else if (difY == 1 && difX == -1)
        {
            /*Up-left*/
            for (int h = 1; h < height; h++)
            {
                if (GridExtensions.validCell(col - 1, row + h, grid.nCols, grid.nRows))
                {
                    max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col - 1, row + h), isDefender));
                }
            }
            for (int w = 0; w < width - 1; w++)
            {
                if (GridExtensions.validCell(col + w, row + height, grid.nCols, grid.nRows))
                {
                    max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col + w, row + height), isDefender));
                }
            }

            if (GridExtensions.validCell(col - 1, row + height, grid.nCols, grid.nRows))
            {
                max = Mathf.Max(max, PathFinderExtensions.getCost((TID)grid.getValue(col - 1, row + height), isDefender));
            }
        }

        return max;
    }

    /*True world space*/

    public static List<PointMetadata> getNeighboursOf(int gridCols, int gridRows, Point targetLwLeft, int targetWidth, int targetHeight, int ownerWidth, int ownerHeight, bool includeCorners, byte sides = 30)
    {
        // Point overload that unpacks the target's lower-left cell.
        return getNeighboursOf(gridCols, gridRows, targetLwLeft.x, targetLwLeft.y, targetWidth, targetHeight, ownerWidth, ownerHeight, includeCorners, sides);
    }

    /// <summary>
    /// Lists the lower-left cells where an ownerWidth×ownerHeight unit would touch the target
    /// footprint, edges and corners included. The ring is walked counterclockwise from the
    /// bottom-left corner: bottom row left to right, right column upward, top row right to left,
    /// then left column downward. For a 2×2 target at (5,5) and a 1×1 owner, the twelve cells run
    /// (4,4), (5,4), (6,4), (7,4), (7,5), (7,6), (7,7), (6,7), (5,7), (4,7), (4,6), (4,5).
    /// </summary>
    public static List<PointMetadata> getNeighboursOf(int gridCols, int gridRows, int targetLowerLeftx, int targetLowerLefty, int targetWidth, int targetHeight, int ownerWidth, int ownerHeight, bool includeCorners, byte sides = 30)
    {
        // reg holds the grid indices already added, so a cell reached from two sides is listed
        // once. The two top corners are appended without consulting it.
        HashSet<int> reg = new HashSet<int>();
        // Each entry records its list position as a byte, the cell index, and the side it lies on.
        List<PointMetadata> ngbs = new List<PointMetadata>();

        /*Below unit right side to target*/
        int ydown = targetLowerLefty - ownerHeight;
        // Positions below the target sit ownerHeight rows under its bottom, and positions to the
        // left sit ownerWidth columns left, so the owner's far edge touches the target. Right and
        // top positions start directly at targetLowerLeftx + targetWidth and targetLowerLefty +
        // targetHeight.
        int yup = targetLowerLefty + targetHeight;
        int xleft = targetLowerLeftx - ownerWidth;
        int xright = targetLowerLeftx + targetWidth + 1;

        // Bottom-left corner, tested against the grid like every other ring cell; off-grid cells
        // are simply omitted.
        if (GridExtensions.validCell(xleft, ydown, gridCols, gridRows))
        {
            PointMetadata startLeft = new PointMetadata((byte)ngbs.Count, GridExtensions.cellToIndx(xleft, ydown, gridCols, gridRows), Side.bottom_left_side);
            if (!reg.Contains(GridExtensions.cellToIndx(xleft, ydown, gridCols, gridRows)))
            {
                reg.Add(GridExtensions.cellToIndx(xleft, ydown, gridCols, gridRows));
                ngbs.Add(startLeft);
            }
        }
        // Bottom row interior runs from one column right of the corner up to targetLowerLeftx +
        // targetWidth - 1. The loop leaves xleft at targetLowerLeftx + targetWidth, which is the
        // bottom-right corner.
        xleft++;
        for (; xleft < xright - 1; xleft++)
        {
            if (GridExtensions.validCell(xleft, ydown, gridCols, gridRows))
            {
                PointMetadata down = new PointMetadata((byte)ngbs.Count, GridExtensions.cellToIndx(xleft, ydown, gridCols, gridRows), Side.bottom_side);
                if (!reg.Contains(GridExtensions.cellToIndx(xleft, ydown, gridCols, gridRows)))
                {
                    reg.Add(GridExtensions.cellToIndx(xleft, ydown, gridCols, gridRows));
                    ngbs.Add(down);
                }
            }
        }

        if (GridExtensions.validCell(xleft, ydown, gridCols, gridRows))
        {
            PointMetadata downRight = new PointMetadata((byte)ngbs.Count, GridExtensions.cellToIndx(xleft, ydown, gridCols, gridRows), Side.bottom_right_side);
            if (!reg.Contains(GridExtensions.cellToIndx(xleft, ydown, gridCols, gridRows)))
            {
                reg.Add(GridExtensions.cellToIndx(xleft, ydown, gridCols, gridRows));
                ngbs.Add(downRight);
            }
        }

        // Right column runs from one row above the bottom corner to the target's top row. The loop
        // leaves ydown at targetLowerLefty + targetHeight, which is the top-right corner.
        ydown++;
        int xrightMax = targetLowerLeftx + targetWidth;
        for (; ydown < (targetLowerLefty + targetHeight); ydown++)
        {
            if (GridExtensions.validCell(xrightMax, ydown, gridCols, gridRows))
            {
                PointMetadata neighbourRight = new PointMetadata((byte)ngbs.Count, GridExtensions.cellToIndx(xrightMax, ydown, gridCols, gridRows), Side.right_side);
                if (!reg.Contains(GridExtensions.cellToIndx(xrightMax, ydown, gridCols, gridRows)))
                {
                    reg.Add(GridExtensions.cellToIndx(xrightMax, ydown, gridCols, gridRows));
                    ngbs.Add(neighbourRight);
                }
            }
        }

        if (GridExtensions.validCell(xrightMax, ydown, gridCols, gridRows))
        {
            PointMetadata upRight = new PointMetadata((byte)ngbs.Count, GridExtensions.cellToIndx(xrightMax, ydown, gridCols, gridRows), Side.top_right_side);
            ngbs.Add(upRight); 
        }
        
        // Top row walks right to left from the column left of the top-right corner. It stops when
        // xrightMax reaches targetLowerLeftx - ownerWidth, which is then the top-left corner.
        xrightMax = targetLowerLeftx + targetWidth - 1;
        xleft = targetLowerLeftx - ownerWidth;

        for (; xleft < xrightMax; xrightMax--)
        {
            if (GridExtensions.validCell(xrightMax, yup, gridCols, gridRows))
            {
                PointMetadata up = new PointMetadata((byte)ngbs.Count, GridExtensions.cellToIndx(xrightMax, yup, gridCols, gridRows), Side.top_side);
                if (!reg.Contains(GridExtensions.cellToIndx(xrightMax, yup, gridCols, gridRows)))
                {
                    reg.Add(GridExtensions.cellToIndx(xrightMax, yup, gridCols, gridRows));
                    ngbs.Add(up);
                }
            }
        }
        if (GridExtensions.validCell(xrightMax, yup, gridCols, gridRows))
        {
            PointMetadata upLeft = new PointMetadata((byte)ngbs.Count, GridExtensions.cellToIndx(xrightMax, yup, gridCols, gridRows), Side.top_left_side);
            ngbs.Add(upLeft);
        }

        // Left column walks downward from the target's top row to one row above the bottom-left
        // corner, which was listed first.
        yup = targetLowerLefty + targetHeight - 1;
        xleft = targetLowerLeftx - ownerWidth;

        for (; yup > targetLowerLefty - ownerHeight; yup--)
        {
            if (GridExtensions.validCell(xleft, yup, gridCols, gridRows))
            {
                PointMetadata left = new PointMetadata((byte)ngbs.Count, GridExtensions.cellToIndx(xleft, yup, gridCols, gridRows), Side.left_side);
                if (!reg.Contains(GridExtensions.cellToIndx(xleft, yup, gridCols, gridRows)))
                {
                    reg.Add(GridExtensions.cellToIndx(xleft, yup, gridCols, gridRows));
                    ngbs.Add(left);
                }
            }
        }

        // Entries are owner positions only. Grid contents are never read, so occupied cells are
        // included.
        return ngbs;
    }

    public static List<PointMetadata> getEllipseOf(int nCols, int nRows, Point lowerLeftCell, int width, int height, int widthOther, int heightOther, int range)
    {
        // Point overload that unpacks the rectangle's lower-left cell.
        return getEllipseOf(nCols, nRows, lowerLeftCell.x, lowerLeftCell.y, width, height, widthOther, heightOther, range);
    }

    /// <summary>
    /// Builds a band of cells at distance range around the width×height rectangle at (col,row), in
    /// eight pieces counterclockwise from bottom-left: a corner arc, the bottom line, a corner arc,
    /// the right line, and so on up to the left line. Arcs keep cells that
    /// TileUtils.insideRangeEllipse places beyond range - 1 yet within range of a rectangle corner
    /// cell. Stored cells are shifted by widthOther and heightOther, so each is the lower-left of
    /// an other unit whose nearest cell lies on the band.
    /// </summary>
    public static List<PointMetadata> getEllipseOf(int nCols, int nRows, int col, int row, int width, int height, int widthOther, int heightOther, int range)
    {
        List<PointMetadata> result = new List<PointMetadata>();
        Point from = new Point(col, row);
        // cur starts at (-range,-range) relative to from = (col,row). With x and y running
        // 1..range-1, the first arc scans the square strictly below and left of the lower-left
        // corner; for range 3 that is offsets -2 and -1 on each axis.
        Point cur = new Point(-range, -range);
        for (int y = range - 1; y >= 1; y--)
        {
            for (int x = 1; x < range; x++)
            {
                Point rectCell = cur + new Point(x, y) + from;/*The first cell*/
                // Both tests use 1×1 sizes, so the band is measured between the scanned cell and
                // the single corner cell in from.
                if (TileUtils.insideRangeEllipse(rectCell, 1, 1, from, 1, 1, range - 1, Comparation.greater)
                    && TileUtils.insideRangeEllipse(rectCell, 1, 1, from, 1, 1, range, Comparation.lessOrEqual))
                {
                    // The band cell becomes the other unit's top-right cell, so its lower-left is
                    // widthOther - 1 columns left and heightOther - 1 rows down. Arc cells are
                    // added without the validCell test that insertLine applies.
                    Point topCell = rectCell - new Point(widthOther - 1, heightOther - 1);
                    PointMetadata p = new PointMetadata((byte)result.Count, GridExtensions.cellToIndx(topCell, nCols, nRows), Side.bottom_left_side);
                    result.Add(p);
                }
            }
        }

        from.set(col, row);
        // Bottom line: range rows below the rectangle, lowered by heightOther - 1. It runs from
        // widthOther - 1 columns left of col to the rectangle's right column, with both ends
        // included.
        GridExtensions.insertLine(nCols, nRows, result, from + new Point(-(widthOther-1), -range - (heightOther - 1)), from + new Point(width - 1, -range - (heightOther - 1)), true, Side.bottom_side);

        // The bottom-right arc pivots on the rectangle's bottom-right cell and scans the cells to
        // its right and below it.
        cur.set(col + width - 1, row - range);
        from.set(col + width - 1, row);
        for (int y = 1; y < range; y++)
        {
            for (int x = 1; x < range; x++)
            {
                Point rectCell = cur + new Point(x, y);/*The first cell*/
                if (TileUtils.insideRangeEllipse(rectCell, 1, 1, from, 1, 1, range - 1, Comparation.greater)
                    && TileUtils.insideRangeEllipse(rectCell, 1, 1, from, 1, 1, range, Comparation.lessOrEqual))
                {
                    // Here the band cell is the other unit's top-left cell, so only the row is
                    // shifted.
                    Point topCell = rectCell - new Point(0, heightOther - 1);
                    PointMetadata p = new PointMetadata((byte)result.Count, GridExtensions.cellToIndx(topCell, nCols, nRows), Side.bottom_right_side);
                    result.Add(p);
                }
            }
        }

        from.set(col, row);
        // Right line: range columns right of the rectangle's right column, running from
        // heightOther - 1 rows below row up to the top row.
        GridExtensions.insertLine(nCols, nRows, result, from + new Point(range + (width-1), -(heightOther - 1)), from + new Point(range + (width - 1), height - 1), true, Side.right_side);

        // The top-right arc pivots on the top-right cell. Its band cells are stored unshifted,
        // because they are the other unit's own lower-left.
        cur.set(col + width - 1, row + height - 1);
        from.set(col + width - 1, row + height - 1);
        for (int y = 1; y < range; y++)
        {
            for (int x = range - 1; x >= 1; x--)
            {
                Point rectCell = cur + new Point(x, y);/*The first cell*/
                if (TileUtils.insideRangeEllipse(rectCell, 1, 1, from, 1, 1, range - 1, Comparation.greater)
                    && TileUtils.insideRangeEllipse(rectCell, 1, 1, from, 1, 1, range, Comparation.lessOrEqual))
                {
                    PointMetadata p = new PointMetadata((byte)result.Count, GridExtensions.cellToIndx(rectCell, nCols, nRows), Side.top_right_side);
                    result.Add(p);
                }
            }
        }

        from.set(col, row);
        // Top line: range rows above the top row, running right to left from the right column to
        // widthOther - 1 columns left of col.
        GridExtensions.insertLine(nCols, nRows, result, from + new Point(width - 1, height - 1 + range), from + new Point(-(widthOther - 1), height - 1 + range), true, Side.top_side);

        // The top-left arc pivots on the top-left cell and scans the cells left of and above it.
        cur.set(col - range, row + height - 1);
        from.set(col, row + (height - 1));
        for (int y = range - 1; y >= 1; y--)
        {
            for (int x = range - 1; x >= 1; x--)
            {
                Point rectCell = cur + new Point(x, y);/*The first cell*/
                if (TileUtils.insideRangeEllipse(rectCell, 1, 1, from, 1, 1, range - 1, Comparation.greater)
                    && TileUtils.insideRangeEllipse(rectCell, 1, 1, from, 1, 1, range, Comparation.lessOrEqual))
                {
                    // The band cell is the other unit's bottom-right cell, so its lower-left is
                    // widthOther - 1 columns further left.
                    PointMetadata p = new PointMetadata((byte)result.Count, GridExtensions.cellToIndx(rectCell - new Point(widthOther - 1, 0), nCols, nRows), Side.top_left_side); /*Left cell is oposite*/
                    result.Add(p);
                }
            }
        }

        from.set(col, row);
        // Left line: range plus widthOther - 1 columns left of col, running downward from the top
        // row to heightOther - 1 rows below row.
        GridExtensions.insertLine(nCols, nRows, result, from + new Point(-range - (widthOther - 1), height - 1), from + new Point(-range - (widthOther - 1), -(heightOther - 1)), true, Side.left_side);

        return result;
    }

    /// <summary>
    /// Appends cells from from toward to, taking one step per axis per pass, and adds only in-grid
    /// cells, each tagged with its list position and side. From (0,0) to (3,0), include true adds
    /// (0,0), (1,0), (2,0), (3,0); include false adds only (1,0) and (2,0).
    /// </summary>
    public static void insertLine(int nCols, int nRows, IList<PointMetadata> group, Point from, Point to, bool include, Side side, int max = int.MaxValue)
    {

        // include decides whether the start cell is listed.
        if (include && GridExtensions.validCell(from.x, from.y, nCols, nRows))
        {
            PointMetadata p = new PointMetadata((byte)group.Count, GridExtensions.cellToIndx(from, nCols, nRows), side);
            group.Add(p);
        }

        // max is decremented on every step, including steps onto off-grid cells. The loop stops
        // once max drops below 0, even if to has not been reached.
        while (from != to && max >= 0)
        {
            if (from.x < to.x)
            {
                from.x++;
                if (GridExtensions.validCell(from.x, from.y, nCols, nRows))
                {
                    PointMetadata p = new PointMetadata((byte)group.Count, GridExtensions.cellToIndx(from, nCols, nRows), side);
                    group.Add(p);
                }
                max--;
            }
            else if (from.x > to.x)
            {
                from.x--;

                if (GridExtensions.validCell(from.x, from.y, nCols, nRows))
                {
                    PointMetadata p = new PointMetadata((byte)group.Count, GridExtensions.cellToIndx(from, nCols, nRows), side);
                    group.Add(p);
                }
                max--;
            }

            // The y step runs in the same pass as the x step. From (0,0) to (2,2), the cells added
            // after the start are (1,0), (1,1), (2,1), (2,2).
            if (from.y < to.y)
            {
                from.y++;

                if (GridExtensions.validCell(from.x, from.y, nCols, nRows))
                {
                    PointMetadata p = new PointMetadata((byte)group.Count, GridExtensions.cellToIndx(from, nCols, nRows), side);
                    group.Add(p);
                }
                max--;
            }
            else if (from.y > to.y)
            {
                from.y--;
                if (GridExtensions.validCell(from.x, from.y, nCols, nRows))
                {
                    PointMetadata p = new PointMetadata((byte)group.Count, GridExtensions.cellToIndx(from, nCols, nRows), side);
                    group.Add(p);
                }
                max--;
            }
        }

        // With include false, the last cell added is dropped when from ends on an in-grid cell.
        // This removes the end point, so both ends are excluded.
        if (!include && GridExtensions.validCell(from.x, from.y, nCols, nRows))
        {
            group.RemoveAt(group.Count - 1);
        }
    }

    public static void updateCell(Vector2 worldPos, ref Point cell, GridSpace gridSpace)
    {
        // Converts the world position and copies the resulting column and row into the caller's
        // cell through ref.
        Point p = GridExtensions.worldSpaceToGridSpace(worldPos, gridSpace);
        cell.x = p.x;
        cell.y = p.y;
    }

    public static void updatePos(ref Vector2 worldPos, Point cell, GridSpace gridSpace)
    {
        Vector2 p = GridExtensions.gridSpaceToWorldSpace(cell, gridSpace);
        // Vector2 is a struct, so ref is what lets the projected position reach the caller's
        // variable.
        worldPos.Set(p.x, p.y);
    }

    /// <summary>
    /// Scans the one-cell ring around the w×h block at (x,y), corners included, and returns true at
    /// the first in-grid ring cell holding 0. For a 2×2 block at (5,5), the ring is rows 4 and 7
    /// over columns 4 to 7, plus columns 4 and 7 over rows 5 and 6.
    /// </summary>
    public static bool hasAtLeastOneEmptyNeighbourCell(Grid grid, int x, int y, int w, int h, Unit owner = null)
    {
        int targetHeight = h;
        int targetWidth = w;

        int targetLowerLefty = y;
        int targetLowerLeftx = x;

        int TID_EMPTY = 0;

        int ydown = targetLowerLefty - 1;
        int yup = targetLowerLefty + targetHeight;
        int xleft = targetLowerLeftx - 1;
        int xright = targetLowerLeftx + targetWidth + 1;

        // Bottom and top rows run from x - 1 through x + w, since the exclusive bound xright is x
        // + w + 1. This covers both corners of each row.
        for (; xleft < xright; xleft++)
        {
            if ((GridExtensions.validCell(xleft, ydown, grid.nCols, grid.nRows) && grid.isValue((xleft), ydown, TID_EMPTY))
                || (GridExtensions.validCell(xleft, yup, grid.nCols, grid.nRows) && grid.isValue((xleft), yup, TID_EMPTY)))
            {
                return true;
            }
        }

        // Side columns cover only the block's own rows y..y+h-1, because the row pass already
        // checked the corners. xright becomes x + w, the column just right of the block.
        ydown = targetLowerLefty;
        yup = targetLowerLefty + targetHeight;
        xleft = targetLowerLeftx - 1;
        xright = targetLowerLeftx + targetWidth + 1 - 1;
        for (; ydown < yup; ydown++)
        {
            if ((GridExtensions.validCell(xleft, ydown, grid.nCols, grid.nRows) && grid.isValue(xleft, ydown, TID_EMPTY))
                || (GridExtensions.validCell(xright, ydown, grid.nCols, grid.nRows) && grid.isValue(xright, ydown, TID_EMPTY)))
            {
                return true;
            }
        }

        // False also when every ring cell lies outside the grid.
        return false;
    }
}
