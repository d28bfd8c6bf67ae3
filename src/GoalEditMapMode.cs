/// <summary>
/// Holds a unit still while the level editor is editing. It makes the unit static, stops steering,
/// plays idle and stores a pooled 10-second wait as its child. process only activates and returns
/// status, so the goal stays active and the wait never runs.
/// </summary>
public class GoalEditMapMode : GoalComposite
{
	public GoalEditMapMode(Unit pUnit) : base(pUnit, GoalType.goal_wait_edit_map_mode)
	{
	}

	public override void activate()
	{
		this.status = Goal.GoalResults.active;
		if(LevelEditorManager._isEditing)
		{
			this.owner.becomeStatic(true);
			this.owner.getSteering().moveToOff();
			this.owner.getAnimSys().setAnim("idle", 0);
			base.addSubgoal(PoolSystem.GoalWaitPool.newObject().init(this.owner, 10f));
		}
	}

	public override Goal.GoalResults process()
	{
		this.activateIfInactive();
		return this.status;
	}

	public override void terminate()
	{
	}

	public override bool handleMessage(Telegram msg)
	{
		bool handled = base.forwardMessageToFrontMostSubgoal(msg);
		return handled;
	}
}
