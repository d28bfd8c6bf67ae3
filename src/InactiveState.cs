/// <summary>
/// Idle state: it does nothing each tick and declines every telegram, passing it to the global
/// state, so the building stays here until other code calls changeState.
/// </summary>
public class InactiveState : DefenseBuildingState
{
    private InactiveState() { }

    private static InactiveState instance = new InactiveState();
    public static DefenseBuildingState Instance
    {
        get
        {
            return instance;
        }
    }

    public override void enter(DefenseBuilding entity)
    {}

    public override void execute(DefenseBuilding entity, float dt)
    { }

    public override void exit(DefenseBuilding entity)
    { }

    public override bool onMessage(DefenseBuilding agent, Telegram msg)
    {
        return false;
    }
}
