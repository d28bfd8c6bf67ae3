/*
 * Brings a unit within attack range of its target. A captain that has just found its building
 * walks the path its planner already holds to it; otherwise the unit picks a cell in range of the
 * target, on the side it comes from (members of a squad spread along that side), and asks its
 * planner for a path there. The goal completes as soon as the target can be attacked (or is
 * gone); it tries a few cells before it fails, and a unit target that walks away is followed
 * again. Pooled (PoolSystem.GMoveCloseToTargetPool): init sets it up for a unit and a target.
 */
using System.Collections.Generic;
using EvtaDor.Messages;
using UnityEngine;

public class GoalMoveCloseToTarget : GoalComposite
{
    private const int MAX_TRIES = 3;
    // cells a unit target may move before its follower asks for a new path
    private const int TARGET_MOVED_CELLS = 3;

    private BattleMapGameEntity target;
    private bool waitingForPath;
    private int tries;
    private Point targetCellWhenPlanned;

    public GoalMoveCloseToTarget()
        : base(null, GoalType.goal_move_close_to_target)
    {
    }

    public void init(Unit owner, BattleMapGameEntity target)
    {
        this.owner = owner;
        this.target = target;
        subGoal = null;
        waitingForPath = false;
        tries = 0;
        status = GoalResults.inactive;
    }

    public override void activate()
    {
        status = GoalResults.active;
        removeAllSubgoals();
        if (!isTargetPresent() || isAttackable())
        {
            status = GoalResults.completed;
            return;
        }
        if (tries >= MAX_TRIES)
        {
            status = GoalResults.failed;
            return;
        }

        PathPlanner planner = owner.getPathPlanner();
        targetCellWhenPlanned = target.cell;
        if (tries == 0 && target is Building && planner.getTargetFound() == target && planner.getPathCount() > 0)
        {
            tries++;
            followPath(planner.getPath());
            return;
        }
        tries++;
        waitingForPath = true;
        planner.requestPathToCell(standCell(tries - 1));
    }

    public override GoalResults process()
    {
        activateIfInactive();
        if (status != GoalResults.active)
        {
            return status;
        }
        if (!isTargetPresent() || isAttackable())
        {
            status = GoalResults.completed;
            return status;
        }
        if (waitingForPath)
        {
            return status;
        }
        if (target is Unit && target.cell.distSq(targetCellWhenPlanned) > TARGET_MOVED_CELLS * TARGET_MOVED_CELLS)
        {
            tries = 0;
            activate();
            return status;
        }
        GoalResults subStatus = processSubgoals();
        if (subStatus == GoalResults.completed || subStatus == GoalResults.failed)
        {
            // there, but still out of range: try another cell
            activate();
        }
        return status;
    }

    public override void terminate()
    {
        if (waitingForPath)
        {
            waitingForPath = false;
            owner.getPathPlanner().unregisgerSearch();
        }
        removeAllSubgoals();
        owner.getSteering().moveToOff();
    }

    public override bool handleMessage(Telegram msg)
    {
        if (forwardMessageToFrontMostSubgoal(msg))
        {
            return true;
        }
        if (!waitingForPath)
        {
            return false;
        }
        switch (msg.msg)
        {
            case MessageType.Msg_PathReady:
                waitingForPath = false;
                followPath(owner.getPathPlanner().getPath());
                return true;
            case MessageType.Msg_NoPathAvailable:
                waitingForPath = false;
                activate();
                return true;
            default:
                return false;
        }
    }

    //------------------------------------------------------------------------
    private void followPath(List<PathEdge> path)
    {
        owner.getAnimSys().setAnim("walk", 0);
        addSubgoal(new GoalFollowPath(owner, path));
    }

    private bool isTargetPresent()
    {
        return target != null && !target.isDead() && !target.isDisabled();
    }

    private bool isAttackable()
    {
        return owner.getSensorMem().isEntityAttacable(target);
    }

    // A cell at attack range of the target, on the side of the target nearest to the unit; the
    // unit's place in its squad (and each new try) shifts it along that side.
    private Point standCell(int attempt)
    {
        Point lowerLeft;
        int w, h;
        if (target is Building)
        {
            lowerLeft = target.getBlockingPivotCell();
        }
        else
        {
            lowerLeft = target.cell;
        }
        w = Mathf.Max(1, target.cellsCollW);
        h = Mathf.Max(1, target.cellsCollH);

        Point from = owner.cell;
        int nx = Mathf.Clamp(from.x, lowerLeft.x, lowerLeft.x + w - 1);
        int ny = Mathf.Clamp(from.y, lowerLeft.y, lowerLeft.y + h - 1);

        // spread along the side the unit comes from
        int shift = owner.getPathPlanner().captain ? 0 : (owner.TPSSeq % 5) - 2;
        shift += attempt * 2 * ((attempt % 2) == 0 ? 1 : -1);
        bool horizontalSide = Mathf.Abs(from.y - ny) >= Mathf.Abs(from.x - nx);
        if (horizontalSide)
        {
            nx = Mathf.Clamp(nx + shift, lowerLeft.x, lowerLeft.x + w - 1);
        }
        else
        {
            ny = Mathf.Clamp(ny + shift, lowerLeft.y, lowerLeft.y + h - 1);
        }

        Vector2 away = new Vector2(from.x - nx, from.y - ny);
        if (away.sqrMagnitude < 0.0001f)
        {
            away = new Vector2(-1f, -1f);
        }
        away.Normalize();

        int range = owner.combatRangeBehavior != null ? Mathf.Max(1, owner.combatRangeBehavior.attackRange) : 1;
        Point dest = new Point(nx, ny);
        for (float d = range; d >= 1f; d -= 1f)
        {
            dest = new Point(nx + Mathf.RoundToInt(away.x * d), ny + Mathf.RoundToInt(away.y * d));
            if (TileUtils.insideRangeEllipse(dest, owner.cellsCollW, owner.cellsCollH, lowerLeft, w, h, range, Comparation.lessOrEqual))
            {
                break;
            }
        }
        dest.x = Mathf.Clamp(dest.x, 0, Constants.BATTLE_MAP_GRID_SPACE.numCols - 1);
        dest.y = Mathf.Clamp(dest.y, 0, Constants.BATTLE_MAP_GRID_SPACE.numRows - 1);
        return dest;
    }
}
