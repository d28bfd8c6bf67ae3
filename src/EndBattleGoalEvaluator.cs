using UnityEngine;


/// <summary>
///this goal evaluates the ability opf bot to end the battle and move to finish page.
/// </summary>
public class EndBattleGoalEvaluator: GoalEvaluator
{
	public EndBattleGoalEvaluator(float bias):
		base(bias){}
	//returns a value that indicates the Desirabilty of arriving at this 
	//goal.
	public override float calculateDesirability(Unit owner)
	{
		return owner.battleMap.getAttackManager().getBattleController().isBattleEnded() ? 1 : 0;
	}
	
	public override void setGoal(Unit owner)
	{
		owner.getBrain().addGoalEndBattle();
	}
	
	public override void  renderInfo(Vector2 Position, Unit pUnit)
	{
		
	}
}
