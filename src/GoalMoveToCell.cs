/*
 * Walks the unit to a cell of the battle map: asks its path planner for a path there and, once
 * the path is ready, follows it edge by edge (GoalFollowPath). Completes when the path is walked;
 * fails when no path exists.
 */
using EvtaDor.Messages;

public class GoalMoveToCell : GoalComposite
{
    private Point cell;
    /// <summary>
    /// True from the path request until Msg_PathReady or Msg_NoPathAvailable arrives; while it is
    /// set, process runs no subgoal and terminate cancels the pending search.
    /// </summary>
    private bool waitingForPath;

    public GoalMoveToCell(Unit pUnit, Point cell)
        : base(pUnit, GoalType.goal_move_to_cell)
    {
        this.cell = cell;
    }

    public Point getCell()
    {
        return cell;
    }

    public override void activate()
    {
        status = GoalResults.active;
        removeAllSubgoals();
        // A unit already standing on the cell completes at once, without asking the planner, so no
        // path message is awaited.
        if (owner.cell == cell)
        {
            status = GoalResults.completed;
            return;
        }
        waitingForPath = true;
        owner.getPathPlanner().requestPathToCell(cell);
    }

    public override GoalResults process()
    {
        activateIfInactive();
        // While the path is still awaited there is no subgoal yet, so the status stays active
        // until handleMessage receives the planner's answer.
        if (status == GoalResults.active && !waitingForPath)
        {
            GoalResults subStatus = processSubgoals();
            // The follow-path subgoal's outcome becomes this goal's outcome: completed when the
            // path is walked, failed when following it fails.
            if (subStatus == GoalResults.completed || subStatus == GoalResults.failed)
            {
                status = subStatus;
            }
        }
        return status;
    }

    public override void terminate()
    {
        if (waitingForPath)
        {
            waitingForPath = false;
            // Withdraws the request still pending with the planner before the goal goes away.
            owner.getPathPlanner().unregisgerSearch();
        }
        removeAllSubgoals();
        owner.getSteering().moveToOff();
    }

    public override bool handleMessage(Telegram msg)
    {
        // A running GoalFollowPath sees every message first; only the ones it leaves unhandled
        // reach the path handling below.
        if (forwardMessageToFrontMostSubgoal(msg))
        {
            return true;
        }
        // Path messages are ignored, and false is returned, when this goal has no request pending.
        if (!waitingForPath)
        {
            return false;
        }
        switch (msg.msg)
        {
            case MessageType.Msg_PathReady:
                waitingForPath = false;
                owner.getAnimSys().setAnim("walk", 0);
                // The path is read from the planner at the moment it reports ready.
                addSubgoal(new GoalFollowPath(owner, owner.getPathPlanner().getPath()));
                return true;
            case MessageType.Msg_NoPathAvailable:
                waitingForPath = false;
                // No path to the cell: the goal fails, and process returns failed on its next
                // call.
                status = GoalResults.failed;
                return true;
            default:
                return false;
        }
    }
}
