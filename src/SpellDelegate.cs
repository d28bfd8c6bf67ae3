/// <summary>
/// Callback signature that receives a single Spell and returns nothing.
/// </summary>
public delegate void SpellDelegate(Spell spell);
