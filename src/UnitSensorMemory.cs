/*
 * The sight of a unit: the enemy units inside its aggro range (its attack range plus a margin,
 * as an ellipse over the tiles) that it could fight (flying units only for those that shoot or
 * fly), skipping spawning, jumping and hidden ones. It also remembers the units it found it could
 * not reach, so targeting can fall back to buildings.
 */
using System.Collections.Generic;
using UnityEngine;

public class UnitSensorMemory : SensorMemory
{
	// how many tiles beyond its attack range a unit notices enemies
	public const int AGGRO_RANGE_EXTRA = 8;

	private Unit owner;
	private int aggroRange;
	private HashSet<int> unreachable;

	public UnitSensorMemory(Unit owner, CombatRangeBehavior combatRangeBehavior) : base(combatRangeBehavior)
	{
		this.owner = owner;
		unreachable = new HashSet<int>();
		aggroRange = Mathf.Max(1, owner.unitModel.AttackRange) + AGGRO_RANGE_EXTRA;
	}

	public int getAggroRange()
	{
		return aggroRange;
	}

	public void setAggroRange(int range)
	{
		aggroRange = range;
	}

	public override void updateVision()
	{
		unitsInFOV.Clear();
		if (!active || owner.player == null || owner.isDead() || owner.isDisabled())
		{
			return;
		}
		Player opponent = owner.player.getOpponent();
		if (opponent == null || opponent.getEntitties() == null)
		{
			return;
		}

		List<Unit> enemies = opponent.getEntitties().getUnits();
		for (int i = 0; i < enemies.Count; i++)
		{
			Unit enemy = enemies[i];
			if (!isAlive(enemy) || enemy.isSpawning() || enemy.isJumping() || !enemy.isTargetable(false))
			{
				continue;
			}
			if (!canFight(enemy))
			{
				continue;
			}
			if (TileUtils.insideRangeEllipse(owner.cell, owner.cellsCollW, owner.cellsCollH,
				enemy.cell, enemy.cellsCollW, enemy.cellsCollH, aggroRange, Comparation.lessOrEqual))
			{
				unitsInFOV.Add(enemy);
			}
		}
	}

	// Units in the air are out of reach of walking units that fight hand to hand.
	private bool canFight(Unit enemy)
	{
		if (!enemy.unitModel.IsFlying)
		{
			return true;
		}
		return owner.unitModel.IsFlying || owner.unitModel.AttackRange > 1;
	}

	public override bool isEntityAttacable(BattleMapGameEntity entity)
	{
		if (!isAlive(entity) || combatRangeBehavior == null)
		{
			return false;
		}
		if (entity.getCommonModel().getTID().isUnit() && !canFight((Unit)entity))
		{
			return false;
		}
		return combatRangeBehavior.isTargetAttackable(owner, entity);
	}

	//-----------------------------------------------------------------------------------
	public void setEntityUnReachable(BattleMapGameEntity entity)
	{
		if (entity != null)
		{
			unreachable.Add(entity.getID());
		}
	}

	public bool isEntityReachable(BattleMapGameEntity entity)
	{
		return entity != null && !unreachable.Contains(entity.getID());
	}

	public bool isAnyUnitReachable()
	{
		for (int i = 0; i < unitsInFOV.Count; i++)
		{
			if (!unreachable.Contains(unitsInFOV[i].getID()))
			{
				return true;
			}
		}
		return false;
	}

	public void clearUnreachable()
	{
		unreachable.Clear();
	}
}
