public class GoalBreakDownAndFollowPathCheckingToAttack : global::GoalComposite
{
	private System.Collections.Generic.Stack<global::PathEdge> path;
	private global::PathEdge edge;
	private System.Collections.Generic.IList<global::Point> pathToBuildingInPoints;
	private global::UnitTargetingSystem targSys;
	public GoalBreakDownAndFollowPathCheckingToAttack(global::Unit pUnit, System.Collections.Generic.Stack<global::PathEdge> path) : base(pUnit, global::GoalType.goal_break_down_and_follow_path)
    {
		this.path = path;
		this.processPath(path);
		this.targSys = (global::UnitTargetingSystem)owner.getTargetSys();
	}

	private void processPath(System.Collections.Generic.Stack<global::PathEdge> path)
	{
		this.pathToBuildingInPoints = new System.Collections.Generic.List<global::Point>();
		int count = path.Count;
		if(count > 1)
		{
			foreach(global::PathEdge pathEdge in path)
			{
				global::Point point = global::GridExtensions.worldSpaceToGridSpace(pathEdge.destination, global::Constants.BATTLE_MAP_GRID_SPACE);
				this.pathToBuildingInPoints.Add(point);
			}
			return;
		}
		global::Point destination = global::GridExtensions.worldSpaceToGridSpace(path.Peek().destination, global::Constants.BATTLE_MAP_GRID_SPACE);
		this.pathToBuildingInPoints.Add(destination);
	}

	public override void activate()
	{
		this.status = global::Goal.GoalResults.active;
		this.edge = this.path.Pop();
		this.owner.face(this.edge.source, this.edge.destination);
		this.owner.setAnimAndOr("walk", this.owner.orientation, 0);
		base.addSubgoal(new global::GoalTraverseEdge(this.owner, this.edge, this.path.Count == 0));
	}

	public override global::Goal.GoalResults process()
	{
		this.activateIfInactive();
		this.status = base.processSubgoals();
		if(this.status == global::Goal.GoalResults.completed)
		{
			bool attackable = this.targSys.isTargetAttackable();
			if(attackable)
			{
				return this.status;
			}
			if(this.path.Count > 0)
			{
				this.activate();
			}
			else
			{
				bool pathEmpty = this.path.Count == 0;
				if(pathEmpty)
				{
					return global::Goal.GoalResults.failed;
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
