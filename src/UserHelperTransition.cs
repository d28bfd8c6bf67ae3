/*
 * Base for a rule deciding when the tutorial helper leaves a state: subclasses implement
 * checkChangeState, and the target state comes from a constructor or setNextState.
 */
using UnityEngine;

public abstract class UserHelperTransition{

	protected UserHelperStateMachine _stateMachine;
	protected UserHelperState _nextState;

	public UserHelperTransition (UserHelperStateMachine stateMachine){
		this._nextState = null;
		this._stateMachine = stateMachine;
	}

	public UserHelperTransition(UserHelperState nextState,UserHelperStateMachine stateMachine){
		this._nextState=nextState;
		this._stateMachine = stateMachine;
	}

	/// <summary>
	/// Calls onDestroy only when the garbage collector finalizes the object.
	/// </summary>
	~UserHelperTransition(){
		onDestroy();
	}
	public virtual void onDestroy (){

	}
	public abstract bool checkChangeState();

	public void setNextState(UserHelperState nextState){
		this._nextState= nextState;
	}

	public UserHelperState getNextState (){
		return this._nextState;
	}

}
