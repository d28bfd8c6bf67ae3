/*
 * Runs a trap on the battle map that reacts to entities entering its area. init places it; in
 * attack or scout scenes it then waits for the scene-loaded event, whose handler decides whether
 * the trap is live and, if so, registers a circular game trigger. When the trigger reports a
 * qualifying entity, the trap flashes and sends itself a delayed message; handling that message
 * applies an area effect and destroys the object. While the player drags a unit or spell during an
 * attack, global attack events drive warning animations and spell-target checks.
 */
using UnityEngine;
using Cocos2D;
using Daldevo.CompactVersion;

public class Trap : BattleMapGameEntity {
    /// <summary>
    /// Tags for the three drag-warning actions, so StopAnimateTrapBecauseOfUnitDrag removes exactly
    /// these and not the selection or flash actions.
    /// </summary>
    public const int kColorActionTag = 2093678593;
    public const int kScaleActionTag = 2093678594;
    public const int kRotationActionTag = 2093678595;
    public TrapModel trapModel;
    private GameTrigger gameTrigger;
    private GameTrigger.TriggerInfo profile;
    /// <summary>
    /// Shared by all traps: the number triggered but not yet exploded, used to stagger their
    /// explosions.
    /// </summary>
    private static int trapActiveCount;
    private const float EXTRA_DELAY_SEC = 0.016f;
    /// <summary>
    /// Assigned through Range; setSelected calls Show and Hide on it.
    /// </summary>
    protected VillageObjectRange range;

    /// <summary>
    /// A red flash loop, built when the trap becomes live and started when it fires.
    /// </summary>
    private CCRepeatForever seq4Ever;
    private AffectPropertiesModel apModel;
    /// <summary>
    /// True while the drag-warning animations run; it prevents them from being added twice.
    /// </summary>
    private bool unitDragAffected = false;
    private bool wasSpelltarget = false, imSpellTarget = false;
    private bool wasSelected = false;

	protected override void Awake() {
		base.Awake ();
		Transform sprite = transform.Search("Sprite");
		initSpriteActionTool (sprite);
	}

    /// <summary>
    /// In attack or scout scenes, the live state and the game trigger are settled later in
    /// HandleOnBattleMapSceneWasLoaded.
    /// </summary>
    public virtual bool init(BattleMap world, TrapModel trapModel, Player p, Point cell, int id, bool triggered) {
        init(id, world);
        setPlayer(p);

        this.trapModel = trapModel;

        setBounds(trapModel.Width, trapModel.Height, trapModel.Width, trapModel.Height);
        setCell(cell);
		updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
       
		// An empty AffectProperties name leaves apModel null.
		apModel = trapModel.AffectProperties == string.Empty ? null : BaseModel<AffectPropertiesModel>.FindByName(trapModel.AffectProperties);

        // Example: a 2x2 trap gets 2 * TILE_SIZE_X * 0.25, which is half a tile width.
        boundingRadius = Mathf.Max(trapModel.Width, trapModel.Height) * Constants.TILE_SIZE_X*0.25f;

		// A trap loaded as already triggered starts in trapTriggered, which onTriggerHandler
		// ignores.
		state = (triggered ? Status.trapTriggered : Status.alive);

        calculateBlockingCellOffset();
        calculateDefaultBottomCenterOffset();
        calculateDefaultBlockingOffset();

        bool isAttack = SingletonMono<SceneManager>.Instance.isAttackOrReplay();
        bool isScout = SingletonMono<SceneManager>.Instance.isScout();
        if (isAttack || isScout) {
            SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += HandleOnBattleMapSceneWasLoaded;
        }

        initTriggers(!player.isAttacker(), trapModel);
        getListenersInterface().addSelectedListener(setSelected, 1);
        return true;
    }

    protected virtual bool setSelected(bool selected) {
        Transform sprite = transform.Search("Sprite");
        SpriteRenderer spriteRenderer = sprite.GetComponent<SpriteRenderer>();

        if (selected) {
            CCSequence upDown = ActionAnimLibrary.selectUpDownAction();
            CCRepeatForever rf = ActionAnimLibrary.selectLightDarkAction();
            CCSequence scaleUpDown = ActionAnimLibrary.selectScaleUpDownAction();

            // Saved before the bobbing action starts moving the sprite.
            _originalLocalPos = sprite.localPosition;

            addActionTo(spriteRenderer, upDown, scaleUpDown, rf);
        } else {
            removeActionFrom(spriteRenderer);
        }
            
        if (selected) {
            range.Show();
        } else {
            range.Hide();
        }
        return true;
    }

    /// <summary>
    /// Unsubscribes first, so this runs only once per trap.
    /// </summary>
    private void HandleOnBattleMapSceneWasLoaded(GameScene gameScene) {
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded -= HandleOnBattleMapSceneWasLoaded;

        bool isAttack = gameScene.isAttackOrReplay();
        bool isScout = gameScene.isScout();

        if (isAttack || isScout) {
            // Traps still being created or upgraded are disabled in both attack and scout. In
            // scout, a finished trap keeps the state init gave it.
            bool needToDiscoverMeInAttack = !getController().isCreating() && !getController().isUpgrading();
            if (isAttack && needToDiscoverMeInAttack) {
                setAlive();
                SingletonMono<GlobalAttackState>.Instance.OnAGlobalAttackEvent += HandleOnGlobalAttackStateChanged;
            }
            else if (!needToDiscoverMeInAttack) {
                setDisabled();
            }
        } else {
            setAlive();
        }

        // Only a live trap gets a game trigger, a flash sequence and an affect applier.
        if (isAlive()) {
            profile = trapModel.TriggerInfo();
            // Widens the trigger radius for wider traps; a trap two cells wide adds 1.
            profile.radiusMax += cellsCollW - 1;
            Point offsetPivot = new Point();
            offsetPivot.x = -1;

            // Uses a circular region centred on the blocking centre cell, shifted one cell to the
            // left in x.
            gameTrigger = battleMap.map.getTriggerFactory().createGameTrigger(profile, getBlockingCenterCell() + offsetPivot, 1, 1, GameTriggerRegion.Shape.Circular);
            battleMap.map.registerGameTrigger(gameTrigger);

            gameTrigger.OnTrigger += onTriggerHandler;
            gameTrigger.OnRemoveTrigger += onRemoveTriggerHandler;

            affectPropsApplier = new TrapAffectPropertiesApplier(this);
            // Tints to red over 0.2 s and back to white over 0.2 s, repeating forever once
            // started.
            CCTintTo fadeOut = new CCTintTo(0.2f, 1.0f, 0.0f, 0.0f, 1.0f);
            CCTintTo fadeIn = new CCTintTo(0.2f, 1.0f, 1.0f, 1.0f, 1.0f);
            CCSequence fadeInOut = new CCSequence(fadeOut, fadeIn);
            seq4Ever = new CCRepeatForever(fadeInOut);
            initAffectProps();
        }
    }

    protected void initAffectProps() {
        affectPropsApplier = new TrapAffectPropertiesApplier(this);
    }

    /// <summary>
    /// Detaches both handlers once the game trigger reports its removal.
    /// </summary>
    protected virtual void onRemoveTriggerHandler() {
        if (gameTrigger!=null) {       
            gameTrigger.OnRemoveTrigger -= onRemoveTriggerHandler;
            gameTrigger.OnTrigger -= onTriggerHandler;
        }
    }

    /// <summary>
    /// Marks the game trigger for removal instead of removing it directly. In attack scenes it also
    /// drops the global attack subscription.
    /// </summary>
    public override void destroy() {
        base.destroy();
        if (gameTrigger != null) {
            gameTrigger.setToBeRemovedFromGame();
        }
        getListenersInterface().removeSelectedListener(setSelected);
        BuildingGraphic buildingGraphic = transform.Search<BuildingGraphic>("Sprite");
		buildingGraphic.setDestroyedGraphic ();

        if (SingletonMono<SceneManager>.Instance.isAttackOrReplay()) {
            SingletonMono<GlobalAttackState>.Instance.OnAGlobalAttackEvent -= HandleOnGlobalAttackStateChanged;
        }
    }

    /// <summary>
    /// A null entity comes from the affect applier's hp callback and skips the unit filter, and a
    /// non-unit entity also passes. A chicken trap needs a unit with TriggerChickenTrap; any other
    /// trap needs TriggerBombTrap.
    /// </summary>
    private void onTriggerHandler(BattleMapGameEntity mapGameEntity) {
        if (state == Status.alive) {
            if (mapGameEntity != null && mapGameEntity.getCommonModel().getTID().isUnit()) {
                Unit unit = (Unit)mapGameEntity;
                if ((trapModel.IsChickenTrap && !unit.unitModel.TriggerChickenTrap) || 
                    (!trapModel.IsChickenTrap && !unit.unitModel.TriggerBombTrap)) {
                    return;
                }
            }

            // Leaving the alive state blocks any further triggering before the explosion.
            state = Status.trapTriggered;
            gameTrigger.setToBeRemovedFromGame();

            SpriteRenderer spriteRenderer = transform.Search("Sprite").GetComponent<SpriteRenderer>();
            spriteRenderer.color = new Color(1, 1, 1, 1);
            Singleton<CCActionManagerBattle>.Instance.AddAction(seq4Ever, spriteRenderer, false);

            // Example: with HitDelay 1.0 and two traps already pending, the delay is 1.0 + 2 *
            // 0.016 = 1.032 s, so traps that fire together explode about one frame apart.
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(trapModel.HitDelay + trapActiveCount * EXTRA_DELAY_SEC, 0,
                    getID(), EvtaDor.Messages.MessageType.Msg_CreateTrapBomb);

            trapActiveCount++;

            Locator.getEffectSys().playEffect(trapModel.DamageEffect, null, false);
        }
    }

    public override ICommonModel getCommonModel() {
        return trapModel;
    }

    /// <summary>
    /// The bomb message is acted on only when neither the base class nor the affect applier
    /// consumed the telegram, and only that case returns true.
    /// </summary>
    public override bool handleMessage(Telegram msg) {
        if (!base.handleMessage(msg) && !affectPropsApplier.handleMessage(msg)) {
            switch (msg.msg) {
	            case EvtaDor.Messages.MessageType.Msg_CreateTrapBomb:
                    createBomb();
	                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Stops the flash, detaches from drag events, applies the explosion, then destroys the
    /// GameObject.
    /// </summary>
    private void createBomb() {
        Singleton<CCActionManagerBattle>.Instance.RemoveAllActionsFromTarget(transform.Search("Sprite").GetComponent<SpriteRenderer>());
        SingletonMono<GlobalAttackState>.Instance.OnAGlobalAttackEvent -= HandleOnGlobalAttackStateChanged;
        playBoom();
        Object.Destroy(gameObject);
    }

    /// <summary>
    /// Debug view: cyan for the damage radius and red for the trigger radius, each widened by half
    /// the trap width.
    /// </summary>
    public override void render() {
        base.render();
        if (SingletonMono<DebugConstants>.Instance.drawBuildingsAttackRange && trapModel.TriggerRadius > 0) {
            Vector2 elipse = TileUtils.elipseRadius(trapModel.DamageRadius + trapModel.Width / 2);
            DebugUtils.drawElipse(getBlockingCenter(), elipse.x, elipse.y, Color.cyan, 15);
            elipse = TileUtils.elipseRadius(trapModel.TriggerRadius + trapModel.Width / 2);
            DebugUtils.drawElipse(getBlockingCenter(), elipse.x, elipse.y, Color.red, 15);
        }
    }

    /// <summary>
    /// Reuses the trigger profile as the explosion area; profile is only assigned once the trap has
    /// gone live.
    /// </summary>
    private void playBoom() {
        profile.radiusMax = trapModel.DamageRadius;
        profile.targetPerSec = 0;
        profile.durationActive = 0;
        profile.sharedName = "TID_TRIGGER_AOE";

        switch (trapModel.TID) {
            case TID.TID_TRAP_AIR_CHICKEN:
            case TID.TID_TRAP_CHICKEN:
                // Chicken traps send Msg_TransformTo, limited by HousingSpace. Bomb traps apply
                // apModel as an EntityBuff.
                new AOEMaxHousingSpace(profile, id, EvtaDor.Messages.MessageType.Msg_TransformTo, trapModel, getBlockingCenterCell(), trapModel.HousingSpace);
                break;
            case TID.TID_TRAP_BOMB:
            case TID.TID_TRAP_AIR_BOMB:
                new AOE(profile, cell, cellsCollW, cellsCollH, id, EvtaDor.Messages.MessageType.Msg_NewAffectProperties, new EntityBuff(apModel, trapModel, id));
                break;
            default:
                Debug.LogError("Trap TID not included: " + trapModel.TID);
                break;
        }

        Vector2 psCenter = getBlockingCenter();
        Locator.getEffectSys().playEffect(trapModel.Effect, new EffectArgs(){{ EffKey.origin_x, psCenter.x }, { EffKey.origin_y, psCenter.y}, { EffKey.radius, profile.radiusMax }, { EffKey.duration, 0.2f } }, false);
        // Balances the increment made when the trap fired.
        trapActiveCount--;
    }

    public override ICommonEffectModel getCommonEffectModel() {
        return trapModel;
    }

    /// <summary>
    /// Switches to the next level's model for the same TID.
    /// </summary>
    public override void entityLevelUp() {
        trapModel = trapModel.getBMNextLevel(trapModel.TID);
    }

	/// <summary>
	/// Drag pause on starts the unit warning and checks the spell target. Drag pause off stops the
	/// warning and checks the spell target again.
	/// </summary>
	public void HandleOnGlobalAttackStateChanged(GlobalAttackState item, WLEventType eventType) {
		switch (eventType) {
			case WLEventType.DragPauseOn:	
				AnimateTrapBecauseOfUnitDrag (item.AttackItem);
				UpdateIfImSpellTarget (item.AttackItem);
				break;

			case WLEventType.DragPauseOff:
				StopAnimateTrapBecauseOfUnitDrag ();
				UpdateIfImSpellTarget (item.AttackItem);
				break;
		}
	}

	void StopAnimateTrapBecauseOfUnitDrag ()
	{	
		// Stops the three tagged actions and restores white colour, zero rotation and the scale
		// saved when the warning started.
		if (unitDragAffected) {
			unitDragAffected = false;
			Transform sprite = transform.Search ("Sprite");
			Singleton<CCActionManager>.Instance.RemoveActionByTag (kColorActionTag, sprite.GetComponent<SpriteRenderer> ());
			sprite.GetComponent<SpriteRenderer> ().color = Color.white;

			Singleton<CCActionManager>.Instance.RemoveActionByTag (kRotationActionTag, sprite);
			sprite.rotation = Quaternion.Euler (new Vector3 (0, 0, 0));

			Singleton<CCActionManager>.Instance.RemoveActionByTag (kScaleActionTag, sprite);
			sprite.localScale = scale;
		}
	}

	/// <summary>
	/// Only unit drags matter here. Flying units warn air traps, and ground units warn ground
	/// traps.
	/// </summary>
	void AnimateTrapBecauseOfUnitDrag (AttackItem item)
	{
		if (item.IsUnitItem ()) {
			if (unitDragAffected) {
				return;
			}
			UnitModel unitModel = (UnitModel)item.getModel ();
			unitDragAffected = ((trapModel.AirTrigger && unitModel.IsFlying) || (trapModel.GroundTrigger && !unitModel.IsFlying)) ;
			if(unitDragAffected) {
				Transform sprite = transform.Search ("Sprite");
				CCAction braRotation = ActionAnimLibrary.rotateRightLeftForEver ();
				braRotation.Tag = kRotationActionTag;
				Singleton<CCActionManager>.Instance.AddAction (braRotation, sprite, false);

				// Halfway between white and red: (1, 0.5, 0.5).
				Color realColor = Color.Lerp (Color.white, Color.red, 0.5f);
				CCAction braColor = ActionAnimLibrary.selectLightDarkColorAction (realColor, Color.white);
				braColor.Tag = kColorActionTag;
				Singleton<CCActionManager>.Instance.AddAction (braColor, sprite.GetComponent<SpriteRenderer> (), false);

				CCAction braScale = ActionAnimLibrary.selectScaleUpDownActionForEver ();
				braScale.Tag = kScaleActionTag;
				Singleton<CCActionManager>.Instance.AddAction (braScale, sprite, false);

				scale = sprite.localScale;
			}
		}
	}

	void UpdateIfImSpellTarget (AttackItem item)
	{
		// For spells that target traps, sets imSpellTarget when the trap's cells lie within the
		// spell radius of the drag point, boundary included. Other spells leave it unchanged.
		if (!item.IsUnitItem ()) {
			SpellModel spellModel = (SpellModel)item.getModel ();
			if (spellModel.TargetsTraps) {
				Vector2 dragPos = item.DragPos;
				Point gridPos = GridExtensions.worldSpaceToGridSpace (dragPos, Constants.BATTLE_MAP_GRID_SPACE);
				imSpellTarget = TileUtils.insideRangeEllipse(getBlockingPivotCell(), cellsCollW, cellsCollH, gridPos, 
					1, 1, spellModel.Radius, Comparation.lessOrEqual);
			}
		}
	}

	/// <summary>
	/// Remembers the selection so ImNotSpellTarget can restore it, and tints the trap green while
	/// it is targeted.
	/// </summary>
	protected void ImSpellTarget() {
		wasSelected = getController ().isSelected ();
		if(wasSelected) {
			getController().setSelected(false, 0);
		}
		getAnimSys().setColor(Color.green);
	}

	protected void ImNotSpellTarget() {
		if(wasSelected) {
			getController().setSelected(true, 0);
			wasSelected = false;
		}
		getAnimSys().setColor(Color.white);
		imSpellTarget = false;
	}

	public VillageObjectRange Range
	{
		get { return range; }
		set { range = value; }
	}

    /// <summary>
    /// Routes any hp effect, whether applied or removed, into onTriggerHandler as a null entity. If
    /// the trap is still alive, it fires as if hit.
    /// </summary>
    private class TrapAffectPropertiesApplier : AffectPropertiesApplier {
        private Trap owner;

        public TrapAffectPropertiesApplier(Trap owner) : base(owner, 1) {
            this.owner = owner;
        }

        protected override void hpFunc(EntityBuff aps, bool apply) {
            owner.onTriggerHandler(null);
        }
    }
}
