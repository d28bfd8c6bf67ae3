/*
 * A building that owns an AttackStationBarrack, creating it in init and destroying it before the
 * base building is destroyed. isDoingSomething reports whether this building's unit production
 * exists and is not paused.
 */
using EvtaDor.Production;
using UnityEngine;

public class AttackStation : Building
{
	private AttackStationBarrack _unitBarrack;

	public override bool init(BattleMap world, BuildingModel buildingModel, Player p, Point cell, int id, bool readyForBattle)
	{
		bool ret = base.init(world, buildingModel, p, cell, id, readyForBattle);

		_unitBarrack = new AttackStationBarrack(this);
		_unitBarrack.init();

		return ret;
	}

	public bool isDoingSomething()
	{
		bool isWorking = false;
		// When no production runs anywhere, the per-building lookup is skipped and the result
		// stays false.
		if (UnitProductionManager.Instance.isAnyProductionOn())
		{
			Production prod = UnitProductionManager.Instance.getProduction(getID());
			if (prod != null)
			{
				isWorking = !prod.isPaused();
			}
		}
		return isWorking;
	}

	public AttackStationBarrack getAttackStationUnitBarrack()
	{
		return _unitBarrack;
	}

	public override void destroy()
	{
		_unitBarrack.destroy();
		base.destroy();
	}
}
