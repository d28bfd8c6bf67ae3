/*
 * Moves the unit to a fixed world position through its steering. activate computes a travel time
 * from the distance and the unit's current speed and starts the steering move. process completes
 * the goal once steering reports it is done.
 */
using UnityEngine;

/**
 *  Seek until the target is in range aplying the secure distance.
 */
public class GoalSeekToPosition : Goal
{
    private Vector2 pos;

    public GoalSeekToPosition(Unit pUnit, Vector2 pos)
        : base(pUnit, GoalType.goal_seek_to_position)
    {
        this.pos = pos;
    }

    public override void terminate()
    {
    }

    public override void activate()
    {        
        status = GoalResults.active;
        // fastMagnitude is applied to the squared distance. For example, an offset of (3,4) gives
        // 25, which gives about 5.
        float mag = Utils.fastMagnitude((pos.x - owner.position.x) * (pos.x - owner.position.x) + 
            (pos.y - owner.position.y) * (pos.y - owner.position.y));
        // A unit not ready for battle gets float.Epsilon, the smallest positive time. A ready unit
        // with zero speed gets float.MaxValue. Otherwise time is distance over speed, so 5 units
        // at speed 2.5 gives 2 seconds.
        float time = float.Epsilon;
        if (owner.readyForBattle)
        {
            if (owner.affectPropsApplier.ap.speed > 0)
            {
                time = mag / owner.affectPropsApplier.ap.speed;
            }
            else
            {
                time = float.MaxValue;
            }
        }
        
        owner.steering.moveTo(time, pos);
    }

    public override GoalResults process()
    {
        activateIfInactive();

        // isDone(true) is checked every tick after activation; the goal has no other way to
        // complete.
        if (owner.steering.isDone(true))
        {
            status = GoalResults.completed;
        }

        reactivateIfFailed();

        return status;
    }

    public override bool handleMessage(Telegram msg)
    {
        return false;
    }

    public override void render()
    {
        base.render();
    }
}
