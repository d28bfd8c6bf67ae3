/*
 * Builds a single-weapon defense the first time it is initialised: a WeaponRayExtended dealing the
 * model's damage, wrapped in a WeaponSystem.
 */
using UnityEngine;

public class PointAndRayDefenseBuilding : DefenseBuilding {

    public override void initDefense()
    {
        bool isDefenseActive = base.isDefenseActive();
        // Skips an already active defense, so repeated calls keep the existing weapon system.
        if (!isDefenseActive)
        {
            base.initDefense();
            float frecuencyOfAttack = buildingModel.AttackSpeed;
            int damagePerShoot = buildingModel.Damage;

            // Float division gives the attack interval, e.g. AttackSpeed 2 yields 0.5.
            Weapon rifle = new WeaponRayExtended(this, int.MaxValue, int.MaxValue, buildingModel.Damage, (1 / frecuencyOfAttack));
            weaponSys = new WeaponSystem(this, 0, 1, 0, rifle);
        }
    }
}
