/// <summary>
/// Attack state for pump towers. Each tick it attacks while a target is present. Unlike the general
/// attack state it never changes state on its own, so a tower keeps this state until other code
/// moves it.
/// </summary>
public class AttackUnitPumpTowerState : DefenseBuildingState
{
    public AttackUnitPumpTowerState() { }

    private static AttackUnitPumpTowerState instance = new AttackUnitPumpTowerState();
    public static DefenseBuildingState Instance
    {
        get { return instance; }
    }

    public override void enter(DefenseBuilding entity)
    {}

    public override void execute(DefenseBuilding entity, float dt)
    {
        bool isTarget = entity.getTargetSys().isTargetPresent();
        if (isTarget)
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
