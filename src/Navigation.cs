/*
 * Values of the navigation grids: a free cell holds NULL, an occupied one the TID of what stands there.
 */
public static class Navigation
{
	public const int NULL = 0;
}
