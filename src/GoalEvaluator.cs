using UnityEngine;
/// <summary>
/// Goals ratio baseclass wich decides the ability of Unit to 
/// activate a certain goal
/// </summary>
public abstract class GoalEvaluator
{
	
	//this keeps tabs on how much the evaluator may be adjusted by.
	protected float dCharacterBias;
	
	///////////////////////abstract methods//////////////////////////////////////
	//-------------------------------CalculateDesirability--------------------------------
	//
	//  returns a score between 0 and 1 representing the desirability of the
	//  bot involved
	//----------------------------------------------------------------------------
	public abstract float calculateDesirability(Unit pUnit);
	
	//----------------------------------------------------------------------------
	public abstract void setGoal(Unit pUnit);
	
	//simple method that just renders some stats for the bot evaluator
	public abstract void renderInfo(Vector2 Position, Unit pUnit);


	public GoalEvaluator(float CharacterBias){
		dCharacterBias = CharacterBias;
	}
}
