/*
 * Asks the unit's path planner for a path to a building type. When the planner reports a detected
 * building, it hands a copy of the found path and that building to the DijkstraPath component on
 * the scene object "DijstraLine" for display. Detection never completes the goal; it stays active.
 * Only a no-detection message sets it to failed.
 */
using System.Collections.Generic;
using EvtaDor.Messages;
using UnityEngine;

/**
 *  Initiates an Astar search in a Item like Building and once that tells us that
 *  it is complete we focus in what we like.
 */
public class GoalBuildingDetectionLine : Goal
{
    public GoalBuildingDetectionLine(Unit pUnit)
        : base(pUnit, GoalType.goal_detect_building_line)
    {
    }

    public void init()
    {
        // Back to inactive, so the next process call requests a new path.
        status = GoalResults.inactive;
    }

    public override void activate()
    {
        bool seekOther = false;

        if (!seekOther)
        {
            owner.getPathPlanner().requestPathToItem(decideTIDLookFor());
            // Set to active so later process calls do not request the path again.
            status = GoalResults.active;
        }
    }

    private TID decideTIDLookFor()
    {
        TID searchTID = TIDExtensions.buildingClassToTID(owner.unitModel.PreferedTargetBuildingClass);

        // The preferred building class is used only while existInBattle(owner) holds; otherwise
        // any building is searched.
        if (searchTID != TID.ANY_BUILDING
            && !owner.battleMap.buildingClassesCounter.existInBattle(owner))
        {
            searchTID = TID.ANY_BUILDING;
        }

        return searchTID;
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
                Building newTarget = (Building)msg.extraInfo;
                // The planner's path is copied into a new list before being handed over. Find
                // returns null if no "DijstraLine" object exists, and this line then throws.
                GameObject.Find("DijstraLine").GetComponent<DijkstraPath>().setPath(new List<PathEdge>(owner.getPathPlanner().getPath()), newTarget);

                return true;            
            case MessageType.Msg_EntityNotDetected:
                // Nothing here resets failed, so a retry needs init or the parent goal.
                status = GoalResults.failed; //try again
                return true;
        }

        return false;

    }
}
