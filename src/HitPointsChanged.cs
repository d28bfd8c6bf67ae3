/// <summary>
/// Delegate type for callbacks given the current and maximum hit points as two ints.
/// </summary>
public delegate void HitPointsChanged(int curHP, int maxHP);
