/// <summary>
/// Pairs a unit with a flag saying whether it is at a building.
/// </summary>
public class UnitHolderInfo {

	public Unit unit;
	public bool isAtBuilding;

	public UnitHolderInfo(Unit u, bool isAtBuilding) {
		this.unit = u;
		this.isAtBuilding = isAtBuilding;
	}
}
