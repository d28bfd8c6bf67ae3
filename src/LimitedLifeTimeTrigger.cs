/*
 * Trigger that moves a frame Regulator through two phases: an optional inactive delay of
 * startDelay seconds, then an active window of durationActive seconds, after which the trigger
 * flags itself for removal. Times are converted to frames at 60 per second, and the active window
 * lasts at least one frame. While the trigger is active, tryTrigger raises OnTrigger for entities
 * whose cells touch the region.
 */
using EvtaDor;
using EvtaDor.Messages;
using UnityEngine;

public class LimitedLifeTimeTrigger : GameTrigger
{
    private Regulator regulator;

    public LimitedLifeTimeTrigger() : base()
    {
    }

    public bool init(BattleMap world, TriggerInfo info, Point centerCell)
    {
        //ParentClass Init
        base.init(world, info, centerCell);

        // When a delay is configured, this replaces the active = true that base.init set.
        active = info.startDelay <= 0;

        if (active)
        {
            // For example, durationActive 0.5 gives 30 frames, while 0.01 truncates to 0 and is
            // raised to 1.
            int frames = (int)(60f * Info.durationActive);
            if(frames == 0)
            {
                frames = 1;
            }
            regulator = new Regulator(frames, Regulator.RegulatorType.REGULATOR_FRAME, true);
            regulator.setNextReady(frames);
        }
        else
        {
            // The delay frame count is truncated and, unlike the active window, is not raised to
            // at least 1.
            regulator = new Regulator((int)(60f*info.startDelay), Regulator.RegulatorType.REGULATOR_FRAME, true);
            regulator.setNextReady((int)(60f*Info.startDelay));
        }

        return true;
    }

    public override void update(float dt)
    {
        // When the regulator fires, an active trigger ends and is flagged for removal. An inactive
        // trigger, which is still in its delay, starts its active window.
        if(regulator.isReady())
        {
            if(isActive())
            {
                setInactive();
                setToBeRemovedFromGame();
            }
            else
            {
                int frames = (int)(60f * Info.durationActive);
                if(frames == 0)
                {
                    frames = 1;
                }
                regulator.setNextReady(frames);
                setActive();
            }
        }
    }

    public override void tryTrigger(Building building)
    {
        // Buildings are tested from their blocking pivot cell. Other entities use the grid cell of
        // their world position.
        bool touchingTarget = isTouchingGameTrigger(building.getBlockingPivotCell(), building.cellsCollW, building.cellsCollH);
        if (touchingTarget)
        {
            onTrigger(building);
        }
    }

    public override void tryTrigger(BattleMapGameEntity entity)
    {
        Vector2 entityPos = entity.getPos();
        Point entityPos2 = GridExtensions.worldSpaceToGridSpace(entityPos, Constants.BATTLE_MAP_GRID_SPACE);
        bool touchingTarget = isTouchingGameTrigger(entityPos2, entity.cellsCollW, entity.cellsCollH);
        if (touchingTarget)
        {
            onTrigger(entity);
        }
    }
}
