using UnityEngine;
/// <summary>
///  
///this goal calculate de probability of searching a weapon. it dependds on distance, weapon has and health.
/// </summary>
public class GetWeaponGoalEvaluator : GoalEvaluator
{
	
    //the type of weapon this bot is trying to acquire
	private ObjectEnumerations iWeaponType;
	

	public GetWeaponGoalEvaluator(float bias, ObjectEnumerations WeaponType):
		base(bias){
		iWeaponType = WeaponType;
	}
	//returns a value that indicates the Desirabilty of arriving at this 
	//goal.  The desirability is calculated using a metric that takes into
	//account bot's distance from the weapon and how much health bot has. If 
	//this bot does not currently own a weapon of the type specified when the 
	//object was instantiated then the desirability value is further affected by the strength of the current holding weapon. (bots that have low strength will get a much higher desirability indicator and vice versa)
	public override float calculateDesirability(Unit pUnit)
	{
		//first grab the distance to the closest instance of this weapon.
		double DistanceScore = Feature.getDistanceToItem(pUnit, iWeaponType);
		
		
		if (DistanceScore == 1)//does not know where item is
		{
			return 0;
		}
		
		float health = Feature.getHealth(pUnit);
		
		//get Strength of the carried weapon
		float IndividualWeaponStrength = Feature.getIndividualWeaponStrength (pUnit, iWeaponType);
		
		float value = 0.15f * health * (1f-IndividualWeaponStrength) / (float)DistanceScore;
		//make sure the value is in the range 0 to 1
		value = Mathf.Clamp (value, 0, 1);
		
		//bias the value according to the personality of the bot
		value *= dCharacterBias;
		

		return value;
	}
	
	public override void setGoal(Unit pUnit)
	{
		pUnit.getBrain().addGoalGetItem(iWeaponType);
		
	}

	public override void  renderInfo(Vector2 Position, Unit pUnit)
	{
		
	}
}
