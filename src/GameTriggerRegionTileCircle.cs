/*
 * Tile-space ring around an entity footprint. A cell group touches when
 * TileUtils.insideRangeEllipse places it within tileRangeMax and, if tileRangeMin is positive,
 * also at least tileRangeMin away. render probes a square grid around the footprint and draws a
 * red marker on each single cell that passes the same two tests. The cone region subclasses this
 * class and reuses its fields.
 */
using UnityEngine;

public class GameTriggerRegionTileCircle : GameTriggerRegion
{
    protected Point lowerLeft;
    protected int width;
    protected int height;
    protected int tileRangeMin;
    protected int tileRangeMax;

    public GameTriggerRegionTileCircle(Point lowerLeft, int width, int height, int tileRangeMin, int tileRangeMax)
    :base()
    {
        set(lowerLeft, width, height, tileRangeMin, tileRangeMax);
        this.lowerLeft = lowerLeft;
        this.width = width;
        this.height = height;
    }

    public void set(Point lowerLeft, int width, int height, int tileRangeMin, int tileRangeMax)
    {
        this.lowerLeft = lowerLeft;
        this.width = width;
        this.height = height;
        this.tileRangeMax = tileRangeMax;
        this.tileRangeMin = tileRangeMin;
    }

    public override bool isTouching(Point centerOther, int cellsWidth, int cellsHeight)
    {
        bool touching = TileUtils.insideRangeEllipse(lowerLeft, width, height, centerOther, cellsWidth, cellsHeight, tileRangeMax,Comparation.lessOrEqual);
        // A tileRangeMin of 0 or less skips the inner bound, so the region becomes a filled
        // ellipse.
        if (touching && tileRangeMin > 0)
        {
            touching = TileUtils.insideRangeEllipse(lowerLeft, width, height, centerOther, cellsWidth, cellsHeight, tileRangeMin, Comparation.greaterEqual);
        }
        return touching;
    }

    public override void render()
    {
        // The probe area starts 4*tileRangeMax cells left of and below the footprint and spans
        // 8*tileRangeMax plus the footprint size on each axis. For example, range 2 on a 3x3
        // footprint scans 19x19 cells.
        Point lowerLeftOfRange = new Point(-tileRangeMax*4, -tileRangeMax*4);
        for(int j = 0 ; j < tileRangeMax*8 + height; j ++)
        {
            for(int i = 0 ; i < tileRangeMax*8 + width; i ++)
            {
                Point testMap = lowerLeftOfRange + new Point(i,j) + lowerLeft;
                if(TileUtils.insideRangeEllipse(lowerLeft, width, height, testMap,1, 1,tileRangeMax, Comparation.lessOrEqual))
                {
                    if (tileRangeMin > 0)
                    {
                        if (!TileUtils.insideRangeEllipse(lowerLeft, width, height, testMap,1, 1,tileRangeMin, Comparation.greaterEqual))
                        {
                            // Cells inside the inner bound are skipped, so only the ring is drawn.
                            continue;
                        }
                    }
                    DebugUtils.drawCircle(GridExtensions.gridSpaceToWorldSpace(testMap, Constants.BATTLE_MAP_GRID_SPACE), .02f, Color.red,3,5,false,true);
                }
            }
        }
    }
}
