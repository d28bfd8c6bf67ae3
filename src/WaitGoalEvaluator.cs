using UnityEngine;


/// <summary>
///this goal evaluates the ability to bot rest. bot will stop all other activities.
/// </summary>
public class WaitGoalEvaluator: GoalEvaluator
{
	public WaitGoalEvaluator(float bias):
		base(bias){}
	//returns a value that indicates the Desirabilty of arriving at this 
	//goal.
	public override float calculateDesirability(Unit owner)
	{
		if(owner.hasAttackRole()){
			if(!owner.getTargetSys().isTargetPresent()||owner.isGettingPossessed()||owner.isPossing())
		    	return   0.99f;
		}else{
			if(!owner.getTargetSys().isTargetPresent()&&owner.hasBuildingAssociated()&& owner.getUnitHolderAssociated().isAtBuilding(owner))
				return 1;
		}
		return  0.1f;
	}
	
	public override void setGoal(Unit owner)
	{
		owner.getBrain().addGoalWait(10f);
	}
	
	public override void  renderInfo(Vector2 Position, Unit pUnit)
	{
		
	}
}
