/// <summary>
/// A UnitFactory for heroes that loads its own prefab and reuses the shared hero pool in
/// PoolSystem. After the base setup, it gives the hero one weapon for each of its ten ability
/// hooks. Each named ability that has a projectile becomes an AbilityWeapon wrapping a projectile
/// weapon built by the base factory.
/// </summary>
public class UnitHeroFactory : UnitFactory {
    public UnitHeroFactory(BattleMap world, ComplementFactory complementFactory, UnityEngine.Transform container) : base(world, complementFactory, container) {
    }
    protected override void loadPrefabRef() {
        refPrefab = UnityEngine.Resources.Load<UnityEngine.GameObject>("items/units/heros/UnitHero");
    }
    protected override void initPool(UnityEngine.Transform container) {
        PoolSystem.initUnitHeroPrefabPool(refPrefab, container, 1, 0);
        // The shared pool is stored in prefabPool so the base factory takes hero objects from it.
        prefabPool = PoolSystem.unitHeroPrefabPool;
    }
    protected override Unit initUnitComponent(UnityEngine.GameObject gameObject, Player p, UnitModel unitModel, Unit unit, int id, bool atkRole, bool readyForBattle) {
        // The base setup runs first, so the unit is initialised before the ability weapons are
        // added.
        base.initUnitComponent(gameObject, p, unitModel, unit, id, atkRole, readyForBattle);
        // Each hook gets damage 0, attack speed 0 and int.MaxValue shots, so the projectile
        // weapon's shots are effectively unlimited. A hook with no ability name yields a null
        // weapon.
        addWeapon(unit, weaponFromAbility(unit, unitModel, 0, 0f, int.MaxValue, unitModel.OnSpawn));
        addWeapon(unit, weaponFromAbility(unit, unitModel, 0, 0f, int.MaxValue, unitModel.OnTargetKill));
        addWeapon(unit, weaponFromAbility(unit, unitModel, 0, 0f, int.MaxValue, unitModel.OnDeath));
        addWeapon(unit, weaponFromAbility(unit, unitModel, 0, 0f, int.MaxValue, unitModel.OnTargetDeath));
        addWeapon(unit, weaponFromAbility(unit, unitModel, 0, 0f, int.MaxValue, unitModel.OnClick));
        addWeapon(unit, weaponFromAbility(unit, unitModel, 0, 0f, int.MaxValue, unitModel.OnHit));
        addWeapon(unit, weaponFromAbility(unit, unitModel, 0, 0f, int.MaxValue, unitModel.OnAfterHit));
        addWeapon(unit, weaponFromAbility(unit, unitModel, 0, 0f, int.MaxValue, unitModel.OnHitFirst));
        addWeapon(unit, weaponFromAbility(unit, unitModel, 0, 0f, int.MaxValue, unitModel.OnGetHit));
        addWeapon(unit, weaponFromAbility(unit, unitModel, 0, 0f, int.MaxValue, unitModel.OnHitFirstEver));
        return unit;
    }
    /// <summary>
    /// Returns null when abilityName is null or empty, or when the named ability has no Projectile.
    /// Otherwise it looks the ability up with FindByName and wraps the projectile weapon from
    /// createWeapon in an AbilityWeapon.
    /// </summary>
    private Weapon weaponFromAbility(Unit unit, UnitModel unitModel, int damageTotal, float attackSpeedTotal, int maxShoots, string abilityName) {
        Weapon weapon = null;
        if (!string.IsNullOrEmpty(abilityName)) {
            AbilityModel ability = BaseModel<AbilityModel>.FindByName(abilityName, 1);
            if (!string.IsNullOrEmpty(ability.Projectile)) {
                Weapon projectileWeapon = createWeapon(unit, unitModel, damageTotal, attackSpeedTotal, ability.Projectile, maxShoots);
                weapon = new AbilityWeapon(projectileWeapon);
            }
        }
        return weapon;
    }
}
