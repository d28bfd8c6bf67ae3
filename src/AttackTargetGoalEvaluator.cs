using UnityEngine;
/// <summary>
/// this goal evaluates the ability to chase and attack a bot.
/// </summary>
public class AttackTargetGoalEvaluator : GoalEvaluator
{
	public AttackTargetGoalEvaluator(float bias):
		base(bias){}
	//returns a value that indicates the Desirabilty of arriving at this 
	//goal.
	public override float calculateDesirability(Unit owner)
	{
		float Desirabilty = 0.0f;

		if (owner.getTargetSys().isTargetPresent())
		{
			Desirabilty =  0.9f;
		}

		return Desirabilty;
	}
	
	public override void setGoal(Unit pUnit)
	{
		pUnit.getBrain().addGoalAttackTarget();
	}

	public override void  renderInfo(Vector2 Position, Unit pUnit)
	{
		
	}
}
