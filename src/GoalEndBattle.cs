public class GoalEndBattle : global::GoalComposite
{
	public GoalEndBattle(global::Unit owner) : base(owner, global::GoalType.goal_end_battle)
    {
    }

	public override void terminate()
	{
	}

	public override void activate()
	{
		this.status = global::Goal.GoalResults.active;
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
		base.addSubgoal(global::PoolSystem.GoalWaitPool.newObject().init(this.owner, float.MaxValue));
	}

	public override global::Goal.GoalResults process()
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
