/// <summary>
/// Generic state machine for any BaseGameEntity. update runs the global state and then the current
/// one. handleMessage offers a telegram to the current state before the global one. changeState
/// pairs exit with enter and remembers the state it left.
/// </summary>
public class StateMachine
{
    private BaseGameEntity owner;
    private State currentState;
    private State previousState;
    private State globalState;

    public StateMachine(BaseGameEntity owner)
    {
        this.owner = owner;
    }

    /// <summary>
    /// Seeds the first state without running enter. changeState and getNameOfCurrentState both need
    /// a current state set before they are called.
    /// </summary>
    public void setCurrentState(State s)
    {
        this.currentState = s;
    }
    public void setGlobalState(State s)
    {
        this.globalState = s;
    }
    public void setPreviousState(State s)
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
    /// Returns false only when neither state claimed the telegram, so the caller can treat it as
    /// unhandled.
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
    public void changeState(State newState)
    {
        // previousState is overwritten on every change, so only one step of history is kept.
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
        // Reverting swaps current and previous, so two reverts in a row land back on the state you
        // started from.
        this.changeState(previousState);
    }

    //returns true if in same state as current state
    public bool isInState(State st)
    {
        if(currentState == st)
            return true;
        return false;
    }

    // Accessors:
    public State getCurrentState()
    {
        return currentState;
    }

    public State getGlobalState()
    {
        return globalState;
    }
    public State getPreviousState()
    {
        return previousState;
    }

    public string getNameOfCurrentState()
    {
        string s = currentState.ToString();
        return s;
    }
}
