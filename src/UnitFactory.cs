/*
 * Makes the units of the battle map from the unit pool (copies of the unit prefab). The unit's
 * model decides how it fights:
 *  - combat range: shooters (attack range above 1) keep their distance (ArcherCombatRange), wide
 *    units fight from a tile away (BigMeleeCombatRange), the others hand to hand
 *    (SmallMeleeCombatRange);
 *  - search policy: shooters end their searches where a building is in range
 *    (RangeUnitSearchTerminationPolices), the others next to it (MeleeUnitSearchTerminationPolices);
 *  - weapons: a projectile weapon for models with a projectile (and a second one for Projectile2),
 *    chain lighting, a fire line, a suicide charge for hand-to-hand units with area damage, a
 *    mana stealing sword for units that gain mana per hit, a sword otherwise; mind controllers
 *    also get their possession weapon. Unit weapons shoot on the action frame of the attack
 *    animation, so they have no rate of fire of their own;
 *  - goal evaluators: attackers in battle look for buildings (captains) or wait for their captain
 *    (the others), attack their targets, get out of obstructed places, follow spells and stop at
 *    the end of the battle; defenders wait at their camp and attack what comes; village units
 *    wait at their camp or follow the level editor.
 * Units in battle get a hit-point bar.
 */
using UnityEngine;

public class UnitFactory
{
	private const int POOL_START_SIZE = 10;
	private const int POOL_MAX_SIZE = 150;

	protected BattleMap world;
	protected ComplementFactory complementFactory;
	protected GameObject refPrefab;
	protected PrefabPool prefabPool;

	public UnitFactory(BattleMap world, ComplementFactory complementFactory, Transform container)
	{
		this.world = world;
		this.complementFactory = complementFactory;
		loadPrefabRef();
		initPool(container);
	}

	protected virtual void loadPrefabRef()
	{
		refPrefab = Resources.Load<GameObject>(ResourcePaths.unitRefPath);
	}

	protected virtual void initPool(Transform container)
	{
		PoolSystem.initUnitPrefabPool(refPrefab, container, POOL_START_SIZE, POOL_MAX_SIZE);
		prefabPool = PoolSystem.unitPrefabPool;
	}

	//-----------------------------------------------------------------------------------
	public Unit createUnit(UnitModel unitModel, int id, Player p, bool atkRole, bool readyForBattle)
	{
		GameObject unitObj = prefabPool.newObject();
		unitObj.name = unitModel.Name;
		unitObj.SetActive(true);

		Unit unit = unitObj.GetComponent<Unit>();
		if (unit == null)
		{
			unit = unitObj.AddComponent<Unit>();
		}
		return initUnitComponent(unitObj, p, unitModel, unit, id, atkRole, readyForBattle);
	}

	protected virtual Unit initUnitComponent(GameObject gameObject, Player p, UnitModel unitModel, Unit unit, int id, bool atkRole, bool readyForBattle)
	{
		CombatRangeBehavior combatRange = createCombatRange(unitModel);
		IUnitSearchTerminationPolices polices = createSearchPolices(unit, unitModel);
		Weapon weapon = createWeapon(unit, unitModel, unitModel.Damage, 0f, unitModel.Projectile, int.MaxValue);

		unit.init(world, p, unitModel, combatRange, polices, weapon, unitModel.Hitpoints, atkRole, readyForBattle, id);

		if (!string.IsNullOrEmpty(unitModel.Projectile2))
		{
			addWeapon(unit, createWeapon(unit, unitModel, unitModel.Projectile2Damage, 0f, unitModel.Projectile2, int.MaxValue));
		}
		if (unitModel.ImMineController)
		{
			addWeapon(unit, new WeaponMindController(unit));
		}

		setGoalEvaluators(unit, atkRole, readyForBattle);

		if (readyForBattle)
		{
			unit.hpBar = complementFactory.createHPBar(unit, unitModel.TID.isHero());
		}
		return unit;
	}

	//-----------------------------------------------------------------------------------
	protected CombatRangeBehavior createCombatRange(UnitModel unitModel)
	{
		int attackRange = Mathf.Max(1, unitModel.AttackRange);
		int aggroRange = attackRange + UnitSensorMemory.AGGRO_RANGE_EXTRA;
		if (unitModel.AttackRange > 1)
		{
			return new ArcherCombatRange(world, unitModel.Name, aggroRange, attackRange, 0);
		}
		if (unitModel.Width > 1)
		{
			return new BigMeleeCombatRange(world, unitModel.Name, aggroRange, attackRange);
		}
		return new SmallMeleeCombatRange(world, unitModel.Name, aggroRange, attackRange);
	}

	protected IUnitSearchTerminationPolices createSearchPolices(Unit unit, UnitModel unitModel)
	{
		if (unitModel.AttackRange > 1)
		{
			return new RangeUnitSearchTerminationPolices(unit, unitModel.AttackRange);
		}
		return new MeleeUnitSearchTerminationPolices(unit);
	}

	//-----------------------------------------------------------------------------------
	protected void addWeapon(Unit unit, Weapon weapon)
	{
		if (weapon != null && unit.getWeaponSys() != null)
		{
			unit.getWeaponSys().addWeapon(weapon);
		}
	}

	protected Weapon createWeapon(Unit unit, UnitModel unitModel, int damage, float attackSpeed, string projectile, int maxShoots)
	{
		if (!string.IsNullOrEmpty(projectile))
		{
			ProjectileModel projModel = BaseModel<ProjectileModel>.FindByName(projectile);
			if (projModel != null)
			{
				return new WeaponProjectile(unit, maxShoots, maxShoots, projModel, damage);
			}
			Debug.LogError("Unit " + unitModel.Name + " shoots projectile " + projectile + " that the projectiles table does not have");
		}
		if (unitModel.ChainLightingRad > 0)
		{
			return new WeaponChainLighting(unit, maxShoots, maxShoots, damage, attackSpeed);
		}
		if (unitModel.FireLength > 0)
		{
			return new WeaponFireLine(unit, maxShoots, maxShoots, damage, attackSpeed);
		}
		if (unitModel.DamageRadius > 0)
		{
			// hand-to-hand area damage: the unit blows itself up on its target
			return new WeaponSuicide(unit, maxShoots, maxShoots, damage, attackSpeed);
		}
		if (unitModel.ExtraManaPerHit > 0)
		{
			return new MagicWeaponSword(unit, maxShoots, maxShoots, damage, attackSpeed);
		}
		return new WeaponSword(unit, maxShoots, maxShoots, damage, attackSpeed);
	}

	//-----------------------------------------------------------------------------------
	protected void setGoalEvaluators(Unit unit, bool atkRole, bool readyForBattle)
	{
		var brain = unit.getBrain();
		if (brain == null)
		{
			return;
		}
		brain.GoalEvaluators.Clear();

		if (!readyForBattle)
		{
			brain.GoalEvaluators.Add(new WaitGoalEvaluator(1f));
			brain.GoalEvaluators.Add(new EditingModeGoalEvaluator(1f));
			return;
		}

		bool inBattle = world.getAttackManager() != null;
		if (atkRole)
		{
			brain.GoalEvaluators.Add(new BuildingDetectionGoalEvaluator(1f));
			brain.GoalEvaluators.Add(new WaitForBuildingGoalEvaluator(1f));
			brain.GoalEvaluators.Add(new AttackTargetGoalEvaluator(1f));
			brain.GoalEvaluators.Add(new AttackBuildingGoalEvaluator(1f));
			brain.GoalEvaluators.Add(new AffectedByTriggerGoalEvaluator(1f));
		}
		else
		{
			brain.GoalEvaluators.Add(new WaitStaticGoalEvaluator(1f));
			brain.GoalEvaluators.Add(new AttackTargetGoalEvaluator(1f));
		}
		brain.GoalEvaluators.Add(new ImInObstructedAreaGoalEvaluator(1f));
		if (inBattle)
		{
			brain.GoalEvaluators.Add(new EndBattleGoalEvaluator(1f));
		}
	}
}
