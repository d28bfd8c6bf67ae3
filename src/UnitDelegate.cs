/// <summary>
/// Callback signature for any method that takes a Unit and returns nothing.
/// </summary>
public delegate void UnitDelegate(Unit unit);
