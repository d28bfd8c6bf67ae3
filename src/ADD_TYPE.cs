/*
 * Changes given to BuildingClassesCounter.Add: a building of a class appears or is destroyed.
 */
public static class ADD_TYPE
{
	public const short CONSTRUCTION = 1;
	public const short DESTRUCTION = -1;
}
