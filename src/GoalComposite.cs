public abstract class GoalComposite : global::Goal
{
	protected global::Goal subGoal;
	public GoalComposite(global::Unit pE, global::GoalType type) : base(pE, type)
    {
    }

	protected global::Goal.GoalResults processSubgoals()
	{
		if(this.subGoal != null)
		{
			if(!this.subGoal.isComplete() && !this.subGoal.hasFailed())
			{
				return this.subGoal.process();
			}
			this.subGoal.terminate();
			this.subGoal = null;
		}
		return global::Goal.GoalResults.completed;
	}

	protected bool forwardMessageToFrontMostSubgoal(global::Telegram msg)
	{
		return this.subGoal != null && this.subGoal.handleMessage(msg);
	}

	public override void delete()
	{
		this.removeAllSubgoals();
	}

	public override bool handleMessage(global::Telegram msg)
	{
		return this.forwardMessageToFrontMostSubgoal(msg);
	}

	public override void addSubgoal(global::Goal g)
	{
		if(this.subGoal != null)
		{
			this.subGoal.terminate();
		}
		this.subGoal = g;
	}

	public void removeAllSubgoals()
	{
		if(this.subGoal != null)
		{
			this.subGoal.terminate();
			global::GoalType type = this.subGoal.getType();
			if(type == global::GoalType.goal_wait)
			{
				global::PoolSystem.GoalWaitPool.free((global::GoalWait)this.subGoal);
			}
			this.subGoal.delete();
			this.subGoal = null;
		}
	}

	public override void renderAtPos(ref global::UnityEngine.Vector2 pos)
	{
		base.renderAtPos(ref pos);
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

	public override void SaveState(global::Prot2D.MemStream.TMemoryStream memStream)
	{
		if(this.subGoal != null)
		{
			this.subGoal.SaveState(memStream);
		}
	}

	public override void RestoreState(global::Prot2D.MemStream.TMemoryStream memStream)
	{
		if(this.subGoal != null)
		{
			this.subGoal.RestoreState(memStream);
		}
	}

	public override void AssertState(global::Prot2D.MemStream.TMemoryStream memStream)
	{
		if(this.subGoal != null)
		{
			this.subGoal.AssertState(memStream);
		}
	}
}
