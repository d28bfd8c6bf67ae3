/*
 * A village builder at work: it walks to the entity it builds and hammers at it until it is sent
 * elsewhere. Without an entity it walks home; once there its workers manager hears of it and the
 * builder leaves the map.
 */
using UnityEngine;

public class GoalWorkOnEntity : GoalComposite
{
    private BattleMapGameEntity entity;
    /// <summary>
    /// Set once the walk subgoal ends; from then on process returns the status unchanged, so the
    /// goal stays active and the builder keeps hammering until something replaces this goal.
    /// </summary>
    private bool arrived;

    public GoalWorkOnEntity(Unit pUnit, BattleMapGameEntity entity)
        : base(pUnit, GoalType.goal_work_on_entity)
    {
        this.entity = entity;
    }

    public override void activate()
    {
        status = GoalResults.active;
        arrived = false;
        removeAllSubgoals();
        BattleMapGameEntity place = entity;
        // Without an entity the builder heads home; with no workers manager or no home it is
        // treated as home already.
        if (place == null)
        {
            WorkersManager workers = owner.getPlayer().getWorkerManager();
            place = workers != null ? workers.getWorkersHome(owner) : null;
        }
        if (place == null)
        {
            goneHome();
            return;
        }
        // Stands below the centre by half the height plus one, e.g. centre (10,10) with cellsCollH
        // 3 gives 3/2+1 = 2, so (10,8).
        Point dest = place.getBlockingCenterCell() - new Point(0, place.cellsCollH / 2 + 1);
        owner.becomeStatic(false);
        owner.getAnimSys().setAnim("walk", 0);
        addSubgoal(new GoalMoveToCell(owner, dest));
    }

    public override GoalResults process()
    {
        activateIfInactive();
        if (status != GoalResults.active || arrived)
        {
            return status;
        }
        GoalResults subStatus = processSubgoals();
        // A failed walk counts as arrival too: the builder works, or goes home, from wherever it
        // stopped.
        if (subStatus == GoalResults.completed || subStatus == GoalResults.failed)
        {
            arrived = true;
            if (entity != null)
            {
                Vector2 to = entity.getBlockingCenter();
                owner.face(to.x - owner.position.x, to.y - owner.position.y);
                // The hammering is the attack animation, turned toward the entity's blocking
                // centre.
                owner.setAnimAndOr("attack", owner.orientation, 0);
            }
            else
            {
                goneHome();
            }
        }
        return status;
    }

    private void goneHome()
    {
        WorkersManager workers = owner.getPlayer().getWorkerManager();
        if (workers != null)
        {
            workers.workerReachedHome(owner);
        }
        // The builder leaves the map: its cell is cleared, it is disabled and the goal completes,
        // so its brain arbitrates again.
        owner.clearCell();
        owner.setDisabled();
        status = GoalResults.completed;
    }

    public override void terminate()
    {
        removeAllSubgoals();
    }

    public override bool handleMessage(Telegram msg)
    {
        // Only the walk subgoal handles messages, so the path answers reach GoalMoveToCell.
        return forwardMessageToFrontMostSubgoal(msg);
    }
}
