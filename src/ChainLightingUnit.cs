/*
 * The chain lighting of a unit: the bolt hits the unit's target and jumps to the nearest other
 * buildings of the defender within the unit's chain lighting radius, each jump with less damage.
 * Each bolt (the unit's second hit effect) is drawn from the last entity hit to the next, in the
 * colour set for the next bolt.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class ChainLightingUnit : ChainLighting
{
	private const int MAX_HITS = 3;
	private static readonly int[] DAMAGE_REDUCED_PC = { 100, 60, 30 };

	public ChainLightingUnit(Unit from, int damage, int chainLightingRad) :
		base(from, MAX_HITS, damage, chainLightingRad, from.unitModel.HitEffect2, false)
	{
		for (int i = 0; i < MAX_HITS; i++)
		{
			damageReducedPC[i] = DAMAGE_REDUCED_PC[i];
		}
	}

	protected override bool findNextTarget(out BattleMapGameEntity target)
	{
		target = null;
		BattleMapGameEntity from = hitList[hitList.Count - 1];
		Player defender = owner.getPlayer().getOpponent();
		if (defender == null)
		{
			return false;
		}
		List<Building> buildings = defender.getEntitties().getBuildings();
		Point ourCell = from.getBlockingCenterCell();
		int minDistSq = Int32.MaxValue;

		for (int i = 0; i < buildings.Count; i++)
		{
			Building b = buildings[i];
			if (b.isDisabled() || b.isDead() || b.isWall || hitList.Contains(b))
			{
				continue;
			}
			int distSq = ourCell.distSq(b.getBlockingCenterCell());
			if (distSq <= chainLightingRad * chainLightingRad && distSq < minDistSq)
			{
				target = b;
				minDistSq = distSq;
			}
		}
		return target != null;
	}

	public override void fire(BattleMapGameEntity target)
	{
		Vector2 from = centerOf(hitList[hitList.Count - 1]);
		Vector2 to = centerOf(target);
		Color c = NextLightingColor;
		Locator.getEffectSys().playEffect(attackEffect, new EffectArgs()
		{
			{EffKey.origin_x, from.x},
			{EffKey.origin_y, from.y},
			{EffKey.dest_x, to.x},
			{EffKey.dest_y, to.y},
			{EffKey.color_r, c.r},
			{EffKey.color_g, c.g},
			{EffKey.color_b, c.b},
			{EffKey.color_a, 0.8f},
			{EffKey.destroy_on_finish, 1f},
			{EffKey.tag, 0f}
		}, false);

		base.fire(target);
	}
}
