/// <summary>
/// State machine for a Unit, with the same flow as the other machines. The global state runs before
/// the current one each tick, and telegrams try the current state and then the global one.
/// changeState runs exit then enter and keeps one previous state.
/// </summary>
public class UnitStateMachine
{
    private Unit owner;
    private UnitState currentState;
    private UnitState previousState;
    private UnitState globalState;

    public UnitStateMachine(Unit owner)
    {
        this.owner = owner;
    }

    /// <summary>
    /// Assigns without calling enter. Use it to set the starting state, because changeState calls
    /// exit on the current state and would fail while it is null.
    /// </summary>
    public void setCurrentState(UnitState s)
    {
        this.currentState = s;
    }
    public void setGlobalState(UnitState s)
    {
        this.globalState = s;
    }
    public void setPreviousState(UnitState s)
    {
        this.previousState = s;
    }

    //call this to update the FSM
    public void update(float dt)
    {
        //if a global state exist, call it's execute method
        if(globalState != null)
            globalState.execute(owner, dt);
        //same for the current state
        if(currentState != null)
            currentState.execute(owner, dt);
    }

    /// <summary>
    /// true means some state consumed the telegram; false means neither the current nor the global
    /// state accepted it.
    /// </summary>
    public bool handleMessage(Telegram msg)
    {
        //first see if the current state is a valid receive for the telegram
        if(currentState != null && currentState.onMessage(owner, msg)){
            return true;
        }
        //if not, and if a global state has been implemented, send the message to the global state
        if(globalState != null && globalState.onMessage(owner, msg)){
            return true;
        }
        return false;
    }
    
    //change to a new state
    public void changeState(UnitState newState)
    {
        DebugUtils.Assert(newState != null, "<StateMachine::ChangeState>:trying to assign null state to current");
        //keep a record of previous state
        this.previousState = this.currentState;
        //call the exit method of the existing state
        currentState.exit(owner);
        //change state to new state
        currentState = newState;
        //call the entry method of the new state
        currentState.enter(owner);
    }

    //change state back to previous state
    public void revertToPreviousState()
    {
        // previousState must be set; after a revert, the state just left becomes the new previous
        // one.
        this.changeState(previousState);
    }

    //returns true if in same state as current state
    public bool isInState(UnitState st)
    {
        // Matches by reference, so pass the same state object that was set.
        if(currentState == st)
            return true;
        return false;
    }

    // Accessors:
    public UnitState getCurrentState()
    {
        return currentState;
    }

    public UnitState getGlobalState()
    {
        return globalState;
    }
    public UnitState getPreviousState()
    {
        return previousState;
    }

    public string getNameOfCurrentState()
    {
        string s = currentState.ToString();
        return s;
    }
}
