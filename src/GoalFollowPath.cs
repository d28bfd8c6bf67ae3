/// <summary>
/// Walks a unit along a list of path edges from first to last, reusing one GoalTraverseEdge that is
/// re-initialised for each edge. After each edge completes, process takes the next one. A null or
/// empty list makes the goal complete.
/// </summary>
public class GoalFollowPath : GoalComposite
{
	private System.Collections.Generic.List<PathEdge> path;
	private GoalTraverseEdge goalTraverseEdge;
	private PathEdge edge;
	public GoalFollowPath(Unit pUnit, System.Collections.Generic.List<PathEdge> path) : base(pUnit, GoalType.goal_follow_path)
    {
		this.path = path;
		this.goalTraverseEdge = new GoalTraverseEdge(null);
		base.addSubgoal(this.goalTraverseEdge);
	}

	public override void activate()
	{
		if(this.path != null && this.path.Count != 0)
		{
			this.status = Goal.GoalResults.active;
			this.edge = this.path[0];
			this.path.RemoveAt(0);
			float xOffset = this.edge.destination.x - this.edge.source.x;
			float yOffset = this.edge.destination.y - this.edge.source.y;
			// face receives the edge direction as an offset. Example: from (2,3) to (5,3) the
			// offset is (3,0).
			this.owner.face(xOffset, yOffset);
			this.owner.getAnimSys().setAnim(this.owner.orientation, 0);
			// The shared traverse goal is detached by removeAllSubgoals and then re-added and
			// re-initialised, so the same object serves every edge.
			base.removeAllSubgoals();
			base.addSubgoal(this.goalTraverseEdge);
			this.goalTraverseEdge.init(this.owner, this.edge, this.path.Count == 0);
		}
		else
		{
			base.removeAllSubgoals();
			this.status = Goal.GoalResults.completed;
		}
	}

	public override Goal.GoalResults process()
	{
		this.activateIfInactive();
		this.status = base.processSubgoals();
		if(this.status == Goal.GoalResults.completed && this.path.Count > 0)
		{
			this.activate();
		}
		return this.status;
	}

	public override void render()
	{
		base.render();
	}

	public override void terminate()
	{
		base.removeAllSubgoals();
	}
}
