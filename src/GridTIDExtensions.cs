/*
 * Grid lookups by TID: the navigation grids hold the TID of what stands on each cell.
 */
public static class GridTIDExtensions
{
	public static bool isValue(this Grid grid, int col, int row, TID value)
	{
		return grid.isValue(col, row, (int)value);
	}
}
