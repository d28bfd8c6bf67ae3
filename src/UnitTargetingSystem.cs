/*
 * Chooses targets for a unit. In update, only an active formation captain picks a target: it
 * scores every live unit in view by how damaged that unit's whole formation is, minus its
 * distance, and notifies its team when it picks a new unit target. entityDetected swaps a building
 * target for a newly detected unit and reports which case applied. isPreferedTarget caches the
 * building-class check for the current building target. Reachability questions are forwarded to
 * the unit's UnitSensorMemory.
 */
using System.Collections.Generic;
using EvtaDor;
using EvtaDor.Messages;
using UnityEngine;

public class UnitTargetingSystem : TargetingSystem
{
    /// <summary>
    /// Outcome codes of entityDetected, which returns only NO_CHANGE, TARGET_SELECTED and the two
    /// building-to-unit cases.
    /// </summary>
    public enum DetectionResults
    {
        NO_CHANGE = 0,
        CHANGED_ATTACKING_UNIT_TO_GO_TO_BUILDING = 1,
        CHANGED_ATTACKING_BUILDING_TO_GO_TO_UNIT = 2,
        CHANGED_GO_TO_UNIT_TO_GO_TO_BUILDING = 3,
        CHANGED_GO_TO_BUILDING_TO_GO_TO_UNIT = 4,
        TARGET_SELECTED = 5
    };

    private Unit owner;
    private UnitSensorMemory sensorMem;
    private bool targetedABuildingBefore;
    private Building prefTargetCache;
    private bool isPrefTarget;

    public UnitTargetingSystem(Unit owner)
    :base()
    {
        this.owner = owner;
        // The cast requires the owner's sensor memory to be a UnitSensorMemory.
        this.sensorMem = (UnitSensorMemory)owner.getSensorMem();
    }

    public override void update ()
    {
        if (!this.active)
        {
            return;
        }

        //	Only Captain can get a target
        if(!owner.getPathPlanner().captain)
        {
            return;
        }

        int currUnitsFOV = owner.getSensorMem().getUnitsFieldOfViewCount();
        BattleMapGameEntity lastTarget = null;

        // A unit target is cleared before re-scoring, but a building target is kept; in that case
        // lastTarget stays null.
        if (!targetingABuilding)
        {
            lastTarget = this.target;
            target = null;
        }

        // With no units in view, the method returns without calling setTarget, so listeners are
        // not told that a unit target was cleared.
        if(currUnitsFOV == 0)
        {
            return;
        }

        float maxPriority = float.MinValue;

        //	Pick nearest closest unit and try to Kill it
        IList<BattleMapGameEntity> currentTargetsRecord = owner.getSensorMem().getUnitsInFieldOfView();

        for(int i = 0 ; i < currentTargetsRecord.Count ; i ++)
        {
            BattleMapGameEntity otherUnit = currentTargetsRecord[i];
            if(otherUnit.isDead() || otherUnit.isJumping() || otherUnit.isGettingPossessed() || otherUnit.isDisabled())
            {
                continue;
            }

            // Every entity in the field-of-view list is cast to Unit, so any other kind in the
            // list raises an InvalidCastException.
            Unit otherUnitAsUnit = (Unit)otherUnit;

            int otherFormIdx = otherUnitAsUnit.getPathPlanner().formationId;

            //	now total up all the percentages of the other unit's formation
            List<Unit> otherTeamUnits = otherUnitAsUnit.player.getEntitties().getUnits();
            int totalCurrentHp = 0;
            int totalMaxHp = 0;
            for(int j = 0; j < otherTeamUnits.Count; j ++)
            {
                Unit aliveOther = otherTeamUnits[j];
                if(aliveOther.isDead() || aliveOther.isJumping() || aliveOther.isGettingPossessed() || aliveOther.isDisabled())
                {
                    continue;
                }
                if(aliveOther.getPathPlanner().formationId != otherFormIdx)
                {
                    continue;
                }

                totalCurrentHp += aliveOther.getHitPoints();
                totalMaxHp += aliveOther.getTotalHitPoints();
            }

            // A formation with a total max HP of zero is skipped, which avoids dividing by zero.
            if(totalMaxHp == 0)
            {
                continue;
            }

            float hpPercentAvg = totalCurrentHp / ((float)totalMaxHp);

            // Example: a formation at 300 of 400 HP scores 25, and subtracting 10 for a target 10
            // units away gives 15. The strict > below keeps the first of equal scores.
            float currPriority = (1 - hpPercentAvg) * 100; //	100% priority if 0% health
            currPriority -= (otherUnitAsUnit.position - owner.position).magnitude;

            if(currPriority > maxPriority)
            {
                maxPriority = currPriority;
                target = otherUnitAsUnit;
            }
        }

        // True only when the chosen target is a unit that differs from the previous unit target.
        // In the building case lastTarget is null, so any unit choice counts.
        bool captainHadToCommand = (target != null && target != lastTarget && target != null && TIDExtensions.isUnit(target.getCommonModel().getTID()));

        // setTarget's isBuilding defaults to false, so this call clears the building flag even
        // when the kept target is a building.
        setTarget(target);

        //	If Captain is returning for re-calculation because last entity attacking died, tell team he is back
        //	so engaging process starts again
        if(captainHadToCommand)
        {
            owner.player.getEntitties().notifyTeam(0, owner.getID(),MessageType.Msg_CaptainGiveMeATarget,owner);
        }
    }

    public override bool isTargetAttackable ()
    {
        return target != null && target.state != BattleMapGameEntity.Status.disabled && owner.getSensorMem().isEntityAttacable(target);
    }

    public void setTargetUnreachable ()
    {
        sensorMem.setEntityUnReachable(target);
    }

    public bool isTargetReachable ()
    {
        return sensorMem.isEntityReachable(target);
    }

    /// <summary>
    /// Only building targets can be preferred, and the result is cached by building ID. On the
    /// cached path, preferedTargetDamageMod is written whenever the ID matches. On the fresh path,
    /// it is written only when the result is true. Otherwise the caller's value is left unchanged.
    /// </summary>
    public override bool isPreferedTarget(ref int preferedTargetDamageMod)
    {
        bool preferedTarget = false;
        if(targetingABuilding)
        {
            if(prefTargetCache != null && prefTargetCache.getID() == target.getID())
            {
                preferedTargetDamageMod = owner.unitModel.PreferedTargetDamageMod;
                preferedTarget = isPrefTarget;
            }
            else
            {
                // Casts the target to Building because targetingABuilding is set.
                prefTargetCache = (Building)target;
                preferedTarget = owner.unitModel.isPreferedTarget(prefTargetCache.buildingModel.BuildingClass);
                isPrefTarget = preferedTarget;
                if(preferedTarget)
                {
                    preferedTargetDamageMod = owner.unitModel.PreferedTargetDamageMod;
                }
            }
        }
        return preferedTarget;
    }

    public bool isAnyUnitTargetReachable()
    {
        return sensorMem.isAnyUnitReachable();
    }

    public DetectionResults entityDetected(BattleMapGameEntity entityDetected)
    {
        // With no present target, the detected entity is assigned directly rather than through
        // setTarget, so OnTargetChanged is not raised.
        if (!isTargetPresent())
        {
            target = entityDetected;
            return DetectionResults.TARGET_SELECTED;
        }

        DetectionResults results = DetectionResults.NO_CHANGE;

        bool foundNextTargetIsBuilding = TIDExtensions.isBuilding(entityDetected.getCommonModel().getTID());

        // Only a building target is replaced, and only by a non-building. The attacking state
        // picks the result code; for example, moving to a building when a unit appears gives
        // CHANGED_GO_TO_BUILDING_TO_GO_TO_UNIT.
        if (isTargetPresent())
        {
            bool currTargetIsBuilding = TIDExtensions.isBuilding(target.getCommonModel().getTID());
            if (owner.isAttacking())
            {
                if (currTargetIsBuilding)
                {
                    if (foundNextTargetIsBuilding)
                    {
                    }
                    else
                    {
                        //	was a building but now is a unit
                        setTarget(entityDetected);
                        results = DetectionResults.CHANGED_ATTACKING_BUILDING_TO_GO_TO_UNIT;
                    }
                }
            }
            else
            {
                if (currTargetIsBuilding)
                {
                    if (foundNextTargetIsBuilding)
                    {
                    }
                    else
                    {
                        //	was a building but now is a unit
                        setTarget(entityDetected);
                        results = DetectionResults.CHANGED_GO_TO_BUILDING_TO_GO_TO_UNIT;
                    }
                }
            }
        }

        return results;
    }

    public bool setTargetABuildingBeforeIfNot(bool targetedNow)
    {
        // Stores targetedNow and returns false while no building target has been recorded. Once
        // true is stored, later calls return true and leave it set.
        if(!targetedABuildingBefore)
        {
            targetedABuildingBefore = targetedNow;
            return false;
        }
        return true;
    }
}
