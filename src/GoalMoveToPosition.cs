public class GoalMoveToPosition : global::GoalComposite
{
	public GoalMoveToPosition(global::Unit pUnit, global::UnityEngine.Vector2 pos) : base(pUnit, global::GoalType.goal_move_to_position)
    {
    }

	public override void terminate()
	{
	}

	public override void activate()
	{
		this.status = global::Goal.GoalResults.active;
		base.removeAllSubgoals();
	}

	public override global::Goal.GoalResults process()
	{
		this.activateIfInactive();
		this.status = base.processSubgoals();
		if(this.status == global::Goal.GoalResults.failed)
		{
			this.activate();
			return this.status;
		}
		this.reactivateIfFailed();
		return this.status;
	}

	public override bool handleMessage(global::Telegram msg)
	{
		bool handled = base.forwardMessageToFrontMostSubgoal(msg);
		if(!handled)
		{
			switch(msg.msg)
			{
			case global::EvtaDor.Messages.MessageType.Msg_PathReady:
				base.removeAllSubgoals();
				base.addSubgoal(new global::GoalFollowPath(this.owner, this.owner.getPathPlanner().getPath()));
				return true;
			case global::EvtaDor.Messages.MessageType.Msg_NoPathAvailable:
				base.removeAllSubgoals();
				this.status = global::Goal.GoalResults.failed;
				return true;
			default:
				return false;
			}
		}
		return true;
	}

	public override void render()
	{
		base.render();
	}
}
