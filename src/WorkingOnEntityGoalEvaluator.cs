using UnityEngine;

/// <summary>
///this goal evaluates the ability of bot to work on an entity.
/// </summary>
public class WorkingOnEntityGoalEvaluator: GoalEvaluator
{
	public WorkingOnEntityGoalEvaluator(float bias):
		base(bias){}
	//returns a value that indicates the Desirabilty of arriving at this 
	//goal.
	public override float calculateDesirability(Unit owner)
	{
		return  1f;
	}
	
	public override void setGoal(Unit owner)
	{
		owner.getBrain().addGoalWorkOnEntity();
	}
	
	public override void  renderInfo(Vector2 Position, Unit pUnit)
	{
		
	}
}
