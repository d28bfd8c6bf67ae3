/// <summary>
/// Abstract base for Unit states; UnitStateMachine calls enter, execute, exit and onMessage with
/// the owning Unit.
/// </summary>
public abstract class UnitState
{
    public abstract void enter(Unit entity);

    //this method call will be used to update the agent's logic;
    public abstract void execute(Unit entity, float dt);

    public abstract void exit(Unit entity);

    //when the agent receives a telegram, the FSM will call this method;
    public abstract bool onMessage(Unit entity, Telegram msg);
}
