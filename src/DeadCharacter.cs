/*
 * The corpse a fallen unit leaves on the battle map (made by DeadCharacterFactory from the unit
 * model's DeadBody). It keeps the unit model, its squad and facing, so that it can be raised
 * again: Msg_Revive brings the unit back to its own side (with the spell's buff and part of its
 * hit points), Msg_ReviveTo raises it as the unit and side given. Corpse-eating defenses hurt it
 * like a unit; a corpse without hit points is gone. Corpses are pooled ("DeadCharactersPool").
 */
using EvtaDor.Messages;
using UnityEngine;

/// <summary>
/// Answers battle messages only while its state is alive; a kill or a revive sets it dead and
/// removes it from the map.
/// </summary>
public class DeadCharacter : BattleMapGameEntity
{
    /// <summary>
    /// The corpse's own model: it picks the sprite and is what getCommonModel reports, instead of
    /// the unit's model.
    /// </summary>
    private DeadCharacterModel dcModel;
    /// <summary>
    /// Msg_Revive raises this model, and Msg_ReviveTo falls back to it when the message carries
    /// none.
    /// </summary>
    private UnitModel unitModel;
    private Utils.Orientation orientation;
    private int formationId;
    /// <summary>
    /// Kept with formationId so a unit revived on its own side rejoins its squad, and leads it only
    /// if the squad has no captain left.
    /// </summary>
    private bool captain;
    private Transform spriteTransform;
    private SpriteRenderer spriteRenderer;

    public UnitModel UnitModel
    {
        get { return unitModel; }
    }

    protected override void Awake()
    {
        base.Awake();
        // The prefab needs a child named Sprite with a SpriteRenderer, which initSprite and
        // recycle use.
        spriteTransform = transform.Search("Sprite");
        spriteRenderer = spriteTransform.GetComponent<SpriteRenderer>();
        initSpriteActionTool(spriteTransform);
    }

    public bool init(DeadCharacterModel dcModel, UnitModel unitModel, BattleMap world, Player p, Vector2 pos,
        Utils.Orientation or, int id, int formationId, bool captain)
    {
        init(id, world);
        setPlayer(p);
        this.dcModel = dcModel;
        this.unitModel = unitModel;
        this.orientation = or;
        this.formationId = formationId;
        this.captain = captain;

        // Width is clamped to at least 1, so a zero-width model still takes one cell; for example,
        // Width 2 gives 2x2 bounds and a radius of 2 * TILE_SIZE_X * 0.5, one tile width.
        int size = Mathf.Max(1, unitModel.Width);
        setBounds(size, size, size, size);
        scale = Vector2.one;
        boundingRadius = size * Constants.TILE_SIZE_X * 0.5f;
        setPos(pos);
        // This keeps cell in step with the position just set; revive spawns the unit on that cell.
        updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
        // The corpse starts at the unit's full hit points, at least 1, so a model with 0 hit
        // points does not leave a corpse that dies at once.
        setHitPoints(Mathf.Max(1, unitModel.Hitpoints), Mathf.Max(1, unitModel.Hitpoints));
        affectPropsApplier = new AffectPropertiesApplier(this, 1);
        // The flag is true for a defender's corpse.
        initTriggers(!p.isAttacker(), dcModel);

        gameObject.SetActive(true);
        initSprite();
        // State is set to alive last; a pooled corpse comes back from recycle disabled, and until
        // then handleMessage ignores everything.
        state = Status.alive;
        return true;
    }

    private void initSprite()
    {
        spriteRenderer.enabled = true;
        spriteRenderer.color = Color.white;
        if (dcModel != null && !string.IsNullOrEmpty(dcModel.ExportName))
        {
            spriteRenderer.sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteFrameByName(dcModel.ExportName, dcModel.ExportNameBase);
        }
        // The three west facings mirror the sprite with a negative x scale; using Abs keeps a
        // reused pooled object from flipping twice.
        bool west = orientation == Utils.Orientation.Or_W || orientation == Utils.Orientation.Or_SW
            || orientation == Utils.Orientation.Or_NW;
        Vector3 s = spriteTransform.localScale;
        s.x = west ? -Mathf.Abs(s.x) : Mathf.Abs(s.x);
        spriteTransform.localScale = s;
        // One below the order for its y, so a unit at the same height draws over the corpse.
        spriteRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder(position.y) - 1;
    }

    //------------------------------------------------------------------------
    public override bool handleMessage(Telegram msg)
    {
        // Once it is dead or recycled, a second hit or revive does nothing.
        if (!isAlive())
        {
            return false;
        }
        // The base class and the affect-properties applier get the message first; the switch runs
        // only if neither takes it.
        if (base.handleMessage(msg) || affectPropsApplier.handleMessage(msg))
        {
            return true;
        }
        switch (msg.msg)
        {
            case MessageType.Msg_TakeHitPoints:
            case MessageType.Msg_ChainLightingHit:
                takeHitPoints((int)msg.extraInfo, msg.sender);
                // Zero or below removes the corpse from the map.
                if (hitPoints <= 0)
                {
                    state = Status.dead;
                    battleMap.remove(this);
                }
                return true;
            case MessageType.Msg_Revive:
                revive((UnitRevive)msg.extraInfo, unitModel, player);
                return true;
            case MessageType.Msg_ReviveTo:
            {
                UnitRevive rev = (UnitRevive)msg.extraInfo;
                revive(rev, rev.unitModel != null ? rev.unitModel : unitModel, rev.p != null ? rev.p : player);
                return true;
            }
            default:
                return false;
        }
    }

    // The unit stands up where the corpse lay and the corpse is gone.
    private void revive(UnitRevive rev, UnitModel model, Player side)
    {
        // With no model or side, nothing happens and the corpse stays alive.
        if (model == null || side == null)
        {
            return;
        }
        bool sameSide = side == player;
        // A unit raised for another side never joins the old squad.
        bool leads = sameSide && captain && side.getEntitties().captainOf(formationId) == null;
        Unit unit = battleMap.create(model, side, AdminID.getNextValidUnitBattleID(), side.isAttacker(), true);
        // On another side the unit gets a fresh formation id and always leads it.
        unit.setFormationProps(sameSide ? formationId : AdminID.getNextValidID(), leads || !sameSide, 0);
        if (rev != null && rev.houseBuildingAss != 0)
        {
            unit.setBuildingAssociated(Singleton<EntityManager>.Instance.getEntityFromID(rev.houseBuildingAss) as Building);
        }
        unit.spawn(cell);
        // Only Or_W turns the unit left (-1); every other facing gives +1.
        unit.face(orientation == Utils.Orientation.Or_W ? -1f : 1f, 0f);

        if (rev != null)
        {
            if (rev.ResurectHPPercentage > 0)
            {
                // For example, 200 total at 30% gives 60, so 140 damage is sent; 3 total at 10%
                // gives 0, clamped to 1, so 2 is sent.
                int hp = Mathf.Max(1, unit.getTotalHitPoints() * rev.ResurectHPPercentage / 100);
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, id, unit.getID(), MessageType.Msg_TakeHitPoints,
                    unit.getTotalHitPoints() - hp);
            }
            if (rev.buff.apModel != null)
            {
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, id, unit.getID(), MessageType.Msg_NewAffectProperties, rev.buff);
            }
        }
        // Runs after the unit is created, so the corpse leaves the map in the same step.
        state = Status.dead;
        battleMap.remove(this);
    }

    //------------------------------------------------------------------------
    public override ICommonModel getCommonModel()
    {
        return dcModel;
    }

    // Back to the pool of corpses.
    public override void recycle()
    {
        base.recycle();
        if (spriteRenderer != null)
        {
            spriteRenderer.enabled = false;
        }
        // Disabled makes handleMessage ignore it until init sets it alive again.
        state = Status.disabled;
    }
}
