/*
 * Chooses the shape state of a forest tile from which of its eight neighbour slots are filled by
 * other environment entities. The base EntityProcessor is given the three forest TIDs.
 * processEntity compares the tile's cell, converted to the hierarchy grid space, with every other
 * entity's cell. Neighbour positions that fail the TREE_LIMIT_SPACE check count as filled. The
 * resulting flags are matched against patterns, from most complete to least.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class ForestProcessor : EntityProcessor
{
	/// <summary>
	/// Hands the three forest TIDs to the EntityProcessor base constructor.
	/// </summary>
	public ForestProcessor() : base(new TID[] { TID.TID_ENV_FOREST_1, 
												TID.TID_ENV_FOREST_2, 
												TID.TID_ENV_FOREST_3 }) {}

	/// <summary>
	/// Each skip flag is true when its neighbour slot counts as filled. Once set it is never
	/// cleared, so later tests cannot undo it.
	/// </summary>
	protected override EntityState processEntity(EnvironmentEntity entityTile, IList<EnvironmentEntity> otherEntities)
	{
		bool skipLeftEntity = false, skipRightEntity = false,
		skipTopEntity = false, skipBottomEntity = false;

		bool skipLeftTopCornerDiagonal = false,
		skipLeftBottomCornerDiagonal = false,
		skipRightTopCornerDiagonal = false,
		skipRightBottomCornerDiagonal = false;

		// To Use this -> Constants.BATTLE_MAP_HRCHY_GRID_SPACE for onBlocks.cell values
		Point center = entityTile.cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		// Neighbours sit a quarter of the tile's collision size away in hierarchy cells. With
		// cellsCollW 8 and cellsCollH 8, the left neighbour is at center minus (2,0) and the
		// top-right diagonal at center plus (2,2).
		int halfMapW = entityTile.cellsCollW / 4;
		int halfMapH = entityTile.cellsCollH / 4;

        Point left      = center + new Point(-halfMapW, 0        );
        Point right     = center + new Point( halfMapW, 0        );
        Point top       = center + new Point(0        , halfMapH );
        Point bottom    = center + new Point(0        , -halfMapH);

        Point leftTopCornerDiagonalPos      = center + new Point(-halfMapW,  halfMapH);
        Point leftBottomCornerDiagonalPos   = center + new Point(-halfMapW, -halfMapH);
        Point rightTopCornerDiagonalPos     = center + new Point( halfMapW,  halfMapH);
        Point rightBottomCornerDiagonalPos  = center + new Point( halfMapW,  -halfMapH);

        // Cells one step from the center also fill a slot: (-1,0) counts as left, (0,-1) as
        // bottom, (-1,1) and (-1,-1) as the two left diagonals, and (halfMapW,-1) as the
        // bottom-right diagonal.
        Point leftPointCorner           = center + new Point(-1,  0);
        Point bottomPointCorner         = center + new Point( 0, -1);
        Point topPointCorner            = center + new Point(halfMapW, -1);
        Point leftTopPointCorner        = center + new Point(-1,  1);
        Point leftBottomPointCorner     = center + new Point(-1, -1);


		for (int i = 0; i < otherEntities.Count; i++)
		{
			// Compared by reference, so only this exact entity is skipped.
			if (otherEntities[i] == entityTile) continue; // Skip
			Point entityCell = otherEntities[i].cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
			int diffX = (entityCell.x - center.x);
            int diffY = (entityCell.y - center.y);

            // Only entities inside the box reaching halfMapW and halfMapH from the center are
            // tested, and each test below needs an exact cell match.
            if (Mathf.Abs(diffX) <= halfMapW && Mathf.Abs(diffY) <= halfMapH)
            {
            	if (!skipLeftEntity) skipLeftEntity = (left == entityCell);
                if (!skipLeftEntity) skipLeftEntity = (leftPointCorner == entityCell);

                if (!skipRightEntity) skipRightEntity = (right == entityCell);

                if (!skipTopEntity) skipTopEntity = (top == entityCell);

                if (!skipBottomEntity) skipBottomEntity = (bottom == entityCell);
                if (!skipBottomEntity) skipBottomEntity = (bottomPointCorner == entityCell);

                if (!skipLeftTopCornerDiagonal) skipLeftTopCornerDiagonal = (leftTopCornerDiagonalPos == entityCell);
                if (!skipLeftTopCornerDiagonal) skipLeftTopCornerDiagonal = (leftTopPointCorner == entityCell);

                if (!skipLeftBottomCornerDiagonal) skipLeftBottomCornerDiagonal = (leftBottomCornerDiagonalPos == entityCell);
                if (!skipLeftBottomCornerDiagonal) skipLeftBottomCornerDiagonal = (leftBottomPointCorner == entityCell);

                if (!skipRightTopCornerDiagonal) skipRightTopCornerDiagonal = (rightTopCornerDiagonalPos == entityCell);

                if (!skipRightBottomCornerDiagonal) skipRightBottomCornerDiagonal = (rightBottomCornerDiagonalPos == entityCell);
                if (!skipRightBottomCornerDiagonal) skipRightBottomCornerDiagonal = (topPointCorner == entityCell);
			}
		}

		// A neighbour position is scaled by 4 and checked against TREE_LIMIT_SPACE. One that is
		// not a valid cell counts as filled, so tiles along the limit take shapes as if a
		// neighbour were there.
		if (!skipLeftEntity)    skipLeftEntity  = !(left.x * 4).validCell(left.y    * 4, Constants.TREE_LIMIT_SPACE);
        if (!skipRightEntity)   skipRightEntity = !(right.x * 4).validCell(right.y   * 4, Constants.TREE_LIMIT_SPACE);
        if (!skipTopEntity)     skipTopEntity   = !(top.x * 4).validCell(top.y     * 4, Constants.TREE_LIMIT_SPACE);
        if (!skipBottomEntity)  skipBottomEntity = !(bottom.x * 4).validCell(bottom.y  * 4, Constants.TREE_LIMIT_SPACE);

        if (!skipLeftTopCornerDiagonal)     skipLeftTopCornerDiagonal    = !(leftTopCornerDiagonalPos.x   * 4).validCell(leftTopCornerDiagonalPos.y   * 4, Constants.TREE_LIMIT_SPACE);
        if (!skipLeftBottomCornerDiagonal)  skipLeftBottomCornerDiagonal = !(leftBottomCornerDiagonalPos.x* 4).validCell(leftBottomCornerDiagonalPos.y* 4, Constants.TREE_LIMIT_SPACE);
        if (!skipRightTopCornerDiagonal)    skipRightTopCornerDiagonal   = !(rightTopCornerDiagonalPos.x  * 4).validCell(rightTopCornerDiagonalPos.y  * 4, Constants.TREE_LIMIT_SPACE);
        if (!skipRightBottomCornerDiagonal) skipRightBottomCornerDiagonal= !(rightBottomCornerDiagonalPos.x  * 4).validCell(rightBottomCornerDiagonalPos.y * 4, Constants.TREE_LIMIT_SPACE);

        if (!skipRightEntity) skipRightEntity = !(right.x * 4).validCell(right.y * 4, Constants.TREE_LIMIT_SPACE);
        if (!skipTopEntity) skipTopEntity = !(top.x * 4).validCell(top.y * 4, Constants.TREE_LIMIT_SPACE);
        if (!skipBottomEntity) skipBottomEntity = !(bottom.x * 4).validCell(bottom.y * 4, Constants.TREE_LIMIT_SPACE);


        if (!skipLeftTopCornerDiagonal) skipLeftTopCornerDiagonal = !(leftTopCornerDiagonalPos.x * 4).validCell(leftTopCornerDiagonalPos.y * 4, Constants.TREE_LIMIT_SPACE);
        if (!skipLeftBottomCornerDiagonal) skipLeftBottomCornerDiagonal = !(leftBottomCornerDiagonalPos.x * 4).validCell(leftBottomCornerDiagonalPos.y * 4, Constants.TREE_LIMIT_SPACE);
        if (!skipRightTopCornerDiagonal) skipRightTopCornerDiagonal = !(rightTopCornerDiagonalPos.x * 4).validCell(rightTopCornerDiagonalPos.y * 4, Constants.TREE_LIMIT_SPACE);
        if (!skipRightBottomCornerDiagonal) skipRightBottomCornerDiagonal = !(rightBottomCornerDiagonalPos.x * 4).validCell(rightBottomCornerDiagonalPos.y * 4, Constants.TREE_LIMIT_SPACE);

        // Each pattern lists the slots that must be filled. The four side patterns need three
        // sides plus the two diagonals between them. The corner patterns need two sides plus their
        // diagonal. The point-corner patterns need everything but one diagonal.
        bool full = (skipLeftEntity && skipRightEntity && skipTopEntity && skipBottomEntity && 
        	skipLeftTopCornerDiagonal && skipLeftBottomCornerDiagonal && skipRightTopCornerDiagonal && skipRightBottomCornerDiagonal);

        bool top_bottom_right = (skipLeftEntity && skipTopEntity && skipBottomEntity &&
                                  skipLeftTopCornerDiagonal && skipLeftBottomCornerDiagonal);

        bool bottom_right_left = (skipLeftEntity && skipRightEntity && skipTopEntity &&
                                  skipLeftTopCornerDiagonal && skipRightTopCornerDiagonal);

        bool left_right_bottom = (skipLeftEntity && skipRightEntity && skipBottomEntity &&
                                  skipLeftBottomCornerDiagonal && skipRightBottomCornerDiagonal);

        bool left_bottom_top = (skipRightEntity && skipTopEntity && skipBottomEntity &&
                                  skipRightTopCornerDiagonal && skipRightBottomCornerDiagonal);

        bool topRightCorner = (skipRightEntity && skipTopEntity && skipRightTopCornerDiagonal);

        bool topLeftCorner = (skipLeftEntity && skipTopEntity && skipLeftTopCornerDiagonal);

        bool bottomLeftCorner = (skipLeftEntity && skipBottomEntity && skipLeftBottomCornerDiagonal);

        bool bottomRightCorner = (skipRightEntity && skipBottomEntity && skipRightBottomCornerDiagonal);

        bool bottomLeftPointCorner = (skipRightEntity && skipLeftEntity && skipTopEntity && skipBottomEntity &&
                               skipLeftTopCornerDiagonal && skipRightTopCornerDiagonal && skipRightBottomCornerDiagonal);

        bool bottomRightPointCorner = (skipRightEntity && skipLeftEntity && skipTopEntity && skipBottomEntity &&
                               skipLeftTopCornerDiagonal && skipLeftBottomCornerDiagonal && skipRightTopCornerDiagonal);
        
        bool topLeftPointCorner = (skipRightEntity && skipLeftEntity && skipTopEntity && skipBottomEntity &&
                               skipLeftBottomCornerDiagonal && skipRightTopCornerDiagonal && skipRightBottomCornerDiagonal);

        bool topRightPointCorner = (skipRightEntity && skipLeftEntity && skipTopEntity && skipBottomEntity &&
                               skipLeftTopCornerDiagonal && skipLeftBottomCornerDiagonal && skipRightBottomCornerDiagonal);


        // The order resolves overlaps: a full neighbourhood matches every pattern, and a
        // point-corner pattern also satisfies two side patterns, so the most complete match is
        // tested first.
        if (full) return EntityState.Middle;

        // Example: all neighbours except the bottom-right diagonal gives Top_Left_Corner, even
        // though top_bottom_right and bottom_right_left would also match.
        if (bottomRightPointCorner) return EntityState.Top_Left_Corner;
        if (bottomLeftPointCorner) return EntityState.Top_Right_Corner;
        if (topRightPointCorner) return EntityState.Bottom_Left_Corner;
        if (topLeftPointCorner) return EntityState.Bottom_Right_Corner;

        // Example: left, right, bottom and both bottom diagonals filled, with nothing above, gives
        // Bottom.
        if (bottom_right_left) return EntityState.Top;
        if (left_right_bottom) return EntityState.Bottom;
        if (top_bottom_right) return EntityState.Left;
        if (left_bottom_top) return EntityState.Right;
        
        // Each side pattern implies two corner patterns, so the corners are reached only when no
        // side pattern matched.
        if (topLeftCorner) return EntityState.Top_Left_Point_Corner;
        if (topRightCorner) return EntityState.Top_Right_Point_Corner;
        if (bottomLeftCorner) return EntityState.Bottom_Left_Point_Corner;
        if (bottomRightCorner) return EntityState.Bottom_Right_Point_Corner;

        // Reached when no pattern matched, for instance for an isolated tile. O is one of the
        // states EnvironmentEntity.needToBlockArea treats as blocking every quadrant.
        return EntityState.O;
              
	}
}
