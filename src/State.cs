/// <summary>
/// Abstract base for the states of any BaseGameEntity; StateMachine calls enter, execute, exit and
/// onMessage on it, passing the entity it owns.
/// </summary>
public abstract class State
{
    public abstract void enter(BaseGameEntity entity);

    //this method call will be used to update the agent's logic;
    public abstract void execute(BaseGameEntity entity, float dt);

    public abstract void exit(BaseGameEntity entity);

    //when the agent receives a telegram, the FSM will call this method;
    public abstract bool onMessage(BaseGameEntity entity, Telegram msg);
}
