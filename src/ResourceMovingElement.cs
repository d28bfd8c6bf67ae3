/// <summary>
/// Declares a callback taking a building, resource and count, plus three search outcomes.
/// </summary>
public delegate void ResourceStolenDelegate(Building buildingRes, EResource res, int stolen);

public enum SearchTerminationResults
{
	tid_found,
	tid_continue,
	tid_do_nothing
}
