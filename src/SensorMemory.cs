/*
 * What a unit or a defense building sees: the enemy entities inside its field of view, refreshed
 * by updateVision (every frame through the battle's SensorMemoryBBU once scheduled, or by the
 * owner itself), and whether one of them can be hit from where the owner stands.
 * setActive switches the sight off (the list empties) without leaving the batch update.
 */
using System.Collections.Generic;

public abstract class SensorMemory
{
	// read by SensorMemoryBBU: only memories allowed to update are refreshed
	public bool allowUpdate;
	protected bool active;
	protected CombatRangeBehavior combatRangeBehavior;
	protected List<BattleMapGameEntity> unitsInFOV;

	protected SensorMemory(CombatRangeBehavior combatRangeBehavior)
	{
		this.combatRangeBehavior = combatRangeBehavior;
		unitsInFOV = new List<BattleMapGameEntity>(10);
		active = true;
	}

	public abstract void updateVision();

	public abstract bool isEntityAttacable(BattleMapGameEntity entity);

	public IList<BattleMapGameEntity> getUnitsInFieldOfView()
	{
		return unitsInFOV;
	}

	public int getUnitsFieldOfViewCount()
	{
		return unitsInFOV.Count;
	}

	public bool isInFieldOfView(BattleMapGameEntity entity)
	{
		return unitsInFOV.Contains(entity);
	}

	public CombatRangeBehavior getCombatRangeBehavior()
	{
		return combatRangeBehavior;
	}

	public void setCombatRangeBehavior(CombatRangeBehavior combatRangeBehavior)
	{
		this.combatRangeBehavior = combatRangeBehavior;
	}

	public void setActive(bool active)
	{
		this.active = active;
		if (!active)
		{
			unitsInFOV.Clear();
		}
	}

	public bool isActive()
	{
		return active;
	}

	// Joins the battle's batch update.
	public void scheduleUpdate()
	{
		Singleton<BattleBatchUpdate>.Instance.getSensorMemoryBBU().register(this);
		allowUpdate = true;
	}

	// Leaves the batch update and forgets what it saw.
	public void finalize()
	{
		Singleton<BattleBatchUpdate>.Instance.getSensorMemoryBBU().unRegister(this);
		allowUpdate = false;
		unitsInFOV.Clear();
	}

	protected static bool isAlive(BattleMapGameEntity entity)
	{
		return entity != null && !entity.isDead() && !entity.isDisabled();
	}
}
