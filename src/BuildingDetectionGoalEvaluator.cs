using UnityEngine;


/// <summary>
///this goal evaluates the ability to detect BuildingHolders which isn't been capture yet. 
/// </summary>
public class BuildingDetectionGoalEvaluator: GoalEvaluator
{
	public BuildingDetectionGoalEvaluator(float bias):
		base(bias){}
	//returns a value that indicates the Desirabilty of arriving at this 
	//goal.
	public override float calculateDesirability(Unit owner)
	{

				float Desirabilty = 0.0f;
				UnitSpellSystem _spellSystem = owner.getSpellSys();
				bool haveSpell = _spellSystem!=null && _spellSystem.isSpellPressent();
				if(!haveSpell && owner.getPathPlanner().captain)//disable building detection if the warior have a spell
				{
					
					//it doesnt' see anyone so it must keep scanning buildingHolders
					if(!owner.getTargetSys().isTargetPresent()){//it doesnt' see anyone so it must keep scanning for troops
						Desirabilty=1;
					}
					
				}
				
				return Desirabilty;

	}
	
	public override void setGoal(Unit owner)
	{
		owner.getBrain().addGoalDetectBuilding();
	}
	
	public override void  renderInfo(Vector2 Position, Unit pUnit)
	{
		
	}
}
