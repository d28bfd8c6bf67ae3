/// <summary>
/// When house buiding is present all perimeter buidings should detect for units (town center also).
/// If a unit is found, all units are notifies located in the house.
/// </summary>
public class DetectUnitsDefenesArmyState : DefenseBuildingState
{
    private DetectUnitsDefenesArmyState() { }

    private static DetectUnitsDefenesArmyState instance = new DetectUnitsDefenesArmyState();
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
    /// Runs every tick and never changes state: detection and targeting repeat, and each found
    /// target is handed to the house's units instead of being attacked by the building. The owner
    /// must be a HouseBuilding, because the cast below throws InvalidCastException for any other
    /// DefenseBuilding.
    /// </summary>
    public override void execute(DefenseBuilding entity, float dt)
    {
        entity.detectUnits();
        entity.targetUnits();

        //if found a unit, notify units from house
        if (entity.getTargetSys().isTargetPresent())
        {
            ((HouseBuilding)entity).notifyUnitsToAttackTarget(entity.getTargetSys().getTarget());
            entity.getTargetSys().clearTarget();//otherwise will notify at every update call, expensive
        }
    }

    public override void exit(DefenseBuilding entity)
    { }

    public override bool onMessage(DefenseBuilding agent, Telegram msg)
    {
        return false;
    }
}
