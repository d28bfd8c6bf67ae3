/*
 * Fixed numbers of the game. The battle map is an isometric grid of 160 columns by 180 rows of
 * small tiles (0.275 x 0.16375 world units; a cell's position is its centre), and a hierarchical
 * grid over it whose cells are 4 x 4 small tiles (40 x 45; the navigation and range grids of
 * Map). Both grids share the map's lower-left corner (0, 16.94), the corner BattleMap's spatial
 * hash starts at.
 */
public static class Constants
{
	public const float TILE_SIZE_X = 0.275f;
	public const float TILE_SIZE_Y = 0.16375f;
	private const float MAP_LOWER_LEFT_X = 0f;
	private const float MAP_LOWER_LEFT_Y = 16.94f;

	public static readonly GridSpace BATTLE_MAP_GRID_SPACE = createGridSpace(TID.TID_BATTLE_MAP_GRID_SPACE, 160, 180, 1);
	public static readonly GridSpace BATTLE_MAP_HRCHY_GRID_SPACE = createGridSpace(TID.TID_BATTLE_MAP_HRCHY_GRID_SPACE, 40, 45, 4);

	// length of a tile's side (its edge from one corner to the next) in world units
	public static readonly float HYPOTENUSE_TILE_SIZE = (float)System.Math.Sqrt(TILE_SIZE_X * TILE_SIZE_X / 4f + TILE_SIZE_Y * TILE_SIZE_Y / 4f);

	// where buildings may stand (small grid; toRight/toTop are exclusive)
	public static readonly LimitSpace BUILDING_LIMIT_SPACE = new LimitSpace(8, 28, 152, 172);
	// where environment (trees, forests) may stand: the whole small grid
	public static readonly LimitSpace TREE_LIMIT_SPACE = new LimitSpace(0, 0, 160, 180);

	// false: the full game (quest chests are loaded and progress)
	public static bool COC_VERSION = false;

	// part of a collector's resource that an attacker can steal (set from the town-hall level
	// when a village is prepared for battle)
	public static float COLLECTOR_EFFECTIVE_STOLEN = 1f;

	// crown ranges offered in turn when looking for an opponent: {below, above} the player's crowns
	public static readonly int[,] CROWNS_BASKET_MIN_MAX_ARR = new int[,] { { 100, 100 }, { 200, 200 }, { 400, 400 } };
	// part of the town-hall level's MatchMakingBase that an opponent's points may differ by
	public const float MATCH_MAKING_POINTS_RANGE_PC = 0.2f;

	private static GridSpace createGridSpace(TID tid, int numCols, int numRows, int oneHrchTileIsXTiles) {
		float tileSizeX = TILE_SIZE_X * oneHrchTileIsXTiles;
		float tileSizeY = TILE_SIZE_Y * oneHrchTileIsXTiles;
		// cell (0,0) is the leftmost cell: half a tile right of the map's left corner, and as
		// high as the map's left corner, numCols half tiles above its bottom
		float startX = MAP_LOWER_LEFT_X + tileSizeX / 2f;
		float startY = MAP_LOWER_LEFT_Y + numCols * tileSizeY / 2f;
		return new GridSpace(tid, startX, startY, MAP_LOWER_LEFT_X, MAP_LOWER_LEFT_Y,
			tileSizeX, tileSizeY, numCols, numRows, oneHrchTileIsXTiles);
	}
}
