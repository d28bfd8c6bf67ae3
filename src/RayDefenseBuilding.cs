/*
 * Initialises a ray defense once, arming it with a WeaponRay inside a WeaponSystem when not yet
 * active.
 */
using UnityEngine;

public class RayDefenseBuilding : DefenseBuilding {

	public override void initDefense()
    {
        bool isDefenseActive = base.isDefenseActive();
        if (!isDefenseActive)
        {
            base.initDefense();
            float frecuencyOfAttack = buildingModel.AttackSpeed;
            int damagePerShoot = buildingModel.Damage;

            // The damage argument is 0 here, not the model's Damage; the interval is
            // 1/AttackSpeed, e.g. 4 gives 0.25.
            Weapon rifle = new WeaponRay(this, int.MaxValue, int.MaxValue, 0, (1 / frecuencyOfAttack));
            weaponSys = new WeaponSystem(this, 0, 1, 0, rifle);
        }
    }
}
