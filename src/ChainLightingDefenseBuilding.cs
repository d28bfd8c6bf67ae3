/// <summary>
/// Gives this defense a chain-lightning weapon that deals the model's damage at an interval of 1 /
/// AttackSpeed; for example, speed 2 gives 0.5.
/// </summary>
public class ChainLightingDefenseBuilding : DefenseBuilding{
    public override void initDefense() {
        base.initDefense();
        float attackSpeed = buildingModel.AttackSpeed;
        int damage = buildingModel.Damage;
        Weapon battery = new WeaponChainLighting(this, int.MaxValue, int.MaxValue, damage, 1 / attackSpeed);
        weaponSys = new WeaponSystem(this, 0, 1, 0, battery);
    }

}
