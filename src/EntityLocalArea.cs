/*
 * The ground of a building that its units walk on (an army camp's yard): the footprint from its
 * lower-left cell to its top-right cell, in battle-map cells, and the cell where units enter it
 * (the middle of its lower-left side, which faces the village).
 */
public class EntityLocalArea
{
	public Point lowerLeft;
	public Point topRight;
	public Point entranceCell;
	public int cellsCollW;
	public int cellsCollH;

	public EntityLocalArea(Point lowerLeft, int width, int height, int cellsCollW, int cellsCollH) {
		this.lowerLeft = lowerLeft;
		this.topRight = lowerLeft + new Point(width - 1, height - 1);
		this.entranceCell = lowerLeft + new Point(0, height / 2);
		this.cellsCollW = cellsCollW;
		this.cellsCollH = cellsCollH;
	}

	public static EntityLocalArea create(BattleMapGameEntity entity) {
		return new EntityLocalArea(entity.cell, entity.width, entity.height, entity.cellsCollW, entity.cellsCollH);
	}
}
