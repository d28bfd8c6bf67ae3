using UnityEngine;


/// <summary>
///this goal evaluates the ability to bot rest. these goal become true for all bots in the battle when the owner is editing map in btl level editor. This logic was hard to implement from anywhere, unless the bots dont' know that the owner changed states.
/// </summary>
public class EditingModeGoalEvaluator: GoalEvaluator
{
	public EditingModeGoalEvaluator(float bias):
		base(bias){}
	//returns a value that indicates the Desirability of arriving at this 
	//goal.
	public override float calculateDesirability(Unit owner)
	{
		return LevelEditorManager._isEditing ? 1 : 0;
	}
	
	public override void setGoal(Unit owner)
	{
		owner.getBrain().addEditModeGoal();
	}
	
	public override void  renderInfo(Vector2 Position, Unit pUnit)
	{
		
	}
}
