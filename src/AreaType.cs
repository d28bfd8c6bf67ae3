/*
 * The kinds of cell that the debug map editor paints: free ground, or ground where no unit may be
 * deployed (an extra spawn protection area).
 */
public enum AreaType
{
	free,
	spawnProtection
}
