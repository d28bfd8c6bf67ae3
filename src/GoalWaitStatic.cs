/// <summary>
/// Counts down seconds like GoalWait, but also makes the unit static on activation and non-static
/// again on termination, so terminate must run to release the unit. It is readied by init, with
/// float.MaxValue as the default duration.
/// </summary>
public class GoalWaitStatic : Goal
{
	private float seconds;
	public GoalWaitStatic() : base(null, GoalType.goal_wait_static)
    {
    }

	public GoalWaitStatic init(Unit pUnit, float sec = float.MaxValue)
	{
		this.owner = pUnit;
		this.status = Goal.GoalResults.inactive;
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
		this.status = Goal.GoalResults.active;
	}

	public override Goal.GoalResults process()
	{
		this.activateIfInactive();
		// Frame time is subtracted each tick, so the countdown follows real frame durations rather
		// than a tick count.
		this.seconds -= UnityEngine.Time.deltaTime;
		if(this.seconds <= 0f)
		{
			this.status = Goal.GoalResults.completed;
		}
		return this.status;
	}

	public override void terminate()
	{
		this.owner.getSteering().isMoveToOn();
		this.owner.becomeStatic(false);
	}
}
