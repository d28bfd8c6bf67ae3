/// <summary>
/// Walks a unit along a stack of path edges, popping one edge per completed step and
/// re-initialising a single GoalTraverseEdge for each. Facing and the walk animation change only
/// when an edge's direction differs from the previous one. The pool creates it with the
/// parameterless constructor, and init resets its status, owner and child. terminate hands the path
/// stack back to the stack pool.
/// </summary>
public class GoalFollowPathCheckingToAttack : GoalComposite
{
	private const int STATE_WAITING_FOR_NEXT_CELL_EMPTY = 1;
	private int state;
	private System.Collections.Generic.Stack<PathEdge> path;
	private PathEdge edge;
	private TID tidBlockPath;
	private float lastDirX;
	private float lastDirY;
	private GoalTraverseEdge goalTraverseEdge;
	public GoalFollowPathCheckingToAttack() : base(null, GoalType.goal_follow_path_checking_to_attack)
    {
    }

	public void init(Unit pUnit, System.Collections.Generic.Stack<PathEdge> path, bool checkByDist, Point targetCell)
	{
		// Pooled state is reset here. An empty stack marks the goal completed at once.
		this.status = Goal.GoalResults.inactive;
		this.subGoal = null;
		this.owner = pUnit;
		this.path = path;
		GridExtensions.gridSpaceToGridSpace(targetCell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
		if(path.Count == 0)
		{
			this.status = Goal.GoalResults.completed;
		}
		// The -1 values force the first edge to set facing, unless its direction is exactly
		// (-1,-1).
		this.lastDirX = -1f;
		this.lastDirY = -1f;
		this.goalTraverseEdge = new GoalTraverseEdge(null);
		base.addSubgoal(this.goalTraverseEdge);
	}

	public override void activate()
	{
		if(this.path.Count != 0)
		{
			this.status = Goal.GoalResults.active;
			this.edge = this.path.Pop();
			float dirX = this.edge.destination.x - this.edge.source.x;
			float dirY = this.edge.destination.y - this.edge.source.y;
			if(dirX != this.lastDirX || dirY != this.lastDirY)
			{
				this.owner.face(dirX, dirY);
				this.owner.getAnimSys().setAnim(this.owner.orientation, 0);
				this.lastDirX = dirX;
				this.lastDirY = dirY;
			}
			this.goalTraverseEdge.init(this.owner, this.edge, this.path.Count == 0);
			// processSubgoals clears the slot whenever the traverse goal finishes, so it is
			// attached again here before the next edge.
			if(this.subGoal == null)
			{
				base.addSubgoal(this.goalTraverseEdge);
			}
		}
		else
		{
			this.status = Goal.GoalResults.completed;
		}
	}

	public override Goal.GoalResults process()
	{
		this.activateIfInactive();
		// A completed status set by init, or by an exhausted path, skips running the child.
		if(this.status != Goal.GoalResults.completed)
		{
			this.status = base.processSubgoals();
		}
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
		// After this call the goal no longer owns the stack; it goes back to
		// PoolSystem.stacksPool.
		PoolSystem.stacksPool.free(this.path);
		if(this.path == null)
		{
			UnityEngine.Debug.LogError("Goal Follow pat puth a path NULL! to the stackPool!");
		}
	}
}
