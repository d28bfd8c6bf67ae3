/// <summary>
/// Base for goals that run at most one child at a time, held in the subGoal slot. processSubgoals
/// runs the child until it completes or fails, then terminates and drops it and reports completed,
/// so an empty slot reads as completed. Adding a child terminates the previous one.
/// removeAllSubgoals also returns GoalWait children to their pool and deletes the child. Messages,
/// rendering and replay save, restore and assert are all passed to the child.
/// </summary>
public abstract class GoalComposite : Goal
{
	protected Goal subGoal;
	public GoalComposite(Unit pE, GoalType type) : base(pE, type)
    {
    }

	protected Goal.GoalResults processSubgoals()
	{
		if(this.subGoal != null)
		{
			// A child that already failed or completed is cleaned up and completed is returned;
			// failed reaches the parent only as the return value of the child's own process call.
			if(!this.subGoal.isComplete() && !this.subGoal.hasFailed())
			{
				return this.subGoal.process();
			}
			this.subGoal.terminate();
			this.subGoal = null;
		}
		return Goal.GoalResults.completed;
	}

	protected bool forwardMessageToFrontMostSubgoal(Telegram msg)
	{
		return this.subGoal != null && this.subGoal.handleMessage(msg);
	}

	public override void delete()
	{
		this.removeAllSubgoals();
	}

	public override bool handleMessage(Telegram msg)
	{
		return this.forwardMessageToFrontMostSubgoal(msg);
	}

	public override void addSubgoal(Goal g)
	{
		if(this.subGoal != null)
		{
			// The replaced child is terminated, but it is neither deleted nor returned to a pool
			// here.
			this.subGoal.terminate();
		}
		this.subGoal = g;
	}

	public void removeAllSubgoals()
	{
		if(this.subGoal != null)
		{
			this.subGoal.terminate();
			GoalType type = this.subGoal.getType();
			if(type == GoalType.goal_wait)
			{
				// Only GoalWait children go back to their pool; all children are then deleted.
				PoolSystem.GoalWaitPool.free((GoalWait)this.subGoal);
			}
			this.subGoal.delete();
			this.subGoal = null;
		}
	}

	public override void renderAtPos(ref UnityEngine.Vector2 pos)
	{
		base.renderAtPos(ref pos);
		// The child is drawn 10 units to the right of its parent, then pos is restored for the
		// caller.
		pos.x += 10f;
		if(this.subGoal != null)
		{
			this.subGoal.renderAtPos(ref pos);
		}
		pos.x -= 10f;
	}

	public override void render()
	{
		if(this.subGoal != null)
		{
			this.subGoal.render();
		}
	}

	public override void SaveState(Prot2D.MemStream.TMemoryStream memStream)
	{
		if(this.subGoal != null)
		{
			this.subGoal.SaveState(memStream);
		}
	}

	public override void RestoreState(Prot2D.MemStream.TMemoryStream memStream)
	{
		if(this.subGoal != null)
		{
			this.subGoal.RestoreState(memStream);
		}
	}

	public override void AssertState(Prot2D.MemStream.TMemoryStream memStream)
	{
		if(this.subGoal != null)
		{
			this.subGoal.AssertState(memStream);
		}
	}
}
