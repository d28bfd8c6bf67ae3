/*
 * The sight of a defense building: the attacking units (and their corpses) inside its attack
 * range, those in the air only when it shoots at the air and those on the ground only when it
 * shoots at the ground. An entity is attackable when it is inside the range ring (outside the
 * minimum range) of the building's combat range behaviour.
 */
using System.Collections.Generic;

public class BuildingSensorMemory : SensorMemory
{
	private DefenseBuilding owner;

	public BuildingSensorMemory(DefenseBuilding owner, CombatRangeBehavior combatRangeBehavior) : base(combatRangeBehavior)
	{
		this.owner = owner;
	}

	public override void updateVision()
	{
		unitsInFOV.Clear();
		if (!active || owner.player == null || owner.isDisabled())
		{
			return;
		}
		Player opponent = owner.player.getOpponent();
		if (opponent == null || opponent.getEntitties() == null)
		{
			return;
		}
		PlayerEntities enemies = opponent.getEntitties();
		int range = owner.buildingModel.AttackRange;
		Point pivot = owner.getBlockingPivotCell();

		List<Unit> units = enemies.getUnits();
		for (int i = 0; i < units.Count; i++)
		{
			Unit u = units[i];
			if (!isAlive(u) || u.isSpawning() || !canShootAt(u))
			{
				continue;
			}
			if (combatRangeBehavior.isTargetDetectable(pivot, owner.cellsCollW, owner.cellsCollH,
				u.cell, u.cellsCollW, u.cellsCollH, range))
			{
				unitsInFOV.Add(u);
			}
		}

		if (owner.buildingModel.GroundTargets)
		{
			List<DeadCharacter> corpses = enemies.getDeadCharacters();
			for (int i = 0; i < corpses.Count; i++)
			{
				DeadCharacter dc = corpses[i];
				if (!isAlive(dc))
				{
					continue;
				}
				if (combatRangeBehavior.isTargetDetectable(pivot, owner.cellsCollW, owner.cellsCollH,
					dc.cell, dc.cellsCollW, dc.cellsCollH, range))
				{
					unitsInFOV.Add(dc);
				}
			}
		}
	}

	private bool canShootAt(Unit u)
	{
		return u.unitModel.IsFlying ? owner.buildingModel.AirTargets : owner.buildingModel.GroundTargets;
	}

	public override bool isEntityAttacable(BattleMapGameEntity entity)
	{
		if (!isAlive(entity) || combatRangeBehavior == null)
		{
			return false;
		}
		TID tid = entity.getCommonModel().getTID();
		if (tid.isUnit() && !canShootAt((Unit)entity))
		{
			return false;
		}
		return combatRangeBehavior.isTargetAttackable(owner, entity);
	}
}
