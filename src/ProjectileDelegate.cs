/// <summary>
/// Delegate type for callbacks that receive the Projectile concerned.
/// </summary>
public delegate void ProjectileDelegate (Projectile projectile);
