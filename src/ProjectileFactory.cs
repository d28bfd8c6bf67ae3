/*
 * Makes the shots of units and defense buildings. Each projectile model has its own pool (named
 * after the model, where PlayerEntities frees spent projectiles) of copies of the projectile
 * prefab, carrying the component its ProjectileClass names: a wave ball that hurts everything it
 * rolls over, a ballistic shot, or a plain straight one.
 *
 * The shot starts above its shooter and flies to the point aimed at, at the shooter's current
 * target. What it does on impact comes from the model's ImpactBehaviour: damage (the default),
 * heal, poison, possession, revive, or damage and slowing. The shooter decides what it may hit:
 * attacking units hit the defender's units and buildings, defenses hit attacking units (and
 * corpses on the ground) in the air or on the ground as their model says.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProjectileFactory
{
	private const int POOL_START_SIZE = 2;
	private const int POOL_MAX_SIZE = 30;

	private BattleMap world;
	private Transform container;
	private GameObject refPrefab;
	private HashSet<string> pools;

	public ProjectileFactory(BattleMap world, Transform container)
	{
		this.world = world;
		this.container = container;
		refPrefab = Resources.Load<GameObject>(ResourcePaths.projectileRefPath);
		pools = new HashSet<string>();
	}

	//-----------------------------------------------------------------------------------
	public Projectile createProjectile(ProjectileModel projModel, Unit shooter, int damage, int damageRadius,
		int damage2, int damageRadius2, int damage3, int damageRadius3, Vector2 target, AbilityModel abModel = null)
	{
		ProjectileImpactBase impact = createImpactBehaviour(projModel, shooter.unitModel, null, shooter, abModel);
		bool revives = impact is ImpactReviveBehaviour;
		int targetId = targetIdOf(shooter.getTargetSys());

		Projectile projectile = newProjectile(projModel);
		projectile.init(world, shooter.getPlayer(), shooter.getID(), targetId, startPosOf(shooter, projModel), aimAt(target, projModel),
			damage, damageRadius, damage2, damageRadius2, damage3, damageRadius3,
			!revives, !revives, false, revives, true, true, projModel, impact);
		return projectile;
	}

	public Projectile createProjectile(ProjectileModel projModel, Building shooter, int damage, int damageRadius,
		int damage2, int damageRadius2, int damage3, int damageRadius3, Vector2 target)
	{
		BuildingModel model = shooter.buildingModel;
		ProjectileImpactBase impact = createImpactBehaviour(projModel, null, model, null, null);
		int targetId = targetIdOf(shooter.getTargetSys());

		Projectile projectile = newProjectile(projModel);
		projectile.init(world, shooter.getPlayer(), shooter.getID(), targetId, startPosOf(shooter, projModel), aimAt(target, projModel),
			damage, damageRadius, damage2, damageRadius2, damage3, damageRadius3,
			true, false, false, model.GroundTargets, model.GroundTargets, model.AirTargets, projModel, impact);
		return projectile;
	}

	//-----------------------------------------------------------------------------------
	private Projectile newProjectile(ProjectileModel projModel)
	{
		string poolName = projModel.Name;
		if (!pools.Contains(poolName))
		{
			PoolSystem.initPrefabPool(poolName, refPrefab, container, POOL_START_SIZE, POOL_MAX_SIZE);
			pools.Add(poolName);
		}
		GameObject go = PoolSystem.newObject(poolName);
		go.name = projModel.Name;
		if (container != null)
		{
			go.transform.SetParent(container);
		}

		switch (projectileClassOf(projModel))
		{
			case ProjectileClass.WaveBall:
				return getOrAdd<WaveBallProjectile>(go);
			case ProjectileClass.Ballistic:
				return getOrAdd<BallisticProjectile>(go);
			default:
				return getOrAdd<Projectile>(go);
		}
	}

	private static T getOrAdd<T>(GameObject go) where T : Projectile
	{
		T component = go.GetComponent<T>();
		if (component == null)
		{
			component = go.AddComponent<T>();
		}
		return component;
	}

	private enum ProjectileClass
	{
		Plain,
		Ballistic,
		WaveBall
	}

	private static ProjectileClass projectileClassOf(ProjectileModel projModel)
	{
		string clazz = projModel.ProjectileClass == null ? string.Empty : projModel.ProjectileClass.ToLowerInvariant();
		if (clazz.Contains("wave"))
		{
			return ProjectileClass.WaveBall;
		}
		if (clazz.Contains("ballistic") || projModel.IsBallistic)
		{
			return ProjectileClass.Ballistic;
		}
		return ProjectileClass.Plain;
	}

	//-----------------------------------------------------------------------------------
	// What the shot does when it lands, from the model's ImpactBehaviour.
	private static ProjectileImpactBase createImpactBehaviour(ProjectileModel projModel, UnitModel unitModel,
		BuildingModel buildingModel, Unit shooter, AbilityModel abModel)
	{
		string hitEffect = unitModel != null ? unitModel.HitEffect : buildingModel.HitEffect;
		if (abModel != null && !string.IsNullOrEmpty(abModel.HitEffect))
		{
			hitEffect = abModel.HitEffect;
		}

		string behaviour = projModel.ImpactBehaviour == null ? string.Empty : projModel.ImpactBehaviour.ToLowerInvariant();
		if (behaviour.Contains("slow"))
		{
			return unitModel != null ? new ImpactDamageAndSlowMovBehaviour(unitModel) : new ImpactDamageAndSlowMovBehaviour(buildingModel);
		}
		if (unitModel != null)
		{
			if (behaviour.Contains("heal"))
			{
				return new ImpactHealBehaviour(unitModel);
			}
			if (behaviour.Contains("poison"))
			{
				return new ImpactPoisonBehaviour(unitModel);
			}
			if (behaviour.Contains("revive"))
			{
				int buildingAssId = shooter != null && shooter.hasBuildingAssociated() ? shooter.getBuildingAssociated().getID() : 0;
				return new ImpactReviveBehaviour(unitModel, buildingAssId);
			}
		}
		if (behaviour.Contains("pose") || behaviour.Contains("posses"))
		{
			return new ImpactPosesBehaviour(hitEffect);
		}
		return new ImpactDamageBehaviour(hitEffect);
	}

	private static int targetIdOf(TargetingSystem targetingSystem)
	{
		if (targetingSystem != null && targetingSystem.isTargetPresent())
		{
			return targetingSystem.getTarget().getID();
		}
		return 0;
	}

	// Shots leave from the shooter's middle, raised by the model's start height.
	private static Vector2 startPosOf(BattleMapGameEntity shooter, ProjectileModel projModel)
	{
		return shooter.getBlockingCenter() + new Vector2(projModel.StartOffset, projModel.StartHeight);
	}

	// Models with RandomHitPosition land somewhere around the point aimed at (the same way in a
	// replay: the battle's deterministic random numbers are used).
	private static Vector2 aimAt(Vector2 target, ProjectileModel projModel)
	{
		if (!projModel.RandomHitPosition)
		{
			return target;
		}
		float dx = (Utils.genNextDeterministicRandNum(11) - 5) * 0.02f;
		float dy = (Utils.genNextDeterministicRandNum(11) - 5) * 0.01f;
		return target + new Vector2(dx, dy);
	}
}
