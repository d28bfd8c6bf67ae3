/// <summary>
/// Waits for the path planner to answer by message. Msg_PathReady replaces any child with a
/// GoalFollowPath over the planner's path. Msg_NoPathAvailable clears the child and marks the goal
/// failed. A failed result makes process call activate again, which only clears subgoals and sets
/// the goal active.
/// </summary>
public class GoalMoveToPosition : GoalComposite
{
	public GoalMoveToPosition(Unit pUnit, UnityEngine.Vector2 pos) : base(pUnit, GoalType.goal_move_to_position)
    {
    }

	public override void terminate()
	{
	}

	public override void activate()
	{
		this.status = Goal.GoalResults.active;
		base.removeAllSubgoals();
	}

	public override Goal.GoalResults process()
	{
		this.activateIfInactive();
		this.status = base.processSubgoals();
		if(this.status == Goal.GoalResults.failed)
		{
			this.activate();
			return this.status;
		}
		this.reactivateIfFailed();
		return this.status;
	}

	public override bool handleMessage(Telegram msg)
	{
		// A child that handles the message keeps it; only unhandled messages reach the path
		// replies below.
		bool handled = base.forwardMessageToFrontMostSubgoal(msg);
		if(!handled)
		{
			switch(msg.msg)
			{
			case EvtaDor.Messages.MessageType.Msg_PathReady:
				base.removeAllSubgoals();
				base.addSubgoal(new GoalFollowPath(this.owner, this.owner.getPathPlanner().getPath()));
				return true;
			case EvtaDor.Messages.MessageType.Msg_NoPathAvailable:
				base.removeAllSubgoals();
				this.status = Goal.GoalResults.failed;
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
