/// <summary>
/// Criteria a unit search checks: whether a building of given size, corner and side settings fits,
/// and range rules.
/// </summary>
public interface IUnitSearchTerminationPolices
{
	bool satisfiesBuilding (Building building, int height, int width, bool includeCorners, Side sides);
	bool takeAccountRanges ();
	bool satisfiesRange (int range);
}
