//DPS for most of the game Defense Buildings
public class AttackUnitDefenseBuildingState : DefenseBuildingState
{
    /// <summary>
    /// Private constructor plus one static instance. The object holds no per-building data and is
    /// shared by every building, which is why each call receives the building.
    /// </summary>
    private AttackUnitDefenseBuildingState() { }

    private static AttackUnitDefenseBuildingState instance = new AttackUnitDefenseBuildingState();
    public static AttackUnitDefenseBuildingState Instance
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
        // Falls back to detection as soon as the target is gone or no longer attackable; otherwise
        // it attacks on every tick while this state is current.
        if (!entity.getTargetSys().isTargetPresent() || !entity.getTargetSys().isTargetAttackable())
        {
            entity.FSM.changeState(DetectUnitsDefenseBuildingState.Instance);
        }
        else
        {
            entity.attackUnit();
        }
    }

    public override void exit(DefenseBuilding entity)
    { }

    public override bool onMessage(DefenseBuilding agent, Telegram msg)
    {
        return false;
    }
}
