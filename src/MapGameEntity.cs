/*
 * Holds a map entity's grid footprint and placement geometry: its cell, collision and full cell
 * sizes, sprite size, bounding radius, scale, and offsets from position. Cell and position sync in
 * either direction through GridExtensions. The offset calculators read the current position, cell
 * and sizes, so they run after setBounds and placement. calculateBlockingCellOffset must run
 * before calculateDefaultBottomCenterOffset, which depends on it.
 */
using UnityEngine;

public class MapGameEntity : BaseGameEntity {

    public int width = 0;
    public int height = 0;
    public int cellsCollW;
    public int cellsCollH;

    public float spriteWidth;
    public float spriteHeight;

    protected float boundingRadius;

    public Point cell;
    protected Point cellToBlockOffset;

    protected Vector2 blockingOffset;
    protected Vector2 bottomCenterOffset;
    protected Vector2 scale;

    public MapGameEntity() {}

    protected void setBounds(int cWidth, int cHeight, int width, int height) {
        cellsCollW = cWidth;
        cellsCollH = cHeight;
        this.width = width;
        this.height = height;
    }

    protected void setSpriteBounds(float spWidth, float spHeight) {
        spriteWidth = spWidth;
        spriteHeight = spHeight;
    }

    /// <summary>
    /// Only this overload is virtual; the (x, y) overload writes cell directly and bypasses
    /// overrides.
    /// </summary>
    public virtual void setCell(Point newCell) {
        cell.x = newCell.x;
        cell.y = newCell.y;
    }

    public void setCell(int x, int y) {
        cell.x = x;
        cell.y = y;
    }
    public Point getCell() {
        return cell;
    }

    public void updateCellFromPos(GridSpace gridSpace) {
        GridExtensions.updateCell(position, ref cell, gridSpace);
    }

    /// <summary>
    /// Also pushes the new position to the transform, which updateCellFromPos never touches.
    /// </summary>
    public void updatePosFromCell(GridSpace gridSpace) {
        GridExtensions.updatePos(ref position, cell, gridSpace);
        CSTransform.setPosition(transform, position);
    }

    public bool isAtCell(Point cellOther) {
        return cell == cellOther;
    }

    public float getBoundingRadius() {
        return boundingRadius;
    }

    public void setBoundingRadius(float r) {
        boundingRadius = r;
    }

    public Vector2 getScale() {
        return scale;
    }
    public void setScale(Vector2 val) {
        // Rescales the radius by the ratio of the largest scale components: a radius of 2 at scale
        // (1,1) becomes 4 after (2,1). The old scale must be nonzero; at its default (0,0) the
        // division gives infinity or NaN.
        boundingRadius *= Mathf.Max(val.x, val.y) / Mathf.Max(scale.x, scale.y);
        scale = val;
        CSTransform.setScale(transform, val);
    }

    public void setScale(float val) {
        boundingRadius *= val / Mathf.Max(scale.x, scale.y);
        scale.Set(val, val);
        CSTransform.setScale(transform, val, val);
    }

    public Vector2 getBottomCenter() {
        return position + bottomCenterOffset;
    }

    public Vector2 getCenter() {
        return position + bottomCenterOffset + new Vector2(0.0f, spriteHeight / 2.0f);
    }

    public Vector2 getBlockingCenter() {
        return position + blockingOffset;
    }

    public Point getBlockingCenterCell() {
        // Uses integer halves: a 3x2 collision footprint adds (1,1) to the pivot cell.
        return cell + cellToBlockOffset + new Point(cellsCollW / 2, cellsCollH / 2) ;
    }

    public Point getBlockingPivotCell() {
        return cell + cellToBlockOffset;
    }

    public Point getOffsetFromPivotCell() {
        return cellToBlockOffset;
    }

    public void calculateDefaultBottomCenterOffset() {
        Point blockingPivotBottomRightCell = getBlockingPivotCell() + new Point(cellsCollW - 1, 0);
        Vector2 blockingPivotCellBottomRightPos = GridExtensions.gridSpaceToWorldSpace(blockingPivotBottomRightCell,
                Constants.BATTLE_MAP_GRID_SPACE);
        // Stored relative to position, so getBottomCenter follows later moves without recomputing
        // the offset.
        bottomCenterOffset = blockingPivotCellBottomRightPos - new Vector2(0.0f, 0.081875f) - position;
    }

    public void calculateDefaultBlockingOffset() {
        Vector2 recCenter = TileUtils.convertCellInUnitDist(new Point(width / 2, 0));
        blockingOffset = recCenter - new Vector2(0.1375f, 0);
    }

    public void calculateBlockingCellOffset() {
        // Centers the collision footprint inside the full footprint; width 5 and cellsCollW 3 give
        // offsetX 1, and odd differences round toward zero.
        int offsetX = (width - cellsCollW) / 2;
        int offsetY = (height - cellsCollH) / 2;
        cellToBlockOffset = new Point(offsetX, offsetY);
    }

    public int getWidth() {
        return width;
    }

    public int getHeight() {
        return height;
    }

    public override void render() {
        base.render();
    }
}
