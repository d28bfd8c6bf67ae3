/// <summary>
/// Gives access to an attacker's sensor memory, targeting system and weapon system through three
/// getters.
/// </summary>
public interface IAttackSystem
{
	SensorMemory getSensorMem ();
	TargetingSystem getTargetSys ();
	WeaponSystem getWeaponSys ();	
}
