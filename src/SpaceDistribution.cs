/*
 * Places items at the centres of equal cells that divide the box between bottomLeft and topRight,
 * working on each axis independently.
 */
using UnityEngine;

public class SpaceDistribution
{
    /// <summary>
    /// Bottom left
    /// </summary>
    public Vector2 bottomLeft;

    /// <summary>
    /// Top right
    /// </summary>
    public Vector2 topRight;

    public SpaceDistribution
    (
        Vector2 botomLeft, Vector2 topRight)
    {

        
        this.bottomLeft = botomLeft;
        this.topRight = topRight;
    }

    public Vector2 getPos(int indxX, int dividedByX, int indxY, int dividedByY)
    {
        float x =  getOffsetFrom(indxX, dividedByX, bottomLeft.x, topRight.x);
        float y = getOffsetFrom(indxY, dividedByY, bottomLeft.y, topRight.y);
        return new Vector2(x, y);
    }

    
    float getOffsetFrom(int sector, int dividedBy, float from, float to)
    {
        float spacingPixelX = (to - from);
        float offsetPixelGrid = spacingPixelX / dividedBy;
        // The cell size is the span divided by dividedBy, and the position is half a cell plus
        // sector cells from the start: span 0 to 100, dividedBy 4 and sector 1 give 12.5 + 25 =
        // 37.5.
        float pixelIslandX = from + offsetPixelGrid / 2f + offsetPixelGrid * sector;
        return pixelIslandX;
    }
}
