/*
 * Runs the state machine of one DefenseBuilding. Each update executes the optional global state
 * before the current one. If the global state calls changeState, the new state already runs in
 * that same tick. Telegrams go to the current state first and reach the global state only if the
 * current one is absent or declines. changeState calls exit on the old state and enter on the new
 * one, and remembers the old one so revertToPreviousState can return to it.
 */
using UnityEngine;

public class DefenseBuildingStateMachine
{
    private DefenseBuilding owner;
    private DefenseBuildingState currentState;
    private DefenseBuildingState previousState;
    private DefenseBuildingState globalState;

    public DefenseBuildingStateMachine(DefenseBuilding owner)
    {
        this.owner = owner;
    }

    /// <summary>
    /// Sets the state without calling enter. Use it once before the first changeState, because
    /// changeState calls exit on the current state and needs it non-null.
    /// </summary>
    public void setCurrentState(DefenseBuildingState s)
    {
        this.currentState = s;
    }
    public void setGlobalState(DefenseBuildingState s)
    {
        this.globalState = s;
    }
    public void setPreviousState(DefenseBuildingState s)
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
    public void changeState(DefenseBuildingState newState)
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
        // changeState stores the state being left, so reverting twice toggles back. After A then
        // B, a revert gives A with previous B, and a second revert gives B again.
        this.changeState(previousState);
    }

    //returns true if in same state as current state
    public bool isInState(DefenseBuildingState st)
    {
        // Compares references. It matches the shared singleton Instance values, but a state
        // created per building, such as each new FreezeDefenseBuildingState, matches only that
        // same object.
        if(currentState == st)
            return true;
        return false;
    }

    // Accessors:
    public DefenseBuildingState getCurrentState()
    {
        return currentState;
    }

    public DefenseBuildingState getGlobalState()
    {
        return globalState;
    }
    public DefenseBuildingState getPreviousState()
    {
        return previousState;
    }

    public string getNameOfCurrentState()
    {
        string s = currentState.ToString();
        return s;
    }

    public void renderAtPos(ref Vector2 screenPos)
    {
        // Must run inside Unity's OnGUI, because the base state draws with GUI.Label and moves
        // screenPos through the ref.
        this.currentState.renderAtPos(ref screenPos);
    }

}
