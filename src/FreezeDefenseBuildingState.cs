/*
 * Freezes a defense building for a given time. enter drops the target, tints the building
 * half-transparent blue and stops its animation. execute counts down by dt, and exit restores
 * white and animation.
 */
using UnityEngine;

/// <summary>
/// Happens when under the influence of a spell for particular seconds
/// </summary>
public class FreezeDefenseBuildingState : DefenseBuildingState
{
    /// <summary>
    /// The countdown lives in the instance, so each freeze needs a new object. With 3 seconds and
    /// dt 0.5 it leaves on the sixth tick; a reused, expired instance leaves on its first tick.
    /// </summary>
    private float seconds;
    public FreezeDefenseBuildingState(float seconds)
    {
        this.seconds = seconds;
    }

    public override void enter(DefenseBuilding entity)
    {
        entity.getTargetSys().clearTarget();
        entity.getAnimSys().setColor(new UnityEngine.Color(0, 0, 1, 0.5f));
        entity.getAnimSys().setAllowUpdate(false);//freeze also unit's animation
    }

    public override void execute(DefenseBuilding entity, float dt)
    {
        seconds -= dt;
        if (seconds <= 0)
        {
            // Always resumes detection rather than reverting, whatever state the freeze
            // interrupted.
            entity.FSM.changeState(DetectUnitsDefenseBuildingState.Instance);
        }
    }

    public override void exit(DefenseBuilding entity)
    {
        entity.getAnimSys().setColor(new Color(1f, 1f, 1f, 1f));
        entity.getAnimSys().setAllowUpdate(true);
    }

    public override bool onMessage(DefenseBuilding agent, Telegram msg)
    {
        return false;
    }
}
