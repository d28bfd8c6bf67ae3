using UnityEngine;
/// <summary>
///this goal sets the bot in a special goal forcing him go out of the obstructed not. Bot will check this goal periodically.
/// </summary>
public class ImInObstructedAreaGoalEvaluator: GoalEvaluator{
	public ImInObstructedAreaGoalEvaluator(float bias): base(bias){}
	
	
	/// <param name="owner">Unit who is iterating all goals.</param>
	public override float calculateDesirability(Unit owner){
		
		float ans;

		if (owner.ImInObstructedArea)
			ans = 1;
		else
			ans = 0;
		return ans;
	}
	
	public override void setGoal(Unit owner){
		owner.getBrain().addGoalImInObstructedArea();
	}
	
	public override void  renderInfo(Vector2 Position, Unit pUnit){
		
	}
}
