/*
 * Base class for battle-map triggers. A trigger is an entity with a tile region of influence
 * (circle, cone or rectangle), a TriggerInfo that says which teams and entity kinds it affects,
 * and active and removal flags. init assigns an ID, records the cell offset and activates the
 * trigger. Subclasses implement tryTrigger and update, and call onTrigger to raise OnTrigger when
 * an entity touches the region. setToBeRemovedFromGame raises OnRemoveTrigger and then drops all
 * listeners, so the owning system can prune the trigger.
 */
using EvtaDor;
using EvtaDor.Messages;
using UnityEngine;

///**
// * GameTrigger is a region that has an effect on entities that enters its region
// */

public delegate void TryGameTrigger (BattleMapGameEntity entity);
public delegate void RemoveTrigger();

public abstract class GameTrigger : BattleMapGameEntity
{
    /// <summary>
    /// Team and target-kind strings. The combined values join two kinds with a semicolon.
    /// </summary>
    public const string TEAM_ATTAKER        = "Attacker";
    public const string TEAM_DEFENDER       = "Defender";
    public const string TEAM_ATK_DEF        = "Attacker;Defender";
    public const string TARGET_UNIT         = "Unit";
    public const string TARGET_BUILDING     = "Building";
    public const string TARGET_TRAP         = "Trap";
    public const string TARGET_UNIT_BUILDING = "Unit;Building";
    public const string TARGET_DEAD_CHARACTER= "DeadCharacter";

    /// <summary>
    /// Stays null until one of the add*Region methods runs. While it is null, both touching tests
    /// return false and render draws nothing.
    /// </summary>
    protected GameTriggerRegion regionOfInfluence;
    protected bool removeFromGame = false;
    protected bool active = false;
    public TriggerInfo Info;

    public event TryGameTrigger OnTrigger;
    public event RemoveTrigger OnRemoveTrigger;

    protected GameTrigger() : base()
    {
    }

    public virtual bool init(BattleMap world, TriggerInfo triggerInfo, Point centerCell)
    {
        // Runs first, so cell holds the entity's value before the offset is computed from it.
        init(AdminID.getNextValidID(), world);
        //	store the offset since a transform will automatically follow its parent
        //	and we need to sync the cells as well
        cellToBlockOffset = centerCell - cell;
        this.Info = triggerInfo;

        // Always reports success. Subclasses may change active afterwards; LimitedLifeTimeTrigger
        // does so when a start delay is set.
        active = true;
        return true;
    }

    public void setToBeRemovedFromGame()
    {
        active = false;
        removeFromGame = true;
        // OnRemoveTrigger fires once here. Both events are then cleared, so a later call notifies
        // nobody and OnTrigger handlers stop running.
        if(OnRemoveTrigger != null)
        {
            OnRemoveTrigger();
        }
        OnRemoveTrigger = null;
        OnTrigger = null;
    }

    public void setInactive()
    {
        active = false;
    }

    public void setActive()
    {
        active = true;
    }

    public abstract void tryTrigger(BattleMapGameEntity entity);
    public abstract void update(float dt);
    /// <summary>
    /// This Building overload does nothing here. GameTriggerSystem passes buildings typed as
    /// Building, so a subclass that must react to buildings has to override this overload.
    /// </summary>
    public virtual void tryTrigger(Building entity)
    {
    }

    public bool isToBeRemoved()
    {
        return removeFromGame;
    }

    public bool isActive()
    {
        return active;
    }

    public void addCircularTileRegion(Point eLowerLeft, int eWidth,
                                      int eHeight, int tileRangeMin, int tileRangeMax)
    {
        // Each add*Region call replaces any earlier region, so a trigger holds only one shape at a
        // time.
        regionOfInfluence = new GameTriggerRegionTileCircle(eLowerLeft, eWidth, eHeight, tileRangeMin, tileRangeMax);
    }

    public void addConeTileRegion(Point eLowerLeft, int eWidth,
                                  int eHeight, int tileRange, Vector2 dir, float angleD)
    {
        regionOfInfluence = new TriggerRegionTileCone(eLowerLeft, eWidth, eHeight, tileRange, dir, angleD);
    }

    public void addRectTileRegion(Point entityLowerLeft, int eWidth, int eHeight, int tileRange)
    {
        // Grows the entity footprint by tileRange on every side. Example: a 3x3 entity at (10,10)
        // with range 2 gives lower-left (8,8) and w = h = 3 + 4 - 1 = 6.
        entityLowerLeft.x -= tileRange;
        entityLowerLeft.y -= tileRange;

        int w = eWidth + 2 * tileRange - 1;
        int h = eHeight + 2 * tileRange - 1;

        regionOfInfluence = new GameTriggerRegionTileRectangle(entityLowerLeft, w, h);
    }

    public bool isTouchingGameTrigger(Point entityCell, int cellsWith, int cellsHeight)
    {
        if(regionOfInfluence != null)
        {
            return regionOfInfluence.isTouching(entityCell, cellsWith, cellsHeight);
        }
        else
        {
            return false;
        }
    }

    public bool isTouchingGameTrigger(Vector2 EntityPos, float EntityRadius)
    {
        if(regionOfInfluence != null)
        {
            return regionOfInfluence.isTouching(EntityPos, EntityRadius);
        }
        else
        {
            return false;
        }
    }

    public override void render ()
    {
        if (regionOfInfluence != null)
        {
            regionOfInfluence.render();
        }
    }

    public virtual bool isValidTriggerForEntity(BattleMapGameEntity entity)
    {
        // By default a trigger is valid when it is active and the entity's cell footprint touches
        // the region.
        return isActive() && isTouchingGameTrigger(entity.cell, entity.cellsCollW, entity.cellsCollH);
    }

    public virtual void triggerAgain (int entityID)
    {
        // The default only logs a warning; subclasses that support re-triggering override it.
        UnityEngine.Debug.LogWarning("Override GameTrigger::TriggerAgain()");
    }

    protected void onTrigger(BattleMapGameEntity entity)
    {
        if (OnTrigger != null)
        {
            OnTrigger(entity);
        }
    }

    public GameTriggerRegion getGameTriggerRegion()
    {
        return regionOfInfluence;
    }

    /// <summary>
    /// Configuration of a trigger: radii, timing in seconds, and the team and target-kind flags
    /// that GameTriggerSystem uses to file it into groups. It also holds the air and ground filters
    /// and the shared, sharedName and targetPerSec values passed to each entity's
    /// isReadyForGameTriggerUpdate.
    /// </summary>
    public struct TriggerInfo
    {
        //effect when activated
        public int radiusMin;
        public int radiusMax;

        /// <summary>
        /// LimitedLifeTimeTrigger converts startDelay and durationActive to frames at 60 per
        /// second.
        /// </summary>
        public float startDelay;
        public float durationActive;
        public float targetPerSec;

        public bool shared;
        public bool targetsAttacker;
        public bool targetsDefender;

        public bool targetUnits;
        public bool targetBuildings;
        public bool targetsTraps;
        public bool targetsDeadCharacters;

        public bool airTargets;
        public bool groundTargets;

        public string sharedName;
        public int preferedTargetDamageMod;

        public string preferedTargetClass;
        public bool onlyPreferedTarget;
    }
}
