/*
 * A projectile that damages each qualifying enemy unit it passes over, each at most once per
 * flight, rather than one target. init snaps the target to a cell position, drops the second and
 * third damage tiers, scales the sprite to the bounding radius and starts a travelling effect.
 * Every cell change then runs testForImpact over the opponent's units.
 */
using EvtaDor.Messages;
using System.Collections.Generic;
using UnityEngine;

public class WaveBallProjectile : Projectile
{
	private int effectId;

	private GameObject shadow;

	/// <summary>
	/// Ids of units already damaged; cleared in init so a second init starts empty.
	/// </summary>
	private HashSet<int> collided = new HashSet<int>();

	public override bool init(BattleMap world, Player p, int shooterId, int targetId, Vector2 originPos, Vector2 targetPos, int damage, int damageRadius, int damage2, int damageRadius2, int damage3, int damageRadius3, bool targetUnits, bool targetBuildings, bool targetTraps, bool targetDeadCharacters, bool groundTargets, bool airTargets, ProjectileModel projectileInfo, ProjectileImpactBase impBehaviour)
	{
		Point targetCell = GridExtensions.worldSpaceToGridSpace(targetPos, Constants.BATTLE_MAP_GRID_SPACE);
		// Converting to a cell and back puts the end point on that cell's world position.
		targetPos = GridExtensions.gridSpaceToWorldSpace(targetCell, Constants.BATTLE_MAP_GRID_SPACE);
		base.init(world, p, shooterId, targetId, originPos, targetPos, damage, damageRadius, 0, 0, 0, 0, targetUnits, targetBuildings, targetTraps, targetDeadCharacters, groundTargets, airTargets, projectileInfo, impBehaviour);
		collided.Clear();
		float radius = base.boundingRadius;
		CSTransform.setScale(base.transform, radius * 2f, radius * 2f);
		// The effect's duration matches the locomotion's flight time, so base.init must run first.
		effectId = Locator.getEffectSys().playEffect(base.projModel.TravelingEffect, new EffectArgs { 
		{
			EffKey.duration,
			base.locomotion.duration
		} }, false);
		// For air targets a darkened copy of the sprite sits half a unit below the body as a
		// shadow, and origin is raised by the same 0.5.
		if (airTargets)
		{
			Transform child = base.transform.GetChild(0);
			float rotationZ = CSTransform.getRotationZ(child);
			shadow = new GameObject("Shadow");
			SpriteRenderer spriteRenderer = shadow.AddComponent<SpriteRenderer>();
			spriteRenderer.sprite = child.GetComponent<SpriteRenderer>().sprite;
			spriteRenderer.sortingLayerName = "BuildingGround";
			spriteRenderer.sortingOrder = 32766;
			shadow.transform.SetParent(base.transform);
			shadow.transform.localPosition = new Vector3(0f, -0.5f, 0f);
			child.localScale = new Vector3(1f, 1f, 1f);
			CSTransform.setRotationZ(shadow.transform, rotationZ);
			spriteRenderer.color = new Color(0f, 0f, 0f, 0.2f);
			origin += new Vector2(0f, 0.5f);
		}
		return true;
	}

	protected override void setImpacted(bool impacted)
	{
		base.setImpacted(impacted);
		// The shadow only exists for air-target shots, hence the null check.
		if (shadow != null)
		{
			Object.Destroy(shadow);
		}
	}

	public override void destroy()
	{
		base.destroy();
		Locator.getEffectSys().removeEffect(effectId, null);
	}

	protected override void cellChanged()
	{
		base.cellChanged();
		testForImpact();
	}

	private void testForImpact()
	{
		Vector2 hitPos = position;
		if (airTargets)
		{
			// Undoes the 0.5 raise so hits are tested at the shadow's ground position.
			hitPos -= new Vector2(0f, 0.5f);
		}
		IList<Unit> units = player.getOpponent().getEntitties().getUnits();
		for (int i = 0; i < units.Count; i++)
		{
			Unit unit = units[i];
			int id = unit.getID();
			// Units whose path planner is marked captain are never hit.
			if (unit.getPathPlanner().captain)
			{
				continue;
			}
			if ((groundTargets && !unit.unitModel.IsFlying) || (airTargets && unit.unitModel.IsFlying))
			{
				// Skips spawning, already hit, dead, invisible, jumping or disabled units. The
				// range test compares squared distances, so a radius of 2 accepts a distanceSq of
				// up to 4.
				if (!unit.isSpawning() && !collided.Contains(id) && !unit.isDead() && !unit.affectPropsApplier.ap.invisible && !unit.isJumping() && !unit.isDisabled() && !(Vector2Utils.distanceSq(unit.getBlockingCenter(), hitPos) > base.boundingRadius * base.boundingRadius))
				{
					collided.Add(id);
					SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0, shooterId, id, MessageType.Msg_TakeHitPoints, damageInflicted, true, true);
				}
			}
		}
	}
}
