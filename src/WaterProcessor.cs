/*
 * Picks a water tile's shape from which of its eight neighbouring positions hold another water or
 * forest entity. Positions are measured in hierarchy grid space, one quarter of the tile's
 * footprint away on each axis, and each of the eight flags is set once a match is found. The flags
 * are then tested against fixed patterns in a set order, and the first match gives the state.
 */
using System.Collections.Generic;
using UnityEngine;

public class WaterProcessor : EntityProcessor
{
    public WaterProcessor()
        : base(new TID[] { TID.TID_ENV_WATER })
    {

    }

    protected override EntityState processEntity(EnvironmentEntity entity, IList<EnvironmentEntity> otherEntities)
    {
        bool l = false, r = false, t = false, b = false, tl = false, tr = false, bl = false, br = false;

        // Both this cell and every other cell are converted the same way, so the offsets below
        // compare like with like.
        Point cell = entity.cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

        // The neighbour step is a quarter of the footprint, e.g. cellsCollW 8 gives XCount 2; a
        // footprint under 4 gives a step of 0, so every neighbour position equals the tile's own
        // cell.
        int XCount = entity.cellsCollW / 4;
        int YCount = entity.cellsCollH / 4;

        Point left = cell - new Point(XCount, 0);
        Point right = cell + new Point(XCount, 0);
        // Top is +Y and bottom is -Y.
        Point top = cell + new Point(0, YCount);
        Point bottom = cell - new Point(0, YCount);

        // Diagonal offsets as coded: tl (-X,-Y), bl (-X,+Y), tr (+X,-Y), br (+X,+Y).
        Point tlpoint = cell - new Point(XCount, YCount);
        Point blpoint = cell + new Point(-XCount, YCount);
        Point trpoint = cell + new Point(XCount, -YCount);
        Point brpoint = cell + new Point(XCount, YCount);

        for (int i = 0; i < otherEntities.Count; i++)
        {
            // Reference comparison skips only the tile itself, not another entity on the same
            // cell.
            if (otherEntities[i] == entity)
                continue;

            Point otherCell = otherEntities[i].cell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            int bordersX = otherCell.x - cell.x;
            int bordersY = otherCell.y - cell.y;

            // Entities more than one step away on either axis are skipped before the eight exact
            // comparisons.
            if (Mathf.Abs(bordersX) <= XCount && Mathf.Abs(bordersY) <= YCount)
            {
                // Each flag only goes from false to true, so one matching entity is enough and
                // later ones cannot clear it.
                if (!l)
                    l = left == otherCell;
                if (!r)
                    r = right == otherCell;
                if (!t)
                    t = top == otherCell;
                if (!b)
                    b = bottom == otherCell;
                if (!tl)
                    tl = tlpoint == otherCell;
                if (!br)
                    br = brpoint == otherCell;
                if (!bl)
                    bl = blpoint == otherCell;
                if (!tr)
                    tr = trpoint == otherCell;

                if (!l)
                    l = left == otherCell;
            }
        }

        // The flags are combined into named patterns that share conditions, so more than one
        // pattern can be true for the same tile.
        bool isMiddle = l && r && t && b && tl && tr && bl && br;
        bool isO = !l && !r && !t && !b && !tl && !tr && !bl && !br;

        bool isTOP = l && r && !t && b;
        bool isBOTTOM = l && r && t && !b;
        bool isLEFT = !l && r && t && b;
        bool isRIGHT = l && !r && t && b;
        bool isTB = l && r && !t && !b;
        bool isLR = !l && !r && t && b;

        // Corner patterns combine the four sides with selected diagonals; e.g. all eight
        // neighbours except bl matches isLeftPointCorner.
        bool isLeftCorner = !l && r && !t && b && !bl && tr;
        bool isLeftDiagonalCorner = !l && r && !t && b && !bl && !tr;
        bool isLeftPointCorner = l && r && t && b && tl && !bl && tr && br;

        bool isRightCorner = l && !r && !t && b && tl && !br;
        bool isRightDiagonalCorner = l && !r && !t && b && !tl && !br;
        bool isRightPointCorner = l && r && t && b && tl && bl && tr && !br;

        bool isTopCorner = !l && r && t && !b && !tl && br;
        bool isTopDiagonalCorner = !l && r && t && !b && !tl && !br;
        bool isTopPointCorner = l && r && t && b && !tl && bl && tr && br;

        bool isBottomCorner = l && !r && t && !b && bl && !tr;
        bool isBottomDiagonalCorner = l && !r && t && !b && !bl && !tr;
        bool isBottomPointCorner = l && r && t && b && tl && bl && !tr && br;

        bool isTopU = !l && !r && !t && b && !bl && !br;
        bool isBottomU = !l && !r && t && !b && !tl && !tr;
        bool isLeftU = !l && r && !t && !b && !tl && !bl;
        bool isRightU = l && !r && !t && !b && !tr && !br;

        // Order matters because the first true pattern wins; the flag names map to states as
        // written, e.g. isTopCorner returns Bottom_Left_Corner.
        if (isLeftCorner)
            return EntityState.Top_Left_Corner;
        if (isLeftDiagonalCorner)
            return EntityState.Top_Left_Diagonal_Corner;
        if (isLeftPointCorner)
            return EntityState.Top_Left_Point_Corner;

        if (isRightCorner)
            return EntityState.Top_Right_Corner;
        if (isRightDiagonalCorner)
            return EntityState.Top_Right_Diagonal_Corner;
        if (isRightPointCorner)
            return EntityState.Top_Right_Point_Corner;

        if (isTopCorner)
            return EntityState.Bottom_Left_Corner;
        if (isTopDiagonalCorner)
            return EntityState.Bottom_Left_Diagonal_Corner;
        if (isTopPointCorner)
            return EntityState.Bottom_Left_Point_Corner;

        if (isBottomCorner)
            return EntityState.Bottom_Right_Corner;
        if (isBottomDiagonalCorner)
            return EntityState.Bottom_Right_Diagonal_Corner;
        if (isBottomPointCorner)
            return EntityState.Bottom_Right_Point_Corner;

        // A tile with only a bottom neighbour matches isTopU and gets Top_U.
        if (isTopU)
            return EntityState.Top_U;
        if (isBottomU)
            return EntityState.Bottom_U;
        if (isLeftU)
            return EntityState.Left_U;
        if (isRightU)
            return EntityState.Right_U;

        // O is tested after the U patterns, and none of those can be true when no neighbour flag
        // is set.
        if (isO)
            return EntityState.O;
        if (isTOP)
            return EntityState.Top;
        if (isBOTTOM)
            return EntityState.Bottom;
        if (isLEFT)
            return EntityState.Left;
        if (isRIGHT)
            return EntityState.Right;
        if (isTB)
            return EntityState.Top_Bottom;
        if (isLR)
            return EntityState.Left_Right;
        if (isMiddle)
            return EntityState.Middle;

        // Any combination that matches no pattern also becomes Middle, e.g. neighbours only at
        // left, top and tr.
        return EntityState.Middle;
    }
}
