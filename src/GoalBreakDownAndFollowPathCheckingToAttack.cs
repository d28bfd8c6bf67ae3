/// <summary>
/// Walks a unit along a stack of path edges, popping one edge per step and creating a fresh
/// GoalTraverseEdge for each. It stops as soon as the targeting system reports the target
/// attackable. The constructor also converts the edge destinations into battle-map grid cells.
/// Running out of edges without reaching attack range returns failed.
/// </summary>
public class GoalBreakDownAndFollowPathCheckingToAttack : GoalComposite
{
	private System.Collections.Generic.Stack<PathEdge> path;
	private PathEdge edge;
	private System.Collections.Generic.IList<Point> pathToBuildingInPoints;
	private UnitTargetingSystem targSys;
	public GoalBreakDownAndFollowPathCheckingToAttack(Unit pUnit, System.Collections.Generic.Stack<PathEdge> path) : base(pUnit, GoalType.goal_break_down_and_follow_path)
    {
		this.path = path;
		this.processPath(path);
		this.targSys = (UnitTargetingSystem)owner.getTargetSys();
	}

	private void processPath(System.Collections.Generic.Stack<PathEdge> path)
	{
		// With more than one edge, every destination is converted in stack enumeration order, top
		// first; with exactly one, only the top is taken. Peek throws on an empty stack, so the
		// constructor needs at least one edge.
		this.pathToBuildingInPoints = new System.Collections.Generic.List<Point>();
		int count = path.Count;
		if(count > 1)
		{
			foreach(PathEdge pathEdge in path)
			{
				Point point = GridExtensions.worldSpaceToGridSpace(pathEdge.destination, Constants.BATTLE_MAP_GRID_SPACE);
				this.pathToBuildingInPoints.Add(point);
			}
			return;
		}
		Point destination = GridExtensions.worldSpaceToGridSpace(path.Peek().destination, Constants.BATTLE_MAP_GRID_SPACE);
		this.pathToBuildingInPoints.Add(destination);
	}

	public override void activate()
	{
		this.status = Goal.GoalResults.active;
		this.edge = this.path.Pop();
		this.owner.face(this.edge.source, this.edge.destination);
		this.owner.setAnimAndOr("walk", this.owner.orientation, 0);
		// Facing is set from the edge's source and destination before walking; the third argument
		// tells the traverse goal whether this is the final edge.
		base.addSubgoal(new GoalTraverseEdge(this.owner, this.edge, this.path.Count == 0));
	}

	public override Goal.GoalResults process()
	{
		this.activateIfInactive();
		this.status = base.processSubgoals();
		if(this.status == Goal.GoalResults.completed)
		{
			bool attackable = this.targSys.isTargetAttackable();
			if(attackable)
			{
				return this.status;
			}
			// When more edges remain, activate pops the next one and adds a new traverse subgoal
			// in place of the finished one.
			if(this.path.Count > 0)
			{
				this.activate();
			}
			else
			{
				bool pathEmpty = this.path.Count == 0;
				if(pathEmpty)
				{
					return Goal.GoalResults.failed;
				}
			}
		}
		return this.status;
	}

	public override void render()
	{
		base.render();
	}

	public override void terminate()
	{
	}
}
