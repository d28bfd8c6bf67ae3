/*
 * Weapons that units and buildings fire, built on an abstract Weapon holding ammo, damage tiers
 * and a frame-count cooldown. Most shootAt overrides check remaining shots and isReadyForNextShot,
 * decrement ammo, reset the cooldown, then deliver damage by messages, chain lightning, a fire
 * line or effects. AbilityWeapon forwards to another weapon's shootAbilityAt. WeaponDesirability
 * maps weapon TIDs to functions scoring how attractive an entity is as a target.
 */
using EvtaDor.Abilities;
using EvtaDor.Messages;
using UnityEngine;

/// <summary>
/// Copies the wrapped weapon's type, ammo, max shots, unit owner, damage and rate of fire;
/// setAbility must run before shootAt, which reads abs.Model.
/// </summary>
public class AbilityWeapon : Weapon
{
	private AbilityProjectileComp abs;

	private Weapon wrapper;

	public AbilityWeapon(Weapon w)
		: base(w.getWeaponType(), w.getNumShootsRemaining(), w.getMaxShoots(), w.unitOwner, w.damage, w.getRateOfFire())
	{
		wrapper = w;
	}

	public void setAbility(AbilityProjectileComp ab)
	{
		abs = ab;
	}

	public override void shootAt(Vector2 pos)
	{
		AbilityModel model = abs.Model;
		wrapper.shootAbilityAt(pos, model);
	}

	/// <summary>
	/// Returns the stored score once, then zeroes it. After
	/// setNextDesirabilityScoreForNextShootToMax the next query gets 1, and later ones get 0 until
	/// it is set again.
	/// </summary>
	public override float getDesirability(BattleMapGameEntity entity)
	{
		float result = dLastDesirabilityScore;
		dLastDesirabilityScore = 0f;
		return result;
	}

	public void setNextDesirabilityScoreForNextShootToMax()
	{
		dLastDesirabilityScore = 1f;
	}
}
public class AoEWeapon : Weapon
{
	public interface IAoEOnShoot
	{
		void onShoot(AoEWeapon aoeWeapon);
	}

	public GameTrigger.TriggerInfo profile;

	private bool isStatic;

	private IAoEOnShoot aoeShootEffect;

	/// <summary>
	/// nShoots and maxShoots are not used: the base always receives type 14 and int.MaxValue for
	/// both counts.
	/// </summary>
	public AoEWeapon(Building owner, int nShoots, int maxShoots, int damage, int damage2, int damage3, float rateOfFire, GameTrigger.TriggerInfo info)
		: base(14, int.MaxValue, int.MaxValue, owner, damage, damage2, damage3, rateOfFire)
	{
		profile = info;
	}

	public void setShootBehaviour(IAoEOnShoot shootB)
	{
		aoeShootEffect = shootB;
	}

	public override void shootAt(Vector2 pos)
	{
		if (numShootsRemaining() > 0 && isReadyForNextShot())
		{
			numShootsLeft--;
			UpdateTimeWeaponIsNextAvailable();
			Vector2 center = buildingOwner.getBlockingCenter();
			// setShootBehaviour must have been called first. The effect is then centered on the
			// owner with radius profile.radiusMax and lasts 0.2.
			aoeShootEffect.onShoot(this);
			EffectArgs effectArgs = new EffectArgs();
			effectArgs.Add(EffKey.origin_x, center.x);
			effectArgs.Add(EffKey.origin_y, center.y);
			effectArgs.Add(EffKey.radius, profile.radiusMax);
			effectArgs.Add(EffKey.duration, 0.2f);
			Locator.getEffectSys().playEffect(buildingOwner.buildingModel.AttackEffect, effectArgs, false);
		}
	}
}
public class MagicWeaponSword : WeaponSword
{
	public MagicWeaponSword(Unit owner, int nShoots, int maxShoots, int damage, float rateOfFire)
		: base(owner, nShoots, maxShoots, damage, rateOfFire)
	{
	}

	public override void shootAt(Vector2 pos)
	{
		if (numShootsRemaining() > 0 && isReadyForNextShot())
		{
			base.shootAt(pos);
			// Mana is granted at the aimed point only for the main player's units whose model
			// gives ExtraManaPerHit above zero.
			if (unitOwner.getPlayer().isMainPlayer() && unitOwner.unitModel.ExtraManaPerHit > 0)
			{
				unitOwner.battleMap.getAttackManager().getBattleController().gainMana(unitOwner.unitModel.ExtraManaPerHit, pos.x, pos.y);
			}
		}
	}
}
public abstract class Weapon
{
	protected float dLastDesirabilityScore;

	public Building buildingOwner;

	public Unit unitOwner;

	public bool isUnit;

	protected int type;

	protected int numShootsLeft;

	protected int maxShoots;

	/// <summary>
	/// Frames left before the next shot; isReadyForNextShot counts it down once per call.
	/// </summary>
	protected int frameNextShootAvaliable;

	protected float rateOfFire;

	public int damage;

	public int damage2;

	public int damage3;

	protected int defaultDamage;

	protected int incDamageTimes;

	private Weapon(int weaponType, int numStartShoots, int maxShoots, int damage, float rateOfFire = 0f)
	{
		type = weaponType;
		numShootsLeft = numStartShoots;
		this.maxShoots = maxShoots;
		this.damage = damage;
		// Kept so setDefaultDamage can restore the starting damage.
		defaultDamage = damage;
		this.rateOfFire = rateOfFire;
		dLastDesirabilityScore = 0f;
		frameNextShootAvaliable = 0;
	}

	public Weapon(int gunType, int numStartShoots, int maxShoots, Unit owner, int damage, float rateOfFire = 0f)
		: this(gunType, numStartShoots, maxShoots, damage, rateOfFire)
	{
		unitOwner = owner;
		isUnit = true;
	}

	public Weapon(int gunType, int numStartShoots, int maxShoots, Building owner, int damage, int damage2, int damage3, float rateOfFire = 0f)
		: this(gunType, numStartShoots, maxShoots, damage, rateOfFire)
	{
		buildingOwner = owner;
		isUnit = false;
		this.damage2 = damage2;
		this.damage3 = damage3;
	}

	public abstract void shootAt(Vector2 pos);

	public virtual void shootAbilityAt(Vector2 pos, AbilityModel abModel)
	{
	}

	public virtual void render()
	{
	}

	public virtual double getDesirability(double DistToTarget)
	{
		return 0.0;
	}

	public virtual float getDesirability(BattleMapGameEntity entity)
	{
		return 0f;
	}

	public double getLastDesirabilityScore()
	{
		return dLastDesirabilityScore;
	}

	public int getNumShootsRemaining()
	{
		return numShootsLeft;
	}

	protected void decrementNumRounds()
	{
		if (numShootsLeft > 0)
		{
			numShootsLeft--;
		}
	}

	public int getWeaponType()
	{
		return type;
	}

	protected bool isReadyForNextShot()
	{
		// With a positive rate every call uses up one frame and reports ready at zero or below.
		// After a reset to 30 frames, the 30th call is ready. A rate of zero means always ready.
		return (rateOfFire > 0f) ? (--frameNextShootAvaliable <= 0) : true;
	}

	protected void UpdateTimeWeaponIsNextAvailable()
	{
		if (rateOfFire > 0f)
		{
			// Sixty frames per unit of rate, so 0.5 gives 30.
			frameNextShootAvaliable = (int)(60f * rateOfFire);
		}
	}

	public virtual bool AimAt(Vector2 target)
	{
		return true;
	}

	protected virtual void incrementShootsShooted(int num)
	{
		numShootsLeft += num;
		// Keeps ammo between 0 and maxShoots, so adding 5 to 8 with a max of 10 leaves 10.
		numShootsLeft = Mathf.Clamp(numShootsLeft, 0, maxShoots);
	}

	protected int numShootsRemaining()
	{
		return numShootsLeft;
	}

	protected virtual void initializeFuzzyModule()
	{
	}

	public float getRateOfFire()
	{
		return rateOfFire;
	}

	protected bool tryPreferedTarget(ref int damage)
	{
		int preferedTargetDamageMod = 0;
		// Asks the unit owner's target system when unitOwner tests true, else the building
		// owner's. A preferred target multiplies damage by the modifier, so 20 with a modifier of
		// 3 becomes 60.
		bool preferred = unitOwner ? unitOwner.getTargetSys().isPreferedTarget(ref preferedTargetDamageMod) : buildingOwner.getTargetSys().isPreferedTarget(ref preferedTargetDamageMod);
		if (preferred)
		{
			damage *= preferedTargetDamageMod;
		}
		return preferred;
	}

	public void setDamage(int newDamage)
	{
		damage = newDamage;
	}

	public int getDefaultDamage()
	{
		return defaultDamage;
	}

	public int getDamage()
	{
		return damage;
	}

	public void setDefaultDamage()
	{
		damage = defaultDamage;
		incDamageTimes = 0;
	}

	public void setRateOfFire(float rateOF)
	{
		if (rateOF == rateOfFire)
		{
			return;
		}
		if (rateOF == 0f)
		{
			// Zero becomes float.Epsilon so rateOfFire stays positive and the countdown keeps
			// running.
			rateOF = float.Epsilon;
		}
		int oldFrames = (int)(rateOfFire * 60f);
		// Shifts the pending countdown by the change in cooldown length: countdown 40, old rate 1
		// and new rate 0.5 give 40 - 60 + 30 = 10.
		frameNextShootAvaliable -= oldFrames;
		rateOfFire = rateOF;
		frameNextShootAvaliable += (int)(rateOfFire * 60f);
	}

	public void setShoots(int shoots)
	{
		numShootsLeft = shoots;
	}

	public int getMaxShoots()
	{
		return maxShoots;
	}

	public virtual void dispose()
	{
	}
}
public class WeaponBeam : Weapon
{
	private int dgmMult;

	private int phase;

	private bool running;

	private int beamEffId;

	private int lastTargetId;

	/// <summary>
	/// Ammo starts at int.MaxValue, so int.MaxValue minus numShootsLeft counts the hits made so
	/// far.
	/// </summary>
	public WeaponBeam(Building owner, int damage, float rateOfFire)
		: base((int)TID.TID_WEAPON_BEAM, int.MaxValue, int.MaxValue, owner, damage, 0, 0, rateOfFire)
	{
		EffectArgs effectArgs = new EffectArgs();
		effectArgs.Add(EffKey.owner_id, owner.getID());
		beamEffId = Locator.getEffectSys().playEffect(buildingOwner.buildingModel.AttackEffect, effectArgs, true);
	}

	public override void shootAt(Vector2 pos)
	{
		if (isReadyForNextShot() && numShootsLeft > 0)
		{
			// Taken before the decrement, so the first shot sees 0 hits and binds the effect to
			// the target and phase, then resumes it.
			int hits = int.MaxValue - numShootsLeft;
			// dgmMult is 0 until setDmgMultiplier runs. Example: DamageAfter3Hits 15 with
			// multiplier 2 deals 30 per hit.
			int hitDamage = getDamagPerHits() * dgmMult;
			numShootsLeft--;
			UpdateTimeWeaponIsNextAvailable();
			BattleMapGameEntity target = buildingOwner.getTargetSys().getTarget();
			if (hits == 0)
			{
				lastTargetId = target.getID();
				Locator.getEffectSys().updateEffectArgs(beamEffId, new EffectArgs
				{
					{
						EffKey.target_id,
						lastTargetId
					},
					{
						EffKey.phase,
						phase
					}
				});
				Locator.getEffectSys().resumeEffect(beamEffId);
			}
			else if (target.getID() != lastTargetId)
			{
				Locator.getEffectSys().updateEffectArgs(beamEffId, new EffectArgs
				{
					{
						EffKey.target_id,
						target.getID()
					}
				});
			}
			running = true;
			SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0, buildingOwner.getID(), target.getID(), MessageType.Msg_TakeHitPoints, hitDamage, true, true);
		}
	}

	public int getDamagPerHits()
	{
		int hits = int.MaxValue - numShootsLeft;
		// Hits 0–2 use Damage, 3–8 DamageAfter3Hits, 9 and over DamageAfter9Hits.
		if (hits >= 9)
		{
			return buildingOwner.buildingModel.DamageAfter9Hits;
		}
		if (hits >= 3)
		{
			return buildingOwner.buildingModel.DamageAfter3Hits;
		}
		return buildingOwner.buildingModel.Damage;
	}

	public void stop()
	{
		if (running)
		{
			Locator.getEffectSys().pauseEffect(beamEffId);
			running = false;
		}
	}

	public override void dispose()
	{
		base.dispose();
		Locator.getEffectSys().removeEffect(beamEffId, null);
	}

	public void setDmgMultiplier(int mult)
	{
		dgmMult = mult;
	}

	public void setPhase(int phase)
	{
		this.phase = phase;
		// When not running, the phase is stored and sent with the first shot's arguments.
		if (running)
		{
			Locator.getEffectSys().updateEffectArgs(beamEffId, new EffectArgs
			{
				{
					EffKey.phase,
					phase
				}
			});
		}
	}
}
public class WeaponChainLighting : Weapon
{
	private ChainLighting chLighting;

	public WeaponChainLighting(Building owner, int nShoots, int maxShoots, int damage, float rateOfFire)
		: base((int)TID.TID_WEAPON_CHAIN_LIGHTING, nShoots, maxShoots, owner, damage, 0, 0, rateOfFire)
	{
		// Each owner type builds its own chain helper using the model's ChainLightingRad.
		chLighting = new ChainLightingBuilding(buildingOwner, damage, buildingOwner.buildingModel.ChainLightingRad);
	}

	public WeaponChainLighting(Unit owner, int nShoots, int maxShoots, int damage, float rateOfFire)
		: base((int)TID.TID_WEAPON_CHAIN_LIGHTING, nShoots, maxShoots, owner, damage, rateOfFire)
	{
		chLighting = new ChainLightingUnit(unitOwner, damage, unitOwner.unitModel.ChainLightingRad);
	}

	public ChainLighting ChainLighting => chLighting;

	public override void shootAt(Vector2 pos)
	{
		if (numShootsRemaining() > 0 && isReadyForNextShot())
		{
			numShootsLeft--;
			UpdateTimeWeaponIsNextAvailable();
			int damage = this.damage;
			// Damage is adjusted in a local copy, so the weapon's damage field stays unchanged.
			tryPreferedTarget(ref damage);
			BattleMapGameEntity target = ((!unitOwner) ? buildingOwner.getTargetSys().getTarget() : unitOwner.getTargetSys().getTarget());
			if ((bool)target)
			{
				// The chain is reset and given the adjusted damage before each firing.
				chLighting.reset();
				chLighting.setDamage(damage);
				chLighting.fire(target);
				if ((bool)unitOwner)
				{
					Locator.getEffectSys().playEffect(unitOwner.unitModel.AttackEffect, null, false);
				}
				else
				{
					Locator.getEffectSys().playEffect(buildingOwner.buildingModel.AttackEffect, null, false);
				}
			}
		}
	}
}
public static class WeaponDesirability
{
	public delegate float WeaponDesirabilityFunc(Unit unitOwner, BattleMapGameEntity entity);

	/// <summary>
	/// Barrel and super barrel share one function, and unknown TIDs fall back to the projectile
	/// default.
	/// </summary>
	public static WeaponDesirabilityFunc getDesirabilityFunc(TID tid)
	{
		switch (tid)
		{
		case TID.TID_WEAPON_MAGIC_REVIVE:
			return getDesirability_TID_WEAPON_MAGIC_REVIVE;
		case TID.TID_WEAPON_MAGIC_HEAL:
			return getDesirability_TID_WEAPON_MAGIC_HEAL;
		case TID.TID_WEAPON_MAGIC_POISON:
			return getDesirability_TID_WEAPON_MAGIC_POISON;
		case TID.TID_WEAPON_PROJECTILE_DEFAULT:
			return getDesirability_TID_WEAPON_PROJECTILE_DEFAULT;
		case TID.TID_WEAPON_BARREL:
		case TID.TID_WEAPON_SUPER_BARREL:
			return getDesirability_TID_WEAPON_BARREL;
		case TID.TID_WEAPON_BOMB:
			return getDesirability_TID_WEAPON_BOMB;
		case TID.TID_WEAPON_MIND_CONTROLLER:
			return getDesirability_TID_WEAPON_MIND_CONTROLLER;
		default:
			return getDesirability_TID_WEAPON_PROJECTILE_DEFAULT;
		}
	}

	private static float getDesirability_TID_WEAPON_MAGIC_REVIVE(Unit unitOwner, BattleMapGameEntity entity)
	{
		TID tid = entity.getCommonModel().getTID();
		// Only dead characters score, at 0.9.
		return (!tid.isDeadCharacter()) ? 0f : 0.9f;
	}

	private static float getDesirability_TID_WEAPON_MAGIC_HEAL(Unit unitOwner, BattleMapGameEntity entity)
	{
		TID tid = entity.getCommonModel().getTID();
		float result;
		if (tid.isUnit())
		{
			if (entity.getPlayer().getPlayerId() != unitOwner.getPlayer().getPlayerId())
			{
				result = 0f;
			}
			else
			{
				result = 0.9f;
			}
		}
		else
		{
			result = 0f;
		}
		return result;
	}

	private static float getDesirability_TID_WEAPON_MAGIC_POISON(Unit unitOwner, BattleMapGameEntity entity)
	{
		TID tid = entity.getCommonModel().getTID();
		float result;
		if (tid.isUnit())
		{
			if (entity.getPlayer().getPlayerId() != unitOwner.getPlayer().getPlayerId())
			{
				if (entity.affectPropsApplier.ap.poison)
				{
					result = 0f;
				}
				else
				{
					result = 0.9f;
				}
			}
			else
			{
				result = 0f;
			}
		}
		else
		{
			result = 0f;
		}
		return result;
	}

	/// <summary>
	/// Dead characters and own-side entities score 0. Enemy units score 0.9 if poisoned, else 0.5,
	/// and enemy non-units score 0.9.
	/// </summary>
	private static float getDesirability_TID_WEAPON_PROJECTILE_DEFAULT(Unit unitOwner, BattleMapGameEntity entity)
	{
		TID tid = entity.getCommonModel().getTID();
		float result;
		if (tid.isDeadCharacter())
		{
			result = 0f;
		}
		else
		{
			bool samePlayer = entity.getPlayer().getPlayerId() == unitOwner.getPlayer().getPlayerId();
			if (samePlayer)
			{
				result = 0f;
			}
			else if (tid.isUnit())
			{
				if (entity.affectPropsApplier.ap.poison)
				{
					result = 0.9f;
				}
				else
				{
					result = 0.5f;
				}
			}
			else
			{
				result = 0.9f;
			}
		}
		return result;
	}

	private static float getDesirability_TID_WEAPON_BARREL(Unit unitOwner, BattleMapGameEntity entity)
	{
		return 0f;
	}

	private static float getDesirability_TID_WEAPON_BOMB(Unit unitOwner, BattleMapGameEntity entity)
	{
		return 0f;
	}

	private static float getDesirability_TID_WEAPON_MIND_CONTROLLER(Unit unitOwner, BattleMapGameEntity entity)
	{
		// Scores 1 only when the owner's model has ImMineController set and the entity is
		// convertible.
		return (!unitOwner.unitModel.ImMineController || !entity.getCommonModel().convertibleByMindController()) ? 0f : 1f;
	}
}
public class WeaponFireLine : Weapon
{
	private FireLineProjectile fireLine;

	public WeaponFireLine(Unit owner, int nShoots, int maxShoots, int damage, float rateOfFire)
		: base((int)TID.TID_WEAPON_FIRE_LINE, nShoots, maxShoots, owner, damage, rateOfFire)
	{
		fireLine = new FireLineProjectile(this, damage, owner.unitModel.FireRadius, owner.unitModel.FireLength);
	}

	public override void shootAt(Vector2 pos)
	{
		if (numShootsRemaining() > 0 && isReadyForNextShot())
		{
			numShootsLeft--;
			UpdateTimeWeaponIsNextAvailable();
			int damage = this.damage;
			tryPreferedTarget(ref damage);
			BattleMapGameEntity target = unitOwner.getTargetSys().getTarget();
			if ((bool)target)
			{
				Vector2 ownerPos = unitOwner.getPos();
				Vector2 firePos = unitOwner.getPos();
				Vector2 center = target.getCenter();
				Vector2 toTarget = center - ownerPos;
				// The line starts at the owner and points along the unit vector toward the
				// target's center.
				fireLine.Fire(firePos, toTarget.normalized);
				Locator.getEffectSys().playEffect(unitOwner.unitModel.HitEffect, new EffectArgs
				{
					{
						EffKey.owner_id,
						unitOwner.getID()
					}
				}, false);
			}
		}
	}

	public override double getDesirability(double DistToTarget)
	{
		return 90.0;
	}

	protected override void initializeFuzzyModule()
	{
	}

	public override void render()
	{
		base.render();
	}

	public bool isPreferedTarget(ref int preferedTargetDamageMod, Building target)
	{
		bool preferred = unitOwner.unitModel.isPreferedTarget(target.buildingModel.BuildingClass);
		if (preferred)
		{
			// The modifier is written only on a preferred target; otherwise the caller's value is
			// left as is.
			preferedTargetDamageMod = unitOwner.unitModel.PreferedTargetDamageMod;
		}
		return preferred;
	}

	public override void dispose()
	{
		base.dispose();
		fireLine.dispose();
	}

	public FireLineProjectile FireLineProjectile => fireLine;
}
