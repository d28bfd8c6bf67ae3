/*
 * Cone region. A cell group must first fall inside the parent elliptical range, whose inner bound
 * is 0. Its centre must then lie within half the cone angle of dir, measured in world space from
 * the centre of the trigger footprint. render probes a grid around the footprint and marks each
 * single cell that passes.
 */
using UnityEngine;

public class TriggerRegionTileCone : GameTriggerRegionTileCircle
{
    private Vector2 dir;
    private float coneAngleD;
    private Vector2 center;

    public TriggerRegionTileCone(Point lowerLeft, int width, int height, int tileRange, Vector2 dir, float coneAngleD)
    :base(lowerLeft, width, height, 0, tileRange)
    {
        this.dir = dir;
        this.coneAngleD = coneAngleD;
        // Centre of the footprint, found with integer halves; a 3x3 footprint at (10,10) uses cell
        // (11,11).
        center = GridExtensions.gridSpaceToWorldSpace(lowerLeft + new Point(width/2, height/2), Constants.BATTLE_MAP_GRID_SPACE);
    }

    public override bool isTouching(Point centerOther, int cellsWidth, int cellsHeight)
    {
        bool touching = base.isTouching(centerOther,cellsWidth,cellsHeight);
        if(touching)
        {
            // Shifts the entity's cell to its middle the same way before the directions are
            // compared.
            centerOther.x += cellsWidth/2;
            centerOther.y += cellsHeight/2;
            Vector2 posOther = GridExtensions.gridSpaceToWorldSpace(centerOther, Constants.BATTLE_MAP_GRID_SPACE);

            Vector2 testDir = posOther - center;

            float angle = Vector2.Angle(dir, testDir);

            // coneAngleD is the full cone width in degrees. Vector2.Angle returns 0 to 180, so a
            // value of 90 accepts up to 45 degrees on either side of dir.
            touching = angle <= coneAngleD/2f;
        }

        return touching;
    }

    public override void render()
    {
        // The probe extends 2*tileRangeMax beyond the footprint on each side, half the margin the
        // circle region uses.
        Point lowerLeftOfRange = new Point(-tileRangeMax*2, -tileRangeMax*2);
        for(int j = 0 ; j < tileRangeMax*4 + height; j ++)
        {
            for(int i = 0 ; i < tileRangeMax*4 + width; i ++)
            {
                Point testMap = lowerLeftOfRange + new Point(i,j) + lowerLeft;
                if(isTouching(testMap, 1, 1))
                {
                    DebugUtils.drawCircle(GridExtensions.gridSpaceToWorldSpace(testMap, Constants.BATTLE_MAP_GRID_SPACE), .02f, Color.magenta,3,1,true);
                }
            }
        }
    }
}
