/*
 * Kinds of weapon a WeaponSystem holds (Weapon.getWeaponType() is an int).
 */
public static class WeaponType
{
	public const int defaultMelee = 0;
	public const int defaultRanged = 1;
	public const int fireLine = 2;
}
