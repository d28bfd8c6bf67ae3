/*
 * Labels the cells of a diagonally laid-out grid with text gizmos. Each cell shows its density
 * value when a density grid is attached, or its column, row and linear index otherwise. One of the
 * setRenderGrid overloads configures it. Its onGUI method then draws labels only for certain grid
 * types whose debug flag is on, and skips cells far from the main camera.
 */
using UnityEngine;

public class RenderDensityGrid : MonoBehaviour
{
    private DensityGrid grid;
    private float x;
    private float y;
    private int nCols;
    private int nRows;
    private float sizeCol;
    private float sizeRow;
    private GridType gridType;

    /// <summary>
    /// Takes the column and row counts from the grid itself, and the label loops rely on them.
    /// </summary>
    public void setRenderGrid(DensityGrid grid, float x, float y, float sizeCol, float sizeRow, Color color, GridType gridType)
    {
        this.grid = grid;
        this.x = x;
        this.y = y;
        this.nCols = grid.nCols;
        this.nRows = grid.nRows;
        this.sizeCol = sizeCol;
        this.sizeRow = sizeRow;
        this.gridType = gridType;
    }

    /// <summary>
    /// Leaves grid null, so onGUI prints cell indices instead of densities.
    /// </summary>
    public void setRenderGrid(float x, float y, int ncols, int nrows, float sizeCol, float sizeRow, Color color, GridType gridType)
    {
        this.grid = null;
        this.x = x;
        this.y = y;
        this.nCols = ncols;
        this.nRows = nrows;
        this.sizeCol = sizeCol;
        this.sizeRow = sizeRow;
        this.gridType = gridType;
    }

    public void onGUI()
    {
        // Each grid type has its own flag, and any other grid type draws nothing.
        if (!(gridType == GridType.BigMapSectorGrid && SingletonMono<DebugConstants>.Instance.drawBigMapL1CellId ||
              gridType == GridType.HrchyGridNavGraph && SingletonMono<DebugConstants>.Instance.drawHrchyDensity ||
              gridType == GridType.BigMapGrid && SingletonMono<DebugConstants>.Instance.drawBigMapCellsNums))
        {
            return;
        }

        GUIStyle guiStyle = new GUIStyle(GUI.skin.label);
        guiStyle.normal.textColor = Color.red;
        Vector2 cornerBottomLeft = new Vector2();
        Vector2 sizeWidth = new Vector2(sizeCol / 2, -sizeRow / 2.0f);

        Vector2 cameraPos = Camera.main != null ? CSTransform.getPosition(Camera.main.transform) : new Vector2();
        // A cell is kept when it lies within four times the camera's orthographic size of the
        // camera position, or within 100 units of the origin when there is no main camera.
        float circFOV = Camera.main != null ? Camera.main.orthographicSize * 4.0f : 100f;

        for (int i = 0; i < nRows; ++i)
        {
            // Each row starts half a cell right and half a cell up from the previous one, and each
            // column moves half a cell right and half a cell down. With sizeCol 2, sizeRow 1 and
            // origin (0, 0), row 1 column 2 lands at (1, 0.5) + (2, -1) = (3, -0.5).
            cornerBottomLeft.Set(x + sizeCol / 2 * i, y + sizeRow / 2 * i);
            for (int j = 0; j < nCols; ++j)
            {
                Vector2 posPoint = cornerBottomLeft + sizeWidth * j;
                bool isOnScreen = Geometry.circleOverlapPoint(cameraPos, circFOV, posPoint);
                if (!isOnScreen)
                {
                    continue;
                }

                //printing the NodeId
                string text = string.Empty;
                if (grid != null)
                {
                    text = grid.getDensity(i, j).ToString();
                }
                else
                {
                    // Label holds the column, a separator, the row, another separator, then row
                    // times nCols plus column.
                    text = j.ToString() + "zzzz" + i.ToString() + "zzzzz" + (i * nCols + j).ToString();
                }

                SingletonMono<TextGizmoMo>.Instance.draw(posPoint, text, 0.0f);
            }
        }
    }

    /// <summary>
    /// Swaps only the grid reference; nCols and nRows keep their earlier values, so the loops still
    /// use those counts.
    /// </summary>
    public void setDensityGrid(DensityGrid grid)
    {
        this.grid = grid;
    }
}
