/// <summary>
/// Runs one guide. Each tick it updates the current state, then tests that state's transitions in
/// order and moves to the next state of the first one that fires. A null current or next state
/// finishes the guide. Finishing runs the current state's finish and onDestroy and then clears it.
/// _index is shared between update and nextState, so nextState must follow the loop that set it.
/// </summary>
public class UserHelperStateMachine
{
	protected UserHelperState _currentState;

	protected bool _finished;

	/// <summary>
	/// Index of the transition that fired; nextState reads it to choose the next state.
	/// </summary>
	private int _index;

	protected UserHelperStateMachine.TWhereWork _ambit;

	public virtual void init()
	{
		this._finished = false;
		if (this._currentState != null)
		{
			this._currentState.init();
		}
		if (this._ambit == UserHelperStateMachine.TWhereWork.NONE)
		{
			// An unset _ambit defaults to VILLAGE.
			this._ambit = UserHelperStateMachine.TWhereWork.VILLAGE;
		}
	}

	public virtual void update(float time)
	{
		if (this.isFinish())
		{
			return;
		}
		if (this._currentState == null)
		{
			this.finish();
			return;
		}
		this._currentState.update(time);
		for (this._index = 0; this._index < this._currentState.getTransitions().Count; this._index++)
		{
			if (this._currentState.getTransitions()[this._index].checkChangeState())
			{
				this.nextState();
				return;
			}
		}
	}

	public virtual void nextState()
	{
		this._currentState.finish();
		// Stops here if the machine was marked finished while the old state was finishing.
		if (this.isFinish())
		{
			return;
		}
		this._currentState = this._currentState.getTransitions()[this._index].getNextState();
		if (this._currentState != null)
		{
			this._currentState.init();
		}
		else
		{
			this.finish();
		}
	}

	public virtual void finish()
	{
		this._finished = true;
		if (this._currentState != null)
		{
			this._currentState.finish();
			this._currentState.onDestroy();
		}
		this._currentState = null;
	}

	public void setFirstState(UserHelperState currentState)
	{
		this._currentState = currentState;
	}

	public void setFinish(bool finished)
	{
		this._finished = finished;
	}

	public bool isFinish()
	{
		return this._finished;
	}

	public void setAmbit(UserHelperStateMachine.TWhereWork ambit)
	{
		this._ambit = ambit;
	}

	public UserHelperStateMachine.TWhereWork getAmbit()
	{
		return this._ambit;
	}

	public enum TWhereWork
	{
		NONE,
		VILLAGE,
		BIGMAP_AND_VILLAGE
	}
}
