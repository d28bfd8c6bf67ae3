/*
 * Base class that holds one entity's current target, whether that target is a building, and an
 * active flag; subclasses choose the target in update. setTarget and clearTarget both raise
 * OnTargetChanged. scheduleUpdate and finalize register and unregister the instance with the
 * shared targeting batch updater. TargettingTarget and UnTargettingTarget adjust a count on the
 * target and remember one target ID.
 */
using EvtaDor;
using EvtaDor.Messages;
using UnityEngine;

public abstract class TargetingSystem
{
    protected BattleMapGameEntity target;
    protected bool targetingABuilding;
    protected bool active;
    public bool allowUpdate;
    private int targetingWallId;

    public abstract void update();

    public delegate void TargetChange(BattleMapGameEntity entity, bool isBuilding);

    public event TargetChange OnTargetChanged;

    public TargetingSystem()
    {
        active = true;
    }

    public void scheduleUpdate()
    {
        Singleton<BattleBatchUpdate>.Instance.getTargetingBBU().register(this);
    }

    public void finalize()
    {
        // This is the counterpart of scheduleUpdate. After it runs, allowUpdate is also false.
        Singleton<BattleBatchUpdate>.Instance.getTargetingBBU().unRegister(this);
        this.allowUpdate = false;
    }

    public abstract bool isTargetAttackable();

    public virtual bool isPreferedTarget(ref int preferedTargetDamageMod)
    {
        return false;
    }

    public bool isTargetPresent()
    {
        // A target counts as present only if it is set and is neither dead nor disabled.
        return target != null && target.state != BattleMapGameEntity.Status.dead && target.state != BattleMapGameEntity.Status.disabled;
    }

    /// <summary>
    /// isBuilding defaults to false, so a caller targeting a building must pass true, or the
    /// building flag is cleared.
    /// </summary>
    public void setTarget(BattleMapGameEntity target, bool isBuilding = false)
    {
        this.target = target;
        targetingABuilding = isBuilding;
        if(OnTargetChanged != null)
        {
            OnTargetChanged(target, isBuilding);
        }
    }

    public bool isTargetWithinFOV()
    {
        return false;
    }

    public bool isTargetingABuilding()
    {
        return targetingABuilding;
    }

    public Vector2 getLastRecordedPosition ()
    {
        return Vector2.zero;
    }

    public BattleMapGameEntity getTarget()
    {
        return target;
    }

    /// <summary>
    /// Also sets active back to true, and notifies listeners with a null target.
    /// </summary>
    public void clearTarget()
    {
        target = null;
        targetingABuilding = false;
        active = true;
        if(OnTargetChanged != null)
        {
            OnTargetChanged(target, targetingABuilding);
        }
    }

    public void clearListeners()
    {
        OnTargetChanged = null;
    }

    /// <summary>
    /// Increments the target's TargetedBattleCount and remembers its ID. Only one ID is kept, so a
    /// later call replaces it.
    /// </summary>
    public void TargettingTarget(BattleMapGameEntity target)
    {
        target.TargetedBattleCount += 1;
        targetingWallId = target.getID();
    }

    public void UnTargettingTarget(BattleMapGameEntity target)
    {
        // Decrements only for the remembered ID and only while the target's IsDagamed is false.
        // The ID is then reset to -1, so a repeat call does nothing.
        if (( target.getID() == targetingWallId ) && !( target.IsDagamed() ))
        {
            target.TargetedBattleCount -= 1;
            targetingWallId = -1;
        }
    }

    public void setTargetingABuilding(bool targABuilding)
    {
        targetingABuilding = targABuilding;
    }

    public void setActive(bool active)
    {
        this.active = active;
    }

    public bool isActive()
    {
        return this.active;
    }

    public void render()
    {

    }
}
