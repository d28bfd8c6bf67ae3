/*
 * The base of everything that stands on the battle map: buildings, traps, spells, game triggers,
 * environment, units, projectiles and corpses. It gives each one an id registered in the
 * EntityManager (so telegrams reach it), the battle map and the player it belongs to, hit points,
 * a life state (Status) with sub-states (boosted ...), the applier of affect properties (buffs),
 * the sprite action tool of its "Sprite" child and its village controller.
 *
 * The static events tell the battle what happens to the entities: a building spawns (its first
 * step to alive), is destroyed or changes state, loot is stolen, a unit has spawned or died, a
 * spell spawns (its first step to alive) and a projectile dies. Subclasses raise the others
 * through the protected static on... methods, as events can only be raised here.
 *
 * Placed entities (buildings, traps, environment) are kept in a static list for the village
 * placement checks (getAllEntities, isEntityAtCell, findAtCell, getBattleMapValidCell).
 */
using System.Collections.Generic;
using Cocos2D;
using EvtaDor.Messages;
using UnityEngine;

public abstract class BattleMapGameEntity : MapGameEntity
{
    public enum Status
    {
        spawn,
        alive,
        attack,
        sleeping,
        jumping,
        possessed,
        trapTriggered,
        dead,
        disabled
    }

    public enum SubState
    {
        boosted = 1 << 0
    }

    public delegate void StateChanged(Status state);

    public const int kColorActionTag = 2093678593;
    public const int kScaleActionTag = 2093678594;
    public const int kRotationActionTag = 2093678595;

    //------------------------------------------------------------------------
    //  battle events
    //------------------------------------------------------------------------
    public static event BuildingDelegate BuildingSpawnEvent;
    public static event BuildingDelegate BuildingDestroyedEvent;
    public static event BuildingDelegate BuildingStateChangeEvent;
    public static event ResourceStolenDelegate ResourceStolenEvent;
    public static event UnitDelegate UnitPostSpawnEvent;
    public static event UnitDelegate UnitDiedEvent;
    public static event SpellDelegate SpellSpawnEvent;
    public static event ProjectileDelegate ProjectileDied;

    public event StateChanged OnStateChanged;
    public event HitPointsChanged OnHitPointsChanged;

    private static readonly List<BattleMapGameEntity> placedEntities = new List<BattleMapGameEntity>(256);

    //------------------------------------------------------------------------
    [System.NonSerialized] public BattleMap battleMap;   // set by init; a prefab holds no scene object
    public Player player;
    public AffectPropertiesApplier affectPropsApplier;
    public SpRendererActionTool spriteActionTool;

    // how many units are attacking this entity (walls count their attackers)
    public int TargetedBattleCount;
    // the place of the entity in its squad's sequence of tactical positions
    public int TPSSeq;

    protected int hitPoints;
    protected int totalHitPoints;
    protected Vector3 _originalLocalPos;
    protected BattleMapEntityController battleMapEntityController;

    private Status _state = Status.spawn;
    private Status stateBeforeSleep;
    private int subStates;
    private bool battleMapEntityTag;

    // game triggers: when each trigger (or shared trigger name) may touch this entity again
    private Dictionary<string, float> triggerNextReadyTime = new Dictionary<string, float>(4);

    private GameTriggerRegionTileRectangle boundingRect;

    //------------------------------------------------------------------------
    public Status state
    {
        get { return _state; }
        set
        {
            Status old = _state;
            _state = value;
            if (old == value)
            {
                return;
            }
            if (old == Status.spawn && value == Status.alive)
            {
                onFirstAlive();
            }
            if (OnStateChanged != null)
            {
                OnStateChanged(value);
            }
            if (this is Building && BuildingStateChangeEvent != null)
            {
                BuildingStateChangeEvent((Building)this);
            }
        }
    }

    // A building or spell that steps from spawn to alive has just been made by its factory.
    private void onFirstAlive()
    {
        if (this is Building)
        {
            if (BuildingSpawnEvent != null)
            {
                BuildingSpawnEvent((Building)this);
            }
        }
        else if (this is Spell)
        {
            if (SpellSpawnEvent != null)
            {
                SpellSpawnEvent((Spell)this);
            }
        }
    }

    //------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();
        // The prefabs draw the entity through a child named "Sprite" (a blank prefab makes it on Find).
        if (transform.Search("Sprite") == null && transform.Find("Sprite") == null)
        {
            GameObject sprite = new GameObject("Sprite");
            sprite.AddComponent<SpriteRenderer>();
            sprite.transform.SetParent(transform);
            CSTransform.setLocalPosition(sprite.transform, 0f, 0f);
        }
        if (battleMapEntityController == null)
        {
            battleMapEntityController = new BattleMapEntityController();
        }
    }

    //------------------------------------------------------------------------
    public void init(int id, BattleMap world)
    {
        setID(id);
        battleMap = world;
        Singleton<EntityManager>.Instance.registerEntity(this);

        _state = Status.spawn;
        subStates = 0;
        hitPoints = 0;
        totalHitPoints = 0;
        TargetedBattleCount = 0;
        TPSSeq = id < 0 ? -id : id;
        triggerNextReadyTime.Clear();

        if ((this is Building || this is Trap || this is EnvironmentEntity) && !placedEntities.Contains(this))
        {
            placedEntities.Add(this);
        }
    }

    public void initSpriteActionTool(Transform sprite)
    {
        if (sprite == null)
        {
            sprite = transform.Search("Sprite");
        }
        spriteActionTool = new SpRendererActionTool(sprite);
    }

    // Game triggers keep, per entity, when they may touch it again: a new entity (of either side,
    // whatever its model) starts untouched.
    public void initTriggers(bool isDefender, ICommonModel model)
    {
        triggerNextReadyTime.Clear();
    }

    //------------------------------------------------------------------------
    public void setPlayer(Player p)
    {
        player = p;
    }

    public Player getPlayer()
    {
        return player;
    }

    public BattleMapEntityController getController()
    {
        if (battleMapEntityController == null)
        {
            battleMapEntityController = new BattleMapEntityController();
        }
        return battleMapEntityController;
    }

    public BuildingControllerListeners getListenersInterface()
    {
        return getController().getListeners();
    }

    //------------------------------------------------------------------------
    //  life state
    //------------------------------------------------------------------------
    public bool isAlive()
    {
        return _state == Status.alive || _state == Status.attack || _state == Status.sleeping
            || _state == Status.jumping || _state == Status.possessed;
    }

    public bool isDead()
    {
        return _state == Status.dead;
    }

    public bool isDisabled()
    {
        return _state == Status.disabled;
    }

    public void setAlive()
    {
        state = Status.alive;
    }

    public void setDisabled()
    {
        state = Status.disabled;
    }

    public bool isSleeping()
    {
        return _state == Status.sleeping;
    }

    // Time stopped for the entity (its speed fell to zero).
    public virtual void gotoSleep()
    {
        if (_state != Status.sleeping && isAlive())
        {
            stateBeforeSleep = _state;
            state = Status.sleeping;
        }
    }

    public virtual void awakeFromSleep()
    {
        if (_state == Status.sleeping)
        {
            state = stateBeforeSleep;
        }
    }

    public bool isJumping()
    {
        return _state == Status.jumping;
    }

    public bool isGettingPossessed()
    {
        return _state == Status.possessed;
    }

    // Can an enemy aim at it? Stealthy entities (smoke) only for those that see through it.
    public bool isTargetable(bool detectStealth = false)
    {
        if (!isAlive() || isJumping())
        {
            return false;
        }
        if (affectPropsApplier != null)
        {
            if (affectPropsApplier.ap.invisible)
            {
                return false;
            }
            if (affectPropsApplier.ap.stealth > 0 && !detectStealth)
            {
                return false;
            }
        }
        return true;
    }

    public void setSubStateActive(bool active, SubState subState)
    {
        if (active)
        {
            subStates |= (int)subState;
        }
        else
        {
            subStates &= ~(int)subState;
        }
    }

    public bool isSubStateActive(SubState subState)
    {
        return (subStates & (int)subState) != 0;
    }

    //------------------------------------------------------------------------
    //  hit points
    //------------------------------------------------------------------------
    public int getHitPoints()
    {
        return hitPoints;
    }

    public int getTotalHitPoints()
    {
        return totalHitPoints;
    }

    public bool IsDagamed()
    {
        return hitPoints < totalHitPoints;
    }

    public void restoreHealthToMaximum()
    {
        ICommonModel model = getCommonModel();
        if (model != null)
        {
            totalHitPoints = model.getHitPoints();
        }
        hitPoints = totalHitPoints;
        notifyHitPointsChanged();
    }

    protected void setHitPoints(int cur, int total)
    {
        totalHitPoints = total;
        hitPoints = cur;
        notifyHitPointsChanged();
    }

    public void addHitPoints(int val)
    {
        if (hitPoints <= 0 || val <= 0)
        {
            return;
        }
        hitPoints = Mathf.Min(hitPoints + val, totalHitPoints);
        notifyHitPointsChanged();
    }

    // Takes the damage; the one who dealt the killing blow hears Msg_YouKillMe.
    protected virtual void takeHitPoints(int val, int senderId)
    {
        if (hitPoints <= 0)
        {
            return;
        }
        hitPoints -= val;
        if (hitPoints < 0)
        {
            hitPoints = 0;
        }
        notifyHitPointsChanged();
        if (hitPoints == 0 && senderId != 0 && senderId != id)
        {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, id, senderId, MessageType.Msg_YouKillMe, this);
        }
    }

    protected void notifyHitPointsChanged()
    {
        if (OnHitPointsChanged != null)
        {
            OnHitPointsChanged(hitPoints, totalHitPoints);
        }
    }

    protected virtual void onDeath()
    {
    }

    //------------------------------------------------------------------------
    //  telegrams
    //------------------------------------------------------------------------
    // Messages every entity answers: Msg_DestroyEntity to one that is not otherwise told to go,
    // Msg_AddHitpoints to heal. True when the message was taken here.
    public override bool handleMessage(Telegram msg)
    {
        switch (msg.msg)
        {
            case MessageType.Msg_AddHitpoints:
                if (msg.extraInfo is int)
                {
                    addHitPoints((int)msg.extraInfo);
                    return true;
                }
                return false;
            default:
                return false;
        }
    }

    // Game triggers touch an entity once, or once every 1 / targetPerSec seconds while they last.
    // A shared trigger counts as one with every other trigger of its name.
    public bool isReadyForGameTriggerUpdate(int triggerId, bool shared, string sharedName, float targetPerSec)
    {
        string key = shared && !string.IsNullOrEmpty(sharedName) ? sharedName : triggerId.ToString();
        float now = battleTime();
        float nextTime;
        if (triggerNextReadyTime.TryGetValue(key, out nextTime))
        {
            if (nextTime < 0f || now < nextTime)
            {
                return false;
            }
        }
        triggerNextReadyTime[key] = targetPerSec > 0f ? now + 1f / targetPerSec : -1f;
        return true;
    }

    private static float battleTime()
    {
        DataPersistent dp = Singleton<DataPersistent>.Instance;
        if (dp != null && dp.getMedia() != null)
        {
            return dp.getMedia().getElapsed();
        }
        return Time.time;
    }

    //------------------------------------------------------------------------
    //  cells
    //------------------------------------------------------------------------
    // The lower left blocking cell, with the blocking offset worked out again from the
    // entity's bounds first (the entity may not have done so since its bounds were set).
    public Point calculateAndGetCollisionPivot()
    {
        calculateBlockingCellOffset();
        return getBlockingPivotCell();
    }

    // The blocking cells of the entity: lower left cell, width and height less one.
    public GameTriggerRegionTileRectangle boundingCellRect()
    {
        Point pivot = getBlockingPivotCell();
        int w = Mathf.Max(0, cellsCollW - 1);
        int h = Mathf.Max(0, cellsCollH - 1);
        if (boundingRect == null)
        {
            boundingRect = new GameTriggerRegionTileRectangle(pivot, w, h);
        }
        else
        {
            boundingRect.triggerLowerLeft = pivot;
            boundingRect.triggerWidth = w;
            boundingRect.triggerHeight = h;
        }
        return boundingRect;
    }

    public bool findPosOutsideEntityRect(float rad, ref Vector2 curPos, Vector2 prevPos, bool predicting, bool flying, bool canJumpWalls)
    {
        return EntityExtensions.findPosOutsideEntityRect(this, rad, ref curPos, prevPos, predicting, flying, canJumpWalls);
    }

    public void setBattleMapEntityTag(bool tag)
    {
        battleMapEntityTag = tag;
    }

    public bool isBattleMapEntityTagged()
    {
        return battleMapEntityTag;
    }

    //------------------------------------------------------------------------
    //  sprite actions
    //------------------------------------------------------------------------
    protected void addActionTo(SpriteRenderer sp, CCAction upDownSeq, CCAction scaleUpDown, CCAction blackWhite)
    {
        if (CCActionManager.Instance.NumberOfRunningActionsInTarget(sp) > 0
            || CCActionManager.Instance.NumberOfRunningActionsInTarget(sp.transform) > 0)
        {
            removeActionFrom(sp);
        }
        Transform spt = sp.transform;
        CCActionManager.Instance.AddAction(upDownSeq, spt, false);
        CCActionManager.Instance.AddAction(scaleUpDown, spt, false);
        CCActionManager.Instance.AddAction(blackWhite, sp, false);
    }

    protected void removeActionFrom(SpriteRenderer sp, float defaultScale = 1)
    {
        Transform spt = sp.transform;
        CCActionManager.Instance.RemoveAllActionsFromTarget(sp);
        CCActionManager.Instance.RemoveAllActionsFromTarget(spt);
        sp.color = Color.white;
        CSTransform.setLocalScaleXY(spt, defaultScale);
        spt.localPosition = _originalLocalPos;
    }

    //------------------------------------------------------------------------
    //  what subclasses tell
    //------------------------------------------------------------------------
    public virtual ICommonModel getCommonModel()
    {
        return null;
    }

    public virtual ICommonEffectModel getCommonEffectModel()
    {
        return null;
    }

    public virtual AnimatorSystem getAnimSys()
    {
        return null;
    }

    public virtual TargetingSystem getTargetSys()
    {
        return null;
    }

    public virtual WeaponSystem getWeaponSys()
    {
        return null;
    }

    public virtual SensorMemory getSensorMem()
    {
        return null;
    }

    public virtual void resetRegulators()
    {
    }

    public virtual void entityLevelUp()
    {
    }

    // Leaves the battle for good (the object may still be pooled or destroyed by its owner).
    public virtual void destroy()
    {
        placedEntities.Remove(this);
        if (affectPropsApplier != null)
        {
            affectPropsApplier.clear();
        }
        if (spriteActionTool != null)
        {
            spriteActionTool.removeAllActions();
        }
        Singleton<EntityManager>.Instance.removeEntity(this);
    }

    // Back to a pool: forgets its battle.
    public virtual void recycle()
    {
        placedEntities.Remove(this);
        if (affectPropsApplier != null)
        {
            affectPropsApplier.clear();
        }
        Singleton<EntityManager>.Instance.removeEntity(this);
        OnStateChanged = null;
        OnHitPointsChanged = null;
        triggerNextReadyTime.Clear();
        subStates = 0;
        TargetedBattleCount = 0;
    }

    //------------------------------------------------------------------------
    //  raising the battle events
    //------------------------------------------------------------------------
    protected static void onBuildingDestroyed(Building building)
    {
        if (BuildingDestroyedEvent != null)
        {
            BuildingDestroyedEvent(building);
        }
    }

    // A building was hit. Its listeners already heard of it through OnHitPointsChanged and the
    // battle counts destroyed buildings only, so nothing more is told here.
    protected static void onBuildingTakeHitPoints(Building building)
    {
    }

    protected static void onResourceStolen(Building building, EResource res, int stolen)
    {
        if (ResourceStolenEvent != null)
        {
            ResourceStolenEvent(building, res, stolen);
        }
    }

    protected static void onUnitPostSpawn(Unit unit)
    {
        if (UnitPostSpawnEvent != null)
        {
            UnitPostSpawnEvent(unit);
        }
    }

    protected static void onUnitDied(Unit unit)
    {
        if (UnitDiedEvent != null)
        {
            UnitDiedEvent(unit);
        }
    }

    protected static void onProjectileDied(Projectile projectile)
    {
        if (ProjectileDied != null)
        {
            ProjectileDied(projectile);
        }
    }

    //------------------------------------------------------------------------
    //  placed entities
    //------------------------------------------------------------------------
    public static IList<BattleMapGameEntity> getAllEntities()
    {
        // objects destroyed with their scene compare equal to null: they are dropped here
        int i = placedEntities.Count;
        while (i-- > 0)
        {
            if (placedEntities[i] == null)
            {
                placedEntities.RemoveAt(i);
            }
        }
        return placedEntities;
    }

    // The first placed entity touching the cells from cell to cell + (w, h), both ends included.
    public static BattleMapGameEntity findAtCell(Point cell, int w, int h)
    {
        IList<BattleMapGameEntity> entities = getAllEntities();
        for (int i = 0; i < entities.Count; i++)
        {
            BattleMapGameEntity e = entities[i];
            if (e == null || e.isDisabled())
            {
                continue;
            }
            if (TileUtils.cellGroupInCellGroupEqual(cell.x, cell.y, w, h, e.cell.x, e.cell.y, e.width - 1, e.height - 1))
            {
                return e;
            }
        }
        return null;
    }

    public static bool isEntityAtCell(Point cell, int w, int h)
    {
        return findAtCell(cell, w, h) != null;
    }

    // The free place for an entity of the given size nearest to cell (inside the building limits),
    // searched in growing squares around it; cell itself when no place is free.
    public static Point getBattleMapValidCell(Point cell, Point size)
    {
        LimitSpace limits = Constants.BUILDING_LIMIT_SPACE;
        int maxRing = Mathf.Max(limits.toRight - limits.fromLeft, limits.toTop - limits.fromBottom);
        for (int ring = 0; ring <= maxRing; ring++)
        {
            for (int dy = -ring; dy <= ring; dy++)
            {
                for (int dx = -ring; dx <= ring; dx++)
                {
                    if (Mathf.Abs(dx) != ring && Mathf.Abs(dy) != ring)
                    {
                        continue;
                    }
                    Point c = new Point(cell.x + dx, cell.y + dy);
                    if (c.x < limits.fromLeft || c.y < limits.fromBottom
                        || c.x + size.x > limits.toRight || c.y + size.y > limits.toTop)
                    {
                        continue;
                    }
                    if (!isEntityAtCell(c, size.x - 1, size.y - 1))
                    {
                        return c;
                    }
                }
            }
        }
        return cell;
    }
}
