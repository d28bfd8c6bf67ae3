using UnityEngine;
/// <summary>
/// this goal evaluates the ability to chase trigger target and attack the player's tower. In the case the spell is not attack a building (for example change a wall to meadow) the following code makes him set to wait for another spellcaster to cast an attackBuiilding spell.
/// </summary>
public class AffectedByTriggerGoalEvaluator : GoalEvaluator
{
	public AffectedByTriggerGoalEvaluator(float bias):base(bias){}
	//returns a value that indicates the Desirabilty of arriving at this 
	//goal.
	public override float calculateDesirability(Unit owner)
	{
		float Desirabilty = 0.0f;

		//only do the calculation if the player is a captain
		if (owner.getPathPlanner().captain)
		{
			UnitSpellSystem _spellSystem = owner.getSpellSys();
			if (_spellSystem!=null && _spellSystem.isSpellPressent())
			{
				//in case of attack building, Unit will prepare to chase towers, regardless if he sees some
				if(TID.TID_SPELL_ATTACK_BUILDING == _spellSystem.getCurSpell().spellModel.TID){
					BattleMapGameEntity target =  owner.getTargetSys().getTarget();
					if( !_spellSystem.getCurSpell().getTarget().isDisabled()&&((target!=null && owner.getTargetSys().isTargetingABuilding())||target==null)  )
					{
		
						Desirabilty  = 1f;	
					}
				}
				else//in all other cases, the Unit will wait for the attack building spell
				{
					Desirabilty  = 1f;
				}
			}
			
			
		}
		return Desirabilty;
	}
	
	public override void setGoal(Unit owner)
	{
		owner.getBrain().addGoalAffectedByTrigger();
	}

	public override void  renderInfo(Vector2 Position, Unit pUnit)
	{
		
	}
}
