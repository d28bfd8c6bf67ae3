/*
 * Base for one guide step. Subclasses show or hide their hint in init and finish, and may act each
 * tick in update. The outgoing transitions are kept here in the order they were added, which is
 * the order the state machine tests them.
 */
using System.Collections.Generic;

public abstract class UserHelperState
{
	protected UserHelperStateMachine _stateMachine;

	private List<UserHelperTransition> _transitions;

	/// <summary>
	/// Cached transition count, refreshed by setTransition, addTransition and setTransitions.
	/// </summary>
	private int _transitionAmount;

	public abstract void init();

	public abstract void finish();

	public UserHelperState(UserHelperStateMachine stateMachine)
	{
		this._transitions = new List<UserHelperTransition>();
		this._stateMachine = stateMachine;
	}

	public UserHelperState(List<UserHelperTransition> transitions)
	{
		this._transitions = transitions;
		this._transitionAmount = (transitions != null) ? transitions.Count : 0;
	}

	public virtual void onDestroy()
	{
	}

	public virtual void update(float time)
	{
	}

	public void setTransition(UserHelperTransition transitions)
	{
		this._transitions = new List<UserHelperTransition>();
		this._transitions.Add(transitions);
		this._transitionAmount = this._transitions.Count;
	}

	public void addTransition(UserHelperTransition transitions)
	{
		if (this._transitions == null)
		{
			this._transitions = new List<UserHelperTransition>();
		}
		this._transitions.Add(transitions);
		this._transitionAmount = this._transitions.Count;
	}

	/// <summary>
	/// Stores the given list itself rather than a copy, so later changes to that list change this
	/// state's transitions.
	/// </summary>
	public void setTransitions(List<UserHelperTransition> transitions)
	{
		this._transitions = transitions;
		this._transitionAmount = this._transitions.Count;
	}

	public List<UserHelperTransition> getTransitions()
	{
		return this._transitions;
	}

	public int getTransitionsAmount()
	{
		return this._transitionAmount;
	}
}
