/*
 * Classifies where one block of board cells lies relative to another, and tests which sides a Side
 * value holds by bitmask.
 */
using UnityEngine;

public class SideUtils
{

    public SideUtils()
    {

    }  
    public static Side isAtSideOfOther(Point cell, int width, int height, Point cellOther,int widthOther,int heightOther)
    {
        // A block spans x to x + width - 1 and y to y + height - 1, with larger y on top. Corner
        // cases are tested first, so a block that is both left of and below the other gives
        // bottom_left_side: cell (0,0) at 2 by 2 against other (3,3) at 1 by 1 has 1 < 3 on both
        // axes. If the blocks share both columns and rows, 0 is returned.
        Side possibleSide = 0;
        // Calculamos la posición relativa
        if (cell.x + width - 1 < cellOther.x && cell.y + height - 1 < cellOther.y)
            possibleSide = Side.bottom_left_side;
        else if (cell.x > cellOther.x + widthOther - 1 && cell.y + height - 1 < cellOther.y)
            possibleSide = Side.bottom_right_side;
        else if (cell.x + width - 1 < cellOther.x && cell.y > cellOther.y + heightOther - 1)
            possibleSide = Side.top_left_side;
        else if (cell.x > cellOther.x + widthOther - 1 && cell.y > cellOther.y + heightOther - 1)
            possibleSide = Side.top_right_side;
        else if (cell.x + width - 1 < cellOther.x)
            possibleSide = Side.left_side;
        else if (cell.x > cellOther.x + widthOther - 1)
            possibleSide = Side.right_side;
        else if (cell.y > cellOther.y + heightOther - 1)
            possibleSide = Side.top_side;
        else if (cell.y + height - 1 < cellOther.y)
            possibleSide = Side.bottom_side;

        return possibleSide;
    }

    public static bool isBottomSide(Side sides)
    {
        // Each test is true only when every bit of that constant is set in sides, so a combined
        // value can report several sides at once.
        return (short)((short)sides & (short)Side.bottom_side) == (short)Side.bottom_side;
    }
    public static bool isBottomLeftSide(Side sides)
    {
        return (short)((short)sides & (short)Side.bottom_left_side) == (short)Side.bottom_left_side;
    }
    public static bool isBottomRightSide(Side sides)
    {
        return (short)((short)sides & (short)Side.bottom_right_side) == (short)Side.bottom_right_side;
    }

    public static bool isLeftSide(Side sides)
    {
       return (short)((short)sides & (short)Side.left_side) == (short)Side.left_side;
    }
    public static bool isRightSide(Side sides)
    {
        return (short)((short)sides & (short)Side.right_side) == (short)Side.right_side;
    }
    public static bool isTopSide(Side sides)
    {
        return (short)((short)sides & (short)Side.top_side) == (short)Side.top_side;
    }
    public static bool isTopLeftSide(Side sides)
    {
        return (short)((short)sides & (short)Side.top_left_side) == (short)Side.top_left_side;
    }
    public static bool isTopRightSide(Side sides)
    {
        return (short)((short)sides & (short)Side.top_right_side) == (short)Side.top_right_side;
    }
    public static bool isAllSides(Side sides)
    {
        // Requires all bits of the four all_* masks together.
        short sideAll = (short)Side.all_right_side | (short)Side.all_left_side | (short)Side.all_top_side | (short)Side.all_bottom_side;
        return (short)((short)sides & sideAll) == sideAll;
    }
}
