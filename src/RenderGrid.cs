/*
 * Draws debug overlays for one diagonally laid-out grid: its cell lines, a point at each cell
 * center, and a colored cross on each nonzero cell. Either constructor fixes the origin, cell
 * size, dimensions, color and grid type. render then checks, for each overlay, whether this grid
 * type's debug flag is set. It passes each shape to DebugUtils together with whether the shape
 * lies near the main camera. The three overlays are independent, so any combination may draw in
 * one call.
 */
using UnityEngine;

public class RenderGrid
{
    protected float x;
    protected float y;
    protected int nCols;
    protected int nRows;
    protected float sizeCol;
    protected float sizeRow;
    protected Color color;

    /// <summary>
    /// Optional source of cell values; it is null when the grid was built from explicit counts,
    /// which rules out the cross overlay.
    /// </summary>
    protected Grid grid;

    /// <summary>
    /// Picks which debug flags apply to this grid in render.
    /// </summary>
    protected GridType gridType;

    /// <summary>
    /// Dimensions come from the grid itself rather than from parameters.
    /// </summary>
    public RenderGrid(Grid grid, float x, float y, float sizeCol, float sizeRow, Color color, GridType gridType)
    {
        this.grid = grid;
        this.x = x;
        this.y = y;
        this.nCols = grid.nCols;
        this.nRows = grid.nRows;
        this.sizeCol = sizeCol;
        this.sizeRow = sizeRow;
        this.color = color;
        this.gridType = gridType;
    }

    /// <summary>
    /// With no grid, only lines and points can ever be drawn.
    /// </summary>
    public RenderGrid(float x, float y, int ncols, int nrows, float sizeCol, float sizeRow, Color color, GridType gridType)
    {
        this.grid = null;
        this.x = x;
        this.y = y;
        this.nCols = ncols;
        this.nRows = nrows;
        this.sizeCol = sizeCol;
        this.sizeRow = sizeRow;
        this.color = color;
        this.gridType = gridType;
    }

    public void render()
    {
        // Without debug settings nothing is drawn at all.
        if (SingletonMono<DebugConstants>.Instance == null)
        {
            return;
        }

        // Lines are drawn only for the grid types listed here, each paired with its own flag.
        if (gridType == GridType.NavGrid && SingletonMono<DebugConstants>.Instance.drawNavGridLines ||
            gridType == GridType.HrchyGridNavGraph && SingletonMono<DebugConstants>.Instance.drawHrchyNavGridLines ||
            gridType == GridType.SpawnProtectionArea && SingletonMono<DebugConstants>.Instance.drawSpawnProtectionAreaGridLines ||
            gridType == GridType.HrchyRangeGRid && SingletonMono<DebugConstants>.Instance.drawHrchyRangeGridLines ||
            gridType == GridType.BigMapGridNavGraph && SingletonMono<DebugConstants>.Instance.drawBigMapNavGridLines ||
            gridType == GridType.BigMapSectorGrid && SingletonMono<DebugConstants>.Instance.drawBigMapSectorNavGridLines ||
            gridType == GridType.BigMapLOD1Grid && SingletonMono<DebugConstants>.Instance.drawBigMapLOD1NavGridLines ||
            gridType == GridType.BigMapLOD2Grid && SingletonMono<DebugConstants>.Instance.drawBigMapLOD2NavGridLines)
        {
            //draw grid
            Vector2 cornerLeft = new Vector2();
            // cornerLeft is the left corner of the diamond, half a cell left of the origin.
            cornerLeft.Set(x - sizeCol / 2, y);
            // sizeWidth steps one column along the down-right edge, and sizeHeith spans the full
            // up-right edge of nRows cells.
            Vector2 sizeWidth = new Vector2(sizeCol / 2, -sizeRow / 2.0f);
            Vector2 sizeHeith = new Vector2(sizeCol / 2 * nRows, sizeRow / 2 * nRows);
            //draw columns
            Vector2 cameraPos = Camera.main.transform.position;
            // The culling circle has a radius of twice the orthographic size around the camera.
            float circFOV = Camera.main.orthographicSize * 2;
            // nCols + 1 column lines are needed to close the far edge. With nCols 2, nRows 1,
            // sizeCol 2, sizeRow 1 and origin (0, 0), they start at (-1, 0), (0, -0.5) and (1,
            // -1), and each runs by (1, 0.5).
            for (int i = 0; i < nCols + 1; ++i)
            {
                // Passed to DebugUtils as its last argument; it is always false while drawOnScreen
                // is off.
                bool isOnScreen = SingletonMono<DebugConstants>.Instance.drawOnScreen && Geometry.lineSegmentCircleIntersection(cornerLeft + sizeWidth * i, cornerLeft + sizeWidth * i + sizeHeith, cameraPos, circFOV);
                DebugUtils.drawLine(cornerLeft + sizeWidth * i,
                                    cornerLeft + sizeWidth * i + sizeHeith,
                                    color, 0f,
                                    SingletonMono<DebugConstants>.Instance.drawOnScreen && isOnScreen);
            }

            //draw rows
            sizeWidth.Set(sizeCol / 2, sizeRow / 2);
            // For rows the roles swap: each line starts one row further up-right and runs nCols
            // cells down-right.
            sizeHeith.Set(sizeCol / 2 * nCols, -sizeRow / 2 * nCols);
            // Again one more line than there are rows. In the example above, the two row lines run
            // from (-1, 0) to (1, -1) and from (0, 0.5) to (2, -0.5), which closes the diamond.
            for (int i = 0; i < nRows + 1; ++i)
            {
                bool isOnScreen = SingletonMono<DebugConstants>.Instance.drawOnScreen && Geometry.lineSegmentCircleIntersection(cornerLeft + sizeWidth * i, cornerLeft + sizeWidth * i + sizeHeith, cameraPos, circFOV);
                DebugUtils.drawLine(cornerLeft + sizeWidth * i,
                                    cornerLeft + sizeWidth * i + sizeHeith,
                                    color, 0f,
                                    isOnScreen);
            }
        }

        // The point overlay has its own set of flags, so points can show without lines.
        if (gridType == GridType.NavGrid && SingletonMono<DebugConstants>.Instance.drawNavGridPoints
            || gridType == GridType.HrchyGridNavGraph && SingletonMono<DebugConstants>.Instance.drawHrchyNavGridPoints
            || gridType == GridType.HrchyRangeGRid && SingletonMono<DebugConstants>.Instance.drawHrchyRangeGridPoints
            || gridType == GridType.SpawnProtectionArea && SingletonMono<DebugConstants>.Instance.drawSpawnProtectionAreaGridPoints
            || gridType == GridType.BigMapGridNavGraph && SingletonMono<DebugConstants>.Instance.drawBigMapNavGridPoints
            || gridType == GridType.BigMapSectorGrid && SingletonMono<DebugConstants>.Instance.drawBigMapSectorNavGridPoints
            || gridType == GridType.BigMapLOD1Grid && SingletonMono<DebugConstants>.Instance.drawBigMapLOD1NavGridPoints
            || gridType == GridType.BigMapLOD2Grid && SingletonMono<DebugConstants>.Instance.drawBigMapLOD2NavGridPoints)
        {
            //draw grid points
            Vector2 cameraPos = Camera.main.transform.position;
            float circFOV = Camera.main.orthographicSize * 2;
            // Cell-center points always use this fixed dark blue, not the grid's color.
            Color middlePointsActualColor = new Color(0, 0, 0.8f);
            for (int i = 0; i < nRows; ++i)
            {
                for (int j = 0; j < nCols; ++j)
                {
                    // Point takes the column first, then the row.
                    Vector2 aux = GridExtensions.gridSpaceToWorldSpace(new Point(j, i), sizeCol, sizeRow, x, y);
                    bool isOnScreen = SingletonMono<DebugConstants>.Instance.drawOnScreen && Geometry.circleOverlapPoint(cameraPos, circFOV, aux);
                    DebugUtils.drawPoint(aux,
                                         middlePointsActualColor,
                                         0f,
                                         isOnScreen);
                }
            }
        }

        // Crosses need cell values, so they are skipped when grid is null; BigMapGridNavGraph has
        // no flag here and never shows crosses.
        if (grid != null && (
            gridType == GridType.NavGrid && SingletonMono<DebugConstants>.Instance.drawNavGridBlockPoints
            || gridType == GridType.HrchyGridNavGraph && SingletonMono<DebugConstants>.Instance.drawHrchyNavGridBlockPoints
            || gridType == GridType.HrchyRangeGRid && SingletonMono<DebugConstants>.Instance.drawHrchyRangeGridBlockPoints
            || gridType == GridType.SpawnProtectionArea && SingletonMono<DebugConstants>.Instance.drawSpawnProtectionAreaGridBlockPoints
            || gridType == GridType.BigMapSectorGrid && SingletonMono<DebugConstants>.Instance.drawBigMapSectorNavGridPointsBlockPoints
            || gridType == GridType.BigMapLOD1Grid && SingletonMono<DebugConstants>.Instance.drawBigMapLOD1NavGridPointsBlockPoints
            || gridType == GridType.BigMapLOD2Grid && SingletonMono<DebugConstants>.Instance.drawBigMapLOD2NavGridPointsBlockPoints
            ))
        {
            Vector2 cameraPos = Camera.main.transform.position;
            float circFOV = Camera.main.orthographicSize * 2;
            for (int i = 0; i < nRows; ++i)
            {
                for (int j = 0; j < nCols; ++j)
                {
                    // Zero marks an empty cell. Any other value is drawn, colored by
                    // ColorExtensions.getColorOfTID of that value.
                    if (grid.nodes[i, j] != 0)
                    {
                        Point auxj = new Point(j, i);
                        Vector2 posist = GridExtensions.gridSpaceToWorldSpace(auxj, sizeCol, sizeRow, x, y);
                        bool isOnScreen = SingletonMono<DebugConstants>.Instance.drawOnScreen && Geometry.circleOverlapPoint(cameraPos, circFOV, posist);
                        // Two diagonal vectors of a quarter cell each are passed, so the cross
                        // scales with the cell size.
                        DebugUtils.drawCross(posist,
                                             ColorExtensions.getColorOfTID(grid.nodes[i, j]),
                                             new Vector3(sizeCol / 4, sizeRow / 4, 0.0f),
                                             new Vector3(-sizeCol / 4, sizeRow / 4, 0.0f),
                                             isOnScreen);
                    }
                }
            }
        }
    }
}
