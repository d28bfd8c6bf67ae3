/*
 * What one cycle of a sliced path search reports to PathManager: the search is still running,
 * it ended on its target (a building or a cell), or it ended with nothing reachable.
 */
public enum Search
{
	SEARCH_IN_PROGRESS = 0,
	TARGET_FOUND = 1,
	TARGET_NOT_FOUND = 2
}
