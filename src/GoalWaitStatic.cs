public class GoalWaitStatic : global::Goal
{
	private float seconds;
	public GoalWaitStatic() : base(null, global::GoalType.goal_wait_static)
    {
    }

	public global::GoalWaitStatic init(global::Unit pUnit, float sec = float.MaxValue)
	{
		this.owner = pUnit;
		this.status = global::Goal.GoalResults.inactive;
		this.seconds = sec;
		return this;
	}

	public void set(float seconds)
	{
		this.seconds = seconds;
	}

	public override void activate()
	{
		this.owner.getSteering().moveToOff();
		this.owner.becomeStatic(true);
		this.status = global::Goal.GoalResults.active;
	}

	public override global::Goal.GoalResults process()
	{
		this.activateIfInactive();
		this.seconds -= UnityEngine.Time.deltaTime;
		if(this.seconds <= 0f)
		{
			this.status = global::Goal.GoalResults.completed;
		}
		return this.status;
	}

	public override void terminate()
	{
		this.owner.getSteering().isMoveToOn();
		this.owner.becomeStatic(false);
	}
}
