using UnityEngine;
/// <summary>
/// this goal gould evaluates the ability to search for health if one is near and the bot needs health
/// </summary>
public class GetHealthGoalEvaluator : GoalEvaluator
{

	public GetHealthGoalEvaluator(float bias):base(bias){}

	//returns a value that indicates the Desirabilty of arriving at this 
	//goal.
	public override float calculateDesirability(Unit pUnit)
	{
		float distanceScore = Feature.getDistanceToItem(pUnit,ObjectEnumerations.type_health);
		
		
		if (distanceScore == 1)//does not know where health is
		{
			return 0;
		}
		
		float value = 0.2f * (1-Feature.getHealth(pUnit)) /  Feature.getDistanceToItem(pUnit,ObjectEnumerations.type_health);

		value = Mathf.Clamp(value,0f,1f);
		value *= dCharacterBias;

		return value;	
	}
	
	public override void setGoal(Unit pUnit)
	{
		pUnit.getBrain().addGoalGetItem(ObjectEnumerations.type_health);
		
	}

	public override void  renderInfo(Vector2 Position, Unit pUnit)
	{
		
	}
}
