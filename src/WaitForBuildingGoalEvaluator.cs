using UnityEngine;


/// <summary>
///this goal evaluates the ability of Unit to wait for all buildings to be captured. This goal is actual for defense role because in order move to the wall the defense bots may have a little halt. Using battle level editor in region can help define buildings and walls order. This is a very similar class as BuildingDetectionGoalEvaluator, but the important difference is the wait to get target isn't been.
/// </summary>
public class WaitForBuildingGoalEvaluator: GoalEvaluator
{
	public WaitForBuildingGoalEvaluator(float bias):
		base(bias){}
	//returns a value that indicates the Desirabilty of arriving at this 
	//goal.
	public override float calculateDesirability(Unit owner)
	{

		float Desirabilty = 0.01f;
		UnitSpellSystem _spellSystem = owner.getSpellSys();
		bool haveSpell = _spellSystem!=null && _spellSystem.isSpellPressent();
		if(!haveSpell && !owner.getPathPlanner().captain)//disable wait sequence if the warior have a spell
		{
			
			//it doesnt' see anyone so it must keep waiting for target
			if(!owner.getTargetSys().isTargetPresent()){//it doesnt' see anyone so it must keep scanning for troops
				Desirabilty=1;
			}
			
		}
			
		return Desirabilty;
	}
	
	public override void setGoal(Unit owner)
	{
		owner.getBrain().addGoalWaitForBuilding();
	}
	
	public override void  renderInfo(Vector2 Position, Unit pUnit)
	{
		
	}
}
