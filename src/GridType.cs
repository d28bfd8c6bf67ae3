/// <summary>
/// Names ten grid kinds, among them NavGrid, SpawnProtectionArea, the BigMap grids and MapScene.
/// Their values run from 0 to 9 in declared order.
/// </summary>
public enum GridType
{
	NavGrid,
	HrchyGridNavGraph,
	SpawnProtectionArea,
	HrchyRangeGRid,
	BigMapGridNavGraph,
	BigMapSectorGrid,
	BigMapLOD1Grid,
	BigMapLOD2Grid,
	BigMapGrid,
	MapScene,
}
