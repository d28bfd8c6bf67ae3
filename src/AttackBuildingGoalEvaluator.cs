using UnityEngine;
/// <summary>
/// this goal evaluates the ability to chase a tower and attack the player's tower
/// </summary>
public class AttackBuildingGoalEvaluator : GoalEvaluator
{
	public AttackBuildingGoalEvaluator(float bias):
		base(bias){}
	//returns a value that indicates the Desirabilty of arriving at this 
	//goal.
	public override float calculateDesirability(Unit owner)
	{
		float Desirabilty = 0.0f;
		
		return Desirabilty;
	}
	
	public override void setGoal(Unit pUnit)
	{
	}

	public override void  renderInfo(Vector2 Position, Unit pUnit)
	{
		
	}
}
