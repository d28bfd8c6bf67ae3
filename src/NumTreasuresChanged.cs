/// <summary>
/// Delegate type for callbacks given a ChestModel and its treasure count as an int.
/// </summary>
public delegate void NumTreasuresChanged(ChestModel chestModel, int nTreasures);
