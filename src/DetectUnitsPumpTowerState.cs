/// <summary>
/// Detection state for pump towers: it detects and targets every tick, and on finding a target it
/// switches to AttackUnitPumpTowerState and starts the attack animation facing north. The animation
/// is set after changeState, and the attack state's enter is empty, so nothing overrides it.
/// </summary>
public class DetectUnitsPumpTowerState : DefenseBuildingState
{
    private DetectUnitsPumpTowerState() { }

    private static DetectUnitsPumpTowerState instance = new DetectUnitsPumpTowerState();
    public static DefenseBuildingState Instance
    {
        get
        {
            return instance;
        }
    }

    public override void enter(DefenseBuilding entity)
    { }

    public override void execute(DefenseBuilding entity, float dt)
    {
        entity.detectUnits();
        entity.targetUnits();

        if (entity.getTargetSys().isTargetPresent())
        {
            entity.FSM.changeState(AttackUnitPumpTowerState.Instance);
            entity.getAnimSys().setAnim("attack", Utils.Orientation.Or_N, 0);
        }
    }

    public override void exit(DefenseBuilding entity)
    { }

    public override bool onMessage(DefenseBuilding agent, Telegram msg)
    {
        return false;
    }
}
