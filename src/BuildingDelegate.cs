/// <summary>
/// Callback type for any handler that receives one Building and returns nothing.
/// </summary>
public delegate void BuildingDelegate(Building building);
