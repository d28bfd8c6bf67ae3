/*
 * Base for unit goals driven as a small state machine. A goal starts inactive, activate sets it
 * up, process is called every tick and returns the current status, and terminate ends it.
 * Subclasses call activateIfInactive at the top of process so activation happens on the first
 * tick. reactivateIfFailed turns a failure back into inactive so the next tick activates again.
 * Messages reach goals through handleMessage, and the goal type is written to and checked against
 * memory streams for replay state.
 */
using UnityEngine;

public abstract class Goal : Prot2D.MemStream.ITMemoryStream
{
    public enum GoalResults { active, inactive, completed, failed };

    protected GoalType type;
    
    protected Unit owner;

    protected GoalResults status;

    public Goal(Unit pE, GoalType type)
    {
        this.type = type;
        owner = pE;
        status = GoalResults.inactive;
    }

    public abstract void activate();

    public abstract GoalResults process();

    public abstract void terminate();

    protected void activateIfInactive()
    {
        if (status == GoalResults.inactive)
        {
            activate();
        }
    }

    /// <summary>
    /// Resets only from failed to inactive. activate itself runs on the next activateIfInactive
    /// call, not here.
    /// </summary>
    protected void reactivateIfFailed()
    {
        if (status == GoalResults.failed)
        {
            status = GoalResults.inactive;
        }
    }

    public virtual void delete()
    {

    }

    public virtual bool handleMessage(Telegram msg)
    {
        return false;
    }

    //children do not need to get the method because for them this will throw an exception.
    public virtual void addSubgoal(Goal g)
    {
        throw new UnityException("Cannot add goals to atomic goals");
    }

    public bool isComplete(){ return status == GoalResults.completed; }
    public bool isActive() { return status == GoalResults.active; }
    public bool isInactive() { return status == GoalResults.inactive; }
    public bool hasFailed() { return status == GoalResults.failed; }

    public GoalType getType() { return type; }

    public virtual void renderAtPos(ref Vector2 pos)
    {
        // pos is passed by reference and lowered 10 units per goal, so successive goals draw as a
        // stacked list. Screen.height - pos.y flips to GUI coordinates, where y grows downward.
        pos.y -= 10.0f;
        GUIStyle fontCol = new GUIStyle(GUI.skin.label);
        fontCol.fontSize = 17;
        fontCol.fontStyle = FontStyle.Bold;

        // The statuses are mutually exclusive, so exactly one colour applies.
        if (isComplete()) { fontCol.normal.textColor = Color.green; }
        if (isInactive()) { fontCol.normal.textColor = Color.grey; }
        if (hasFailed()) { fontCol.normal.textColor = Color.red; }
        if (isActive()) { fontCol.normal.textColor = Color.white; }

        string s = getType().ToString();
        GUI.Label(new Rect(pos.x, Screen.height - pos.y, 100.0f + pos.x, 22f), s, fontCol);
    }

    public virtual void render()
    {

    }

    public virtual void SaveState(Prot2D.MemStream.TMemoryStream memStream)
    {
        // Writes the type's enum name, not its numeric value.
        memStream.WriteString(type.ToString());
    }

    public virtual void RestoreState(Prot2D.MemStream.TMemoryStream memStream)
    {
        memStream.ReadString();
    }

    public virtual void AssertState(Prot2D.MemStream.TMemoryStream memStream)
    {
        // Checks the stream against the type's enum name and logs a mismatch under
        // "goal::GoalType".
        memStream.LogAssertValue(type.ToString(), "goal::GoalType", Prot2D.Replay.MediaReplay.sb);
    }
}
