/*
 * Moves a unit out of an obstructed map area. Activation completes at once if the unit's position
 * is already free. Otherwise it clears and stops any path search, steps outward from the point of
 * the unit's grid cell until it finds a free point, and adds a GoalSeekToPosition subgoal to walk
 * there. process completes when that subgoal completes and clears the owner's ImInObstructedArea
 * flag.
 */
using UnityEngine;


/**
 * Is used when any other kind of goal detects that we are in an invalid
 * point that could be obstructed. I must go to a valid position here
 */
public class GoalImObstructed : GoalComposite
{
    private float seconds;

    public GoalImObstructed(Unit pUnit)
        : base(pUnit, GoalType.goal_im_obstructed)
    {
    
    }

    public override void activate()
    {
        // Drops subgoals left from an earlier activation so a retry does not stack seek goals.
        removeAllSubgoals();
        if (!owner.battleMap.isPointObstructed(owner.getPos(), false, owner.unitModel.IsFlying, owner.unitModel.JumpWalls))
        {
            owner.ImInObstructedArea = false;
            status = GoalResults.completed;            
            return;
        }

        //unregistry search is needed to stop search
        owner.getPathPlanner().clearPath();
        if (owner.getPathPlanner().isSearchOn())
        {
            owner.getPathPlanner().unregisgerSearch();
        }

        // Snapping to the grid cell and back gives the cell's reference point in world space. dir
        // points from that point to the unit.
        Point obstructedNode = owner.getPos().worldSpaceToGridSpace(Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        Vector2 obstructedEntity_wPos = obstructedNode.gridSpaceToWorldSpace(Constants.BATTLE_MAP_HRCHY_GRID_SPACE);

        Vector2 unitPosition = owner.getPos();
        Vector2 dir = unitPosition - obstructedEntity_wPos;
        // If the unit sits exactly on the reference point, dir is zero and normalized stays zero.
        // The steps then never move, and all ten tries fail.
        Vector2 normalDir = dir.normalized;
        int tries = 10;
        while (tries-- > 0) //we have to go out
        {
            // Each step is 0.5 * 0.32006 = 0.16003 world units, so ten steps reach at most about
            // 1.6 units from the start.
            unitPosition += normalDir * 0.5f * 0.32006f;
            if (!owner.battleMap.isPointObstructed(unitPosition, false, owner.unitModel.IsFlying, owner.unitModel.JumpWalls))
            {
                break; //we have found a non-obstructed point
            }
        }
        // tries ends at -1 only when all ten steps failed. A break on the tenth step leaves it at
        // 0.
        if (tries == -1) //all choices are the same, so cannot get out now
        {
            // Inactive makes the next process call run activate again from the unit's new
            // position.
            status = GoalResults.inactive;
            return;
        }
        addSubgoal(new GoalSeekToPosition(owner, unitPosition));
        
        status = GoalResults.active;
        
    }

    public override GoalResults process()
    {
        activateIfInactive();
        if (status != GoalResults.completed)
        {
            // Runs only while the goal is not already complete, so a goal that completed during
            // activation skips its subgoals.
            GoalResults subGoalResult = processSubgoals();
            if (subGoalResult == GoalResults.completed)
            {
                owner.ImInObstructedArea = false;
                status = GoalResults.completed;
            }
            
        }

        return status;
    }

    public override void terminate()
    {
        owner.getSteering().moveToOff();
    }
}
