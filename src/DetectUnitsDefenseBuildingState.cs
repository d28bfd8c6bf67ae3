/// <summary>
/// More different from other states, it will detects unit and also targets them - this requires a more elaborate algorithm
/// </summary>
public class DetectUnitsDefenseBuildingState : DefenseBuildingState
{
    private DetectUnitsDefenseBuildingState() { }

    private static DetectUnitsDefenseBuildingState instance = new DetectUnitsDefenseBuildingState();
    public static DefenseBuildingState Instance
    {
        get
        {
            return instance;
        }
    }

    public override void enter(DefenseBuilding entity)
    { }

    /// <summary>
    /// Detects and targets every tick. On the first tick that yields a target it hands over to
    /// AttackUnitDefenseBuildingState, which comes back here once the target is lost or
    /// unattackable. Together the two states form the building's normal loop.
    /// </summary>
    public override void execute(DefenseBuilding entity, float dt)
    {
        entity.detectUnits();
        entity.targetUnits();

        if (entity.getTargetSys().isTargetPresent())
        {
            entity.FSM.changeState(AttackUnitDefenseBuildingState.Instance);
        }
    }

    public override void exit(DefenseBuilding entity)
    { }

    public override bool onMessage(DefenseBuilding agent, Telegram msg)
    {
        return false;
    }
}
