/*
 * Asks the unit's path planner for a path to the building type chosen by
 * BattleUtils.decideTIDLookFor, then waits for the planner's detection message. On detection it
 * checks that the building is still usable, sets it as the target, switches on sensor memory and
 * targeting, and marks the unit's regulators ready, which completes the goal. No detection, or a
 * null or disabled building, fails the goal so a parent can retry.
 */
using EvtaDor.Messages;
using UnityEngine;

/**
 *  Initiates an Astar search in a Item like Building and once that tells us that
 *  it is complete we focus in what we like.
 */
public class GoalBuildingDetection : Goal
{
    public GoalBuildingDetection(Unit pUnit)
        : base(pUnit, GoalType.goal_detect_building)
    {
    }

    public void init()
    {
        status = GoalResults.inactive;
    }

    public override void activate()
    {
        bool seekOther = false;

        if (!seekOther)
        {
            owner.getPathPlanner().requestPathToItem(BattleUtils.decideTIDLookFor(owner));
            // Becoming active stops process from re-requesting the path every tick.
            status = GoalResults.active;
        }
    }

    public override GoalResults process()
    {
        //if status is inactive, call activate
        activateIfInactive();

        return status;
    }

    public override void terminate()
    {

    }

    public override bool handleMessage(Telegram msg)
    {
        switch (msg.msg)
        {
            case MessageType.Msg_EntityDetected:
                processMsg(msg);
                return true;
            case MessageType.Msg_EntityNotDetected:
                // process never resets failed, so a retry depends on init or the parent goal.
                status = GoalResults.failed; //try again
                return true;
        }

        return false;

    }

    private void processMsg(Telegram msg)
    {
        // Set first, then overwritten with failed if the building check below rejects the message.
        status = GoalResults.completed; 
        BattleMapGameEntity building = (BattleMapGameEntity)msg.extraInfo;

        //may be another subgoal of the root root has destroyed it
        if (building == null || building.isDisabled())
        {
            Debug.LogError("Entity NULL or disabled, search another one");
            status = GoalResults.failed;
            return;
        }

        // The cast through object throws if the target system is not a UnitTargetingSystem. The
        // cross marker is created only when that call returns false.
        if (!((UnitTargetingSystem)(object)owner.getTargetSys()).setTargetABuildingBeforeIfNot(true))
        {
            BuildingTargetCross.create(building);
        }

        // The target is set before sensor memory and targeting are switched on.
        owner.getTargetSys().setTarget(building, true);
        owner.getSensorMem().setActive(true);
        owner.getTargetSys().setActive(true);

        owner.setRegulatorsReady();
    }
}
