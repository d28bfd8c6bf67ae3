/*
 * Picks a target for a defense building from the entities its sensor memory reports in field of
 * view. Each entity that is targetable and attackable gets up to 0.2 for being close relative to
 * the attack range, plus 0.8 unless it is a generic corpse. The highest score wins, and setTarget
 * is called only when the choice differs from the current target.
 */
using System.Collections.Generic;
using UnityEngine;

public class BuildingTargetingSystem : TargetingSystem
{
    private DefenseBuilding owner;

    public BuildingTargetingSystem(DefenseBuilding owner)
    {
        this.owner = owner;
    }

    public override void update ()
    {
        SensorMemory memory = owner.getSensorMem();

        // Starts below any reachable score. Because the comparison below is >=, the later of two
        // equally scored entities wins.
        float maxPriority = int.MinValue;

        IList<BattleMapGameEntity> currentTargetsRecord = memory.getUnitsInFieldOfView();

        int unitsInFOVCount = currentTargetsRecord.Count;

        BattleMapGameEntity potentialTarget = null;

        // The attack range is squared so it can be compared with the squared cell distance dst
        // without taking a square root.
        float thisAttackReach = (owner.buildingModel.AttackRange * owner.buildingModel.AttackRange);

        for(int i = 0 ; i < unitsInFOVCount; i++)
        {
            if(currentTargetsRecord[i].isTargetable(owner.buildingModel.DetectSmokeUnits))
            {
                if(memory.isEntityAttacable(currentTargetsRecord[i]))
                {
                    //	the closest the entity the higher the priority, add 20%
                    int dst = owner.getBlockingCenterCell().distSq(currentTargetsRecord[i].getBlockingCenterCell());

                    float priority = 0;
                    //remove all you need for corpse, but add something for it

                    float prioDist = (1 - (dst / thisAttackReach)) * 0.2f;
                    bool isDeadEntity = currentTargetsRecord[i].getCommonModel().getTID() == TID.TID_GENERIC_CORPSE;
                    // A live target adds 0.8, so a non-corpse inside the range always outscores a
                    // corpse.
                    float prioCorpse = (isDeadEntity ? 0 : 1) * 0.8f;

                    priority += prioDist + prioCorpse;
                    if(priority >= maxPriority)
                    {
                        potentialTarget = currentTargetsRecord[i];
                        maxPriority = priority;
                    }
                }
            }
        }

        // Skips raising OnTargetChanged when the same entity, or null again, is chosen.
        if(target != potentialTarget)
        {
            setTarget(potentialTarget);
        }
    }

    public override bool isTargetAttackable()
    {
        return owner.getSensorMem().isEntityAttacable(target);
    }
}
