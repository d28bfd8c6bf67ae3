/// <summary>
/// Contract that answers whether a given Unit is at the holder's building.
/// </summary>
public interface IUnitHolder
{
	bool isAtBuilding (Unit u);
}
