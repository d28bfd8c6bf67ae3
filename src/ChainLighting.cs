/*
 * A lighting bolt that jumps from its shooter to a target and on to the nearest next ones: each
 * hit (Msg_ChainLightingHit) takes the damage reduced by the percent of its hit number, up to the
 * maximum number of hits, and never hits the same entity twice in one shot. Subclasses choose the
 * next target (units for defense towers, buildings for units) and draw the bolt; the colour of
 * the next bolt can be changed (an ability turns it red until it ends).
 */
using System.Collections.Generic;
using EvtaDor.Messages;
using UnityEngine;

public abstract class ChainLighting
{
	protected BattleMapGameEntity owner;
	protected List<BattleMapGameEntity> hitList;
	protected int numHits;
	protected int maxHits;
	protected int damage;
	protected int chainLightingRad;
	protected string attackEffect;
	// part of the damage each hit keeps, in percent, by hit number
	protected int[] damageReducedPC;
	// bolts of a defense hit attacking units; those of a unit hit defending buildings
	protected bool targetsUnits;

	public Color NextLightingColor { get; set; }

	protected ChainLighting(BattleMapGameEntity from, int maxHits, int damage, int chainLightingRad, string attackEffect, bool targetsUnits)
	{
		owner = from;
		this.maxHits = maxHits;
		this.damage = damage;
		this.chainLightingRad = chainLightingRad;
		this.attackEffect = attackEffect;
		this.targetsUnits = targetsUnits;
		hitList = new List<BattleMapGameEntity>(maxHits + 1);
		damageReducedPC = new int[maxHits];
		for (int i = 0; i < maxHits; i++)
		{
			damageReducedPC[i] = 100;
		}
		NextLightingColor = Color.white;
		reset();
	}

	// A new shot starts from the owner.
	public void reset()
	{
		hitList.Clear();
		hitList.Add(owner);
		numHits = 0;
	}

	public void setDamage(int damage)
	{
		this.damage = damage;
	}

	public int getNumHits()
	{
		return numHits;
	}

	// Hits the target, then jumps on while there are hits left and a next target.
	public virtual void fire(BattleMapGameEntity target)
	{
		int hitDamage = damage * damageReducedPC[Mathf.Min(numHits, damageReducedPC.Length - 1)] / 100;
		SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0.0, owner.getID(), target.getID(),
			MessageType.Msg_ChainLightingHit, hitDamage);
		hitList.Add(target);
		numHits++;

		BattleMapGameEntity next;
		if (numHits < maxHits && findNextTarget(out next))
		{
			fire(next);
		}
	}

	protected abstract bool findNextTarget(out BattleMapGameEntity target);

	protected static Vector2 centerOf(BattleMapGameEntity entity)
	{
		return entity.getBlockingCenter();
	}
}
