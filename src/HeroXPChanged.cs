/// <summary>
/// Delegate type for callbacks that receive a single int, heroXP.
/// </summary>
public delegate void HeroXPChanged(int heroXP);
