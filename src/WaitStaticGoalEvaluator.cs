using UnityEngine;


/// <summary>
///this goal evaluates the ability to bot rest. bot will stop all other activities.
/// </summary>
public class WaitStaticGoalEvaluator: GoalEvaluator
{
	public WaitStaticGoalEvaluator(float bias):
		base(bias){}
	//returns a value that indicates the Desirabilty of arriving at this 
	//goal.
	public override float calculateDesirability(Unit owner)
	{
		if(owner.hasAttackRole()){
			if(!owner.getTargetSys().isTargetPresent()||owner.isGettingPossessed()||owner.isPossing())
				return   0.99f;
		}else{
			if(owner.hasBuildingAssociated() && owner.getUnitHolderAssociated().isAtBuilding(owner))
				return 1;
		}
		return 0;
	}
	
	public override void setGoal(Unit owner)
	{
		owner.getBrain().addGoalWaitStatic(float.MaxValue);
	}
	
	public override void  renderInfo(Vector2 Position, Unit pUnit)
	{
		
	}
}
