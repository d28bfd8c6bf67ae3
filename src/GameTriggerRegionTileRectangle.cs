/*
 * Axis-aligned tile rectangle region. Touching is delegated to TileUtils.cellGroupInCellGroupEqual
 * with the trigger's and the entity's cell groups, and render marks grid points across the
 * rectangle.
 */
using UnityEngine;

public class GameTriggerRegionTileRectangle : GameTriggerRegion
{
    public Point triggerLowerLeft;
    public int triggerWidth;
    public int triggerHeight;

    public GameTriggerRegionTileRectangle(Point bottomLeft, int width, int height) : base()
    {
        this.triggerLowerLeft = bottomLeft;
        this.triggerWidth = width;
        this.triggerHeight = height;
    }

    public override bool isTouching(Point entityLowerLeftOther, int entityW, int entityH)
    {
        return TileUtils.cellGroupInCellGroupEqual(triggerLowerLeft.x,triggerLowerLeft.y,triggerWidth,triggerHeight, entityLowerLeftOther.x, entityLowerLeftOther.y,entityW,entityH);
    }


    public override void render()
    {
        Point lowerLeftOfRange = triggerLowerLeft;
        // Both loops use <=, so a width-by-height rectangle draws (width+1)*(height+1) markers; a
        // 6x6 rectangle from addRectTileRegion draws 49.
        for(int j = 0 ; j <= triggerHeight; j ++)
        {
            for(int i = 0 ; i <= triggerWidth; i ++)
            {
                Point testMap = lowerLeftOfRange + new Point(i,j);
                DebugUtils.drawCircle(GridExtensions.gridSpaceToWorldSpace(testMap, Constants.BATTLE_MAP_GRID_SPACE), .02f, Color.red,3,3,false,true);
            }
        }
    }
}
