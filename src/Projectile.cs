/*
 * A shot in flight: an arrow, a cannon ball, a spell bolt. ProjectileFactory takes it from the
 * pool of its projectile model and init gives it its shooter, its target (an entity id and a
 * point), the damage and radius of up to three rings, what it may hit and its impact behaviour.
 *
 * Every simulation step update moves it with its locomotion (a bezier arc for ballistic models,
 * a straight line otherwise), turns the sprite along its way and keeps its grid cell; cellChanged
 * lets subclasses react to a new cell. When the locomotion is done the projectile impacts: the
 * impact behaviour hurts (or heals, poisons, revives ...) the target or the area, the projectile
 * is dead, ProjectileDied is raised, and its player's entities recycle it into the pool.
 */
using Prot2D.MemStream;
using UnityEngine;

public class Projectile : BattleMapGameEntity, ITMemoryStream
{
	public ProjectileModel projModel;
	public ProjectileLocomotion locomotion;
	public Vector2 origin;
	public Vector2 targetPos;
	public int shooterId;
	public int targetId;

	public int damageInflicted;
	public int damageRadius;
	public int damageInflicted2;
	public int damageRadius2;
	public int damageInflicted3;
	public int damageRadius3;

	public bool targetUnits;
	public bool targetBuildings;
	public bool targetTraps;
	public bool targetDeadCharacters;
	public bool groundTargets;
	public bool airTargets;

	protected ProjectileImpactBase impactBehaviour;
	protected bool impacted;

	protected Transform spriteTransform;
	protected SpriteRenderer spriteRenderer;

	public Projectile() : base()
	{
	}

	protected override void Awake()
	{
		base.Awake();
		spriteTransform = transform.Find("Sprite");
		if (spriteTransform == null)
		{
			GameObject sprite = new GameObject("Sprite");
			sprite.transform.SetParent(transform);
			spriteTransform = sprite.transform;
		}
		spriteRenderer = spriteTransform.GetComponent<SpriteRenderer>();
		if (spriteRenderer == null)
		{
			spriteRenderer = spriteTransform.gameObject.AddComponent<SpriteRenderer>();
		}
	}

	//-----------------------------------------------------------------------------------
	public virtual bool init(BattleMap world, Player p, int shooterId, int targetId, Vector2 originPos, Vector2 targetPos,
		int damage, int damageRadius, int damage2, int damageRadius2, int damage3, int damageRadius3,
		bool targetUnits, bool targetBuildings, bool targetTraps, bool targetDeadCharacters,
		bool groundTargets, bool airTargets, ProjectileModel projectileInfo, ProjectileImpactBase impBehaviour)
	{
		init(AdminID.getNextValidID(), world);
		setPlayer(p);

		this.projModel = projectileInfo;
		this.shooterId = shooterId;
		this.targetId = targetId;
		this.origin = originPos;
		this.targetPos = targetPos;

		damageInflicted = damage;
		this.damageRadius = damageRadius;
		damageInflicted2 = damage2;
		this.damageRadius2 = damageRadius2;
		damageInflicted3 = damage3;
		this.damageRadius3 = damageRadius3;

		this.targetUnits = targetUnits;
		this.targetBuildings = targetBuildings;
		this.targetTraps = targetTraps;
		this.targetDeadCharacters = targetDeadCharacters;
		this.groundTargets = groundTargets;
		this.airTargets = airTargets;

		impactBehaviour = impBehaviour;
		impacted = false;

		setBounds(1, 1, 1, 1);
		boundingRadius = projModel.Radius > 0f ? projModel.Radius : 0.1f;
		setPos(origin);
		updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);

		if (projModel.IsBallistic)
		{
			locomotion = new BallisticLocomotion(this);
		}
		else
		{
			locomotion = new LinealLocomotion(this);
		}

		initSprite();
		state = Status.alive;
		gameObject.SetActive(true);
		return true;
	}

	private void initSprite()
	{
		spriteRenderer.enabled = true;
		spriteRenderer.color = Color.white;
		if (!string.IsNullOrEmpty(projModel.ExportName))
		{
			spriteRenderer.sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(projModel.ExportName, projModel.ExportNameBase);
		}
		CSTransform.setRotationZ(spriteTransform, 0f);
		if (projModel.UseRotate)
		{
			Vector2 dir = targetPos - origin;
			if (dir.sqrMagnitude > 0f)
			{
				CSTransform.setRotationZ(spriteTransform, Vector2Utils.angleDegree(dir));
			}
		}
		updateSortingOrder();
	}

	//-----------------------------------------------------------------------------------
	public void update(float dt)
	{
		if (impacted || isDead())
		{
			return;
		}

		Point lastCell = cell;
		Vector2 lastPos = position;
		locomotion.update(dt);

		if (projModel.UseRotate)
		{
			Vector2 dir = position - lastPos;
			if (dir.sqrMagnitude > 0f)
			{
				CSTransform.setRotationZ(spriteTransform, Vector2Utils.angleDegree(dir));
			}
		}
		updateSortingOrder();

		if (lastCell != cell)
		{
			cellChanged();
		}

		if (!impacted && locomotion.isDone())
		{
			setImpacted(true);
		}
	}

	// The projectile entered another cell of the grid.
	protected virtual void cellChanged()
	{
	}

	protected virtual void setImpacted(bool impacted)
	{
		this.impacted = impacted;
		if (!impacted)
		{
			return;
		}

		if (projModel.IsBallistic)
		{
			setPos(targetPos);
			updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
		}
		if (impactBehaviour != null)
		{
			impactBehaviour.impact(this);
		}
		spriteRenderer.enabled = false;
		state = Status.dead;
		onProjectileDied(this);
	}

	public bool isImpacted()
	{
		return impacted;
	}

	private void updateSortingOrder()
	{
		if (projModel.UseTopLayer)
		{
			spriteRenderer.sortingOrder = short.MaxValue;
		}
		else
		{
			spriteRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder(position.y) + 1;
		}
	}

	//-----------------------------------------------------------------------------------
	// The area an exploding projectile hits: its rings, the kinds of targets it was given and the
	// side opposite to its shooter's.
	public GameTrigger.TriggerInfo TriggerInfo()
	{
		bool shooterIsAttacker = player != null && player.isAttacker();
		GameTrigger.TriggerInfo info = new GameTrigger.TriggerInfo();
		info.radiusMin = 0;
		info.radiusMax = damageRadius;
		info.startDelay = 0f;
		info.durationActive = 0f;
		info.targetPerSec = 0f;
		info.shared = false;
		info.sharedName = projModel.Name;
		info.targetsAttacker = !shooterIsAttacker;
		info.targetsDefender = shooterIsAttacker;
		info.targetUnits = targetUnits;
		info.targetBuildings = targetBuildings;
		info.targetsTraps = targetTraps;
		info.targetsDeadCharacters = targetDeadCharacters;
		info.airTargets = airTargets;
		info.groundTargets = groundTargets;
		info.preferedTargetDamageMod = 0;
		info.preferedTargetClass = string.Empty;
		info.onlyPreferedTarget = false;
		return info;
	}

	//-----------------------------------------------------------------------------------
	public override ICommonEffectModel getCommonEffectModel()
	{
		return projModel;
	}

	// Back to the pool: nothing of this shot is kept.
	public override void recycle()
	{
		base.recycle();
		locomotion = null;
		impactBehaviour = null;
		impacted = false;
		shooterId = 0;
		targetId = 0;
		spriteRenderer.enabled = false;
		state = Status.disabled;
	}

	public override void destroy()
	{
		base.destroy();
		if (gameObject != null)
		{
			Object.Destroy(gameObject);
		}
	}

	//-----------------------------------------------------------------------------------
	public virtual void SaveState(TMemoryStream memStream)
	{
		memStream.WriteFloat(position.x);
		memStream.WriteFloat(position.y);
	}

	public virtual void RestoreState(TMemoryStream memStream)
	{
		float x = memStream.ReadFloat();
		float y = memStream.ReadFloat();
		setPos(new Vector2(x, y));
		updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
	}

	public virtual void AssertState(TMemoryStream memStream)
	{
		memStream.LogAssertValue(position.x, "Projectile::position.x", Prot2D.Replay.MediaReplay.sb);
		memStream.LogAssertValue(position.y, "Projectile::position.y", Prot2D.Replay.MediaReplay.sb);
	}
}
