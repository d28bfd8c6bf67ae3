public class GoalEditMapMode : global::GoalComposite
{
	public GoalEditMapMode(global::Unit pUnit) : base(pUnit, global::GoalType.goal_wait_edit_map_mode)
	{
	}

	public override void activate()
	{
		this.status = global::Goal.GoalResults.active;
		if(global::LevelEditorManager._isEditing)
		{
			this.owner.becomeStatic(true);
			this.owner.getSteering().moveToOff();
			this.owner.getAnimSys().setAnim("idle", 0);
			base.addSubgoal(global::PoolSystem.GoalWaitPool.newObject().init(this.owner, 10f));
		}
	}

	public override global::Goal.GoalResults process()
	{
		this.activateIfInactive();
		return this.status;
	}

	public override void terminate()
	{
	}

	public override bool handleMessage(global::Telegram msg)
	{
		bool handled = base.forwardMessageToFrontMostSubgoal(msg);
		return handled;
	}
}
