/// <summary>
/// Callback signature that receives a TID and a level and returns nothing.
/// </summary>
public delegate void TreasureCollected(TID tid, int level);
