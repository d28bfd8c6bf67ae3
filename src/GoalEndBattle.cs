/// <summary>
/// Parks a unit when the battle ends. A living, enabled, non-spawning unit has its sensors and
/// targeting turned off, its target cleared, the walk animation set and any pending path search
/// unregistered. Every unit then holds an endless pooled GoalWait, so the goal stays active.
/// </summary>
public class GoalEndBattle : GoalComposite
{
	public GoalEndBattle(Unit owner) : base(owner, GoalType.goal_end_battle)
    {
    }

	public override void terminate()
	{
	}

	public override void activate()
	{
		this.status = Goal.GoalResults.active;
		base.removeAllSubgoals();
		if(!this.owner.isDead() && !this.owner.isDisabled() && !this.owner.isSpawning())
		{
			this.owner.getSensorMem().setActive(false);
			this.owner.getTargetSys().setActive(false);
			this.owner.getTargetSys().clearTarget();
			this.owner.getAnimSys().setAnim("walk", 0);
			if(this.owner.getPathPlanner().isSearchOn())
			{
				this.owner.getPathPlanner().unregisgerSearch();
			}
		}
		base.addSubgoal(PoolSystem.GoalWaitPool.newObject().init(this.owner, float.MaxValue));
	}

	public override Goal.GoalResults process()
	{
		this.activateIfInactive();
		this.status = base.processSubgoals();
		return this.status;
	}

	public override void render()
	{
		base.render();
	}
}
