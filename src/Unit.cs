/*
 * A character of the battle map: the attacking squads, the defenders of the army camps and the
 * village folk (camp troops, builders).
 *
 * UnitFactory gives it its combat range, its search policy and its first weapon (init); the
 * unit makes the rest: steering, path planner, sight (UnitSensorMemory), targeting, weapons,
 * spells, state machine, animations and its brain (GoalThink), which picks a goal from the goal
 * evaluators. A squad is one captain and its members (setFormationProps): the captain looks for
 * buildings and picks targets, the members take their captain's target.
 *
 * Every simulation step update lets the regulators decide when sight, targeting, goal
 * arbitration and weapon choice run, processes the brain, the state machine (sleep) and the
 * attack. The attack animation deals the hit on its action frame (shoot); without that animation
 * the unit hits every 1 / attack speed seconds. A unit whose hit points run out dies at once: its
 * killer hears Msg_YouKillMe, a corpse (DeadCharacter) stays, UnitDiedEvent is raised, everybody
 * hears Msg_UnitRemoved, and the unit is disabled so that its player's entities recycle it.
 */
using System.Collections.Generic;
using EvtaDor.Abilities;
using EvtaDor.Messages;
using UnityEngine;

/// <summary>
/// Drives one battle unit from pooling to death. init rebuilds every subsystem and the four frame
/// regulators, so a pooled unit starts afresh. spawn then schedules the batch updates and marks
/// every regulator ready. update only gates the sensor and targeting batches and advances the
/// brain, the state machine and the timer-driven attack. Telegrams pass through base, brain, state
/// machine and buff applier before this class's own switch, and the first handler that accepts one
/// stops it. Damage goes takeHitPoints, die, leaveBattle. The shared state that ties attack, sleep,
/// possession and transformation together is the `attacking` flag, the Status field and three
/// countdowns.
/// </summary>
public class Unit : BattleMapGameEntity
{
    // frames between two runs of each regulated task
    private const int GOAL_ARBITRATION_FRAMES = 8;
    private const int TARGET_SELECTION_FRAMES = 4;
    private const int VISION_UPDATE_FRAMES = 4;
    private const int WEAPON_SELECTION_FRAMES = 8;
    /// <summary>
    /// Used when a possession telegram's extraInfo is not a boxed float, both for the possessed
    /// unit and for the possessor's reply.
    /// </summary>
    private const float DEFAULT_POSSESSION_SEC = 5f;
    /// <summary>
    /// Tint applied to the sprites while possessed; endPossession puts back white.
    /// </summary>
    private static readonly Color POSSESSED_COLOR = new Color(0.8f, 0.4f, 1f, 1f);

    /// <summary>
    /// Source of width, speeds, animations, corpse name and trigger data; the buff applier reads
    /// its Speed and AttackSpeed when it is built, so it must be set before that.
    /// </summary>
    public UnitModel unitModel;
    /// <summary>
    /// When false the unit skips vision, target and weapon selection in update, gets no AbilitySys,
    /// no obstruction test and no HP bar init at spawn, and reads speeds from unitModel instead of
    /// the buffed values.
    /// </summary>
    public bool readyForBattle;
    public Utils.Orientation orientation = Utils.Orientation.Or_E;
    public SteeringBehavior2 steering;
    public CombatRangeBehavior combatRangeBehavior;
    public HPBar hpBar;
    public UnitAnimatorSystem animSys;
    // seconds a member waits before its first blow (so a squad does not strike as one)
    public float waitForAttack;
    // ids of the units attacking this one
    public HashSet<int> unitAttackingMe = new HashSet<int>();
    /// <summary>
    /// Computed only in spawn, from the spawn position, and not updated as the unit moves.
    /// </summary>
    public bool ImInObstructedArea;

    /// <summary>
    /// Built in init only for units ready for battle.
    /// </summary>
    protected AbilitySys abilitySys;
    protected UnitTargetingSystem targSys;
    protected WeaponSystem weaponSys;
    protected UnitSensorMemory sensorMem;
    protected UnitSpellSystem spellSys;
    protected UnitStateMachine stateMachine;
    protected PathPlanner pathPlanner;
    protected GoalThink brain;
    /// <summary>
    /// Passed inverted to initTriggers and copied onto a replacement unit by replaceBy.
    /// </summary>
    protected bool atkRole;
    /// <summary>
    /// Only stored here and handed to the replacement unit on transformation.
    /// </summary>
    protected int numFormationMembers;

    /// <summary>
    /// Each regulator lets its task run at most once every N frames; setRegulatorsReady lets all
    /// four run on the next update.
    /// </summary>
    protected Regulator goalArbitrationRegulator;
    protected Regulator targetSelectionRegulator;
    protected Regulator visionUpdateRegulator;
    protected Regulator weaponSelectionRegulator;

    /// <summary>
    /// The "Sprite" child that carries the animations; looked up in Awake and again in
    /// initAnimations if still missing.
    /// </summary>
    private Transform spriteTransform;
    /// <summary>
    /// Unit-length heading; getDir scales it by the current speed.
    /// </summary>
    private Vector2 dir = Vector2.right;
    /// <summary>
    /// True from attack until stopAttack; both the timer path in update and the action-frame
    /// callback check it before a blow.
    /// </summary>
    private bool attacking;
    /// <summary>
    /// Chooses how blows are timed: true means the looping attack animation's action frame calls
    /// shoot, false means attackTimer does.
    /// </summary>
    private bool attackAnimHasActionFrame;
    /// <summary>
    /// Countdown to the next blow in timer mode only.
    /// </summary>
    private float attackTimer;
    /// <summary>
    /// float.MaxValue marks a sleep without end, which updateTimers does not count down.
    /// </summary>
    private float sleepTimeLeft;
    private float possessedTimeLeft;
    /// <summary>
    /// Time this unit spends possessing another, set from the victim's Msg_YouStartedPossessingMe
    /// reply and read by isPossing.
    /// </summary>
    private float possingTimeLeft;
    /// <summary>
    /// The hierarchical cell that currently holds this unit's density count; the flag tells whether
    /// a count was added at all.
    /// </summary>
    private Point densityCell;
    private bool densityCellSet;
    private Building buildingAssociated;
    private bool arrivedAtBuilding;
    private BattleMapGameEntity workEntity;
    /// <summary>
    /// The model before a transformation; non-null blocks a second transformation and lets
    /// reverseTransform restore it.
    /// </summary>
    private UnitModel transformedFrom;

    public int ChildSpawnCount { get; set; }
    public Unit Parent { get; set; }

    public AbilitySys AbilitySys
    {
        get { return abilitySys; }
    }

    //------------------------------------------------------------------------
    protected override void Awake()
    {
        // The sprite child is found once here so that init, called on each reuse, can skip the
        // search.
        base.Awake();
        spriteTransform = transform.Search("Sprite");
        initSpriteActionTool(spriteTransform);
    }

    //------------------------------------------------------------------------
    public virtual bool init(BattleMap world, Player p, UnitModel unitModel, CombatRangeBehavior combatRangeBehavior,
        IUnitSearchTerminationPolices unitSearchTerminationPolices, Weapon defaultWeapon, int hitPoints, bool atkRole,
        bool readyForBattle, int id)
    {
        init(id, world);
        setPlayer(p);
        this.unitModel = unitModel;
        this.atkRole = atkRole;
        this.readyForBattle = readyForBattle;
        this.combatRangeBehavior = combatRangeBehavior;

        // A footprint is at least one tile. Width 2 gives 2x2 bounds and a bounding radius of 2 *
        // TILE_SIZE_X * 0.5 = TILE_SIZE_X.
        int size = Mathf.Max(1, unitModel.Width);
        setBounds(size, size, size, size);
        scale = Vector2.one;
        boundingRadius = size * Constants.TILE_SIZE_X * 0.5f;
        setHitPoints(hitPoints, hitPoints);

        // Units are reused through recycle, so every per-battle field is reset here rather than
        // relying on field initializers.
        orientation = Utils.Orientation.Or_E;
        dir = Vector2.right;
        attacking = false;
        waitForAttack = 0f;
        sleepTimeLeft = 0f;
        possessedTimeLeft = 0f;
        possingTimeLeft = 0f;
        densityCellSet = false;
        ImInObstructedArea = false;
        unitAttackingMe.Clear();
        ChildSpawnCount = 0;
        Parent = null;
        transformedFrom = null;
        workEntity = null;
        arrivedAtBuilding = false;
        buildingAssociated = null;

        // Steering is created once and re-initialised on reuse; the other subsystems below are
        // rebuilt each time.
        if (steering == null)
        {
            steering = new SteeringBehavior2(this);
        }
        steering.init(this);
        pathPlanner = new PathPlanner(this, unitSearchTerminationPolices);
        sensorMem = new UnitSensorMemory(this, combatRangeBehavior);
        targSys = new UnitTargetingSystem(this);
        weaponSys = new WeaponSystem(this, 0, 1, 0, defaultWeapon);
        spellSys = new UnitSpellSystem(this);
        stateMachine = new UnitStateMachine(this);
        stateMachine.setCurrentState(UnitNormalState.Instance);
        brain = new GoalThink(this);

        goalArbitrationRegulator = new Regulator(GOAL_ARBITRATION_FRAMES, Regulator.RegulatorType.REGULATOR_FRAME, true);
        targetSelectionRegulator = new Regulator(TARGET_SELECTION_FRAMES, Regulator.RegulatorType.REGULATOR_FRAME, true);
        visionUpdateRegulator = new Regulator(VISION_UPDATE_FRAMES, Regulator.RegulatorType.REGULATOR_FRAME, true);
        weaponSelectionRegulator = new Regulator(WEAPON_SELECTION_FRAMES, Regulator.RegulatorType.REGULATOR_FRAME, true);

        // Must follow the assignment of unitModel, since the applier's constructor copies the
        // model's Speed and AttackSpeed into its values.
        affectPropsApplier = new UnitAffectPropsApplier(this);
        initTriggers(!atkRole, unitModel);

        // Decides attackAnimHasActionFrame, which attack later relies on to pick between
        // animation-driven and timer-driven blows.
        initAnimations();
        if (readyForBattle)
        {
            abilitySys = new AbilitySys(this);
        }
        if (hpBar == null)
        {
            hpBar = GetComponentInChildren<HPBar>();
        }
        return true;
    }

    private void initAnimations()
    {
        if (spriteTransform == null)
        {
            spriteTransform = transform.Search("Sprite");
        }
        animSys = new UnitAnimatorSystem(spriteTransform);
        animSys.init(this);
        // Cleared first so that every early return below leaves the unit in timer mode.
        attackAnimHasActionFrame = false;

        Prot2DSpriteCache cache = SpriteCache<Prot2DSpriteCache>.Instance;
        // With no sprite cache or no exported animations nothing is loaded and the unit attacks by
        // timer.
        if (cache == null || cache.spriteInfo(unitModel.ExportNameBaseTarget).animationsDic.Count == 0)
        {
            return;
        }
        animSys.loadAnimations(unitModel);

        // The action frame comes from the level 1 animation row named after the unit plus
        // "_attack"; without that row or an "attack" clip the unit uses the timer.
        AnimationModel attackModel = AnimationModel.findByProperty("Name", unitModel.Name + "_attack", 1);
        if (attackModel == null || !animSys.hasAnim("attack"))
        {
            return;
        }
        // Every orientation must have attack frames and enough of them. An ActionFrame of 5 in a
        // direction with only 5 frames (indices 0 to 4) sends the unit back to timer mode.
        for (int i = 0; i < UnitAnimatorSystem.CHAR_ORIENTATIONS.Length; i++)
        {
            Utils.Orientation or = UnitAnimatorSystem.CHAR_ORIENTATIONS[i];
            if (!hasAnimFrames("attack", or) || attackModel.ActionFrame >= animSys.getNumFrames("attack", or))
            {
                return;
            }
        }
        // a unit strikes again and again until it stops attacking
        animSys.setLooping("attack", true);
        // Registers onAttackActionFrame as the handler of the attack clip's action-frame event.
        animSys.loadEvents(unitModel, onAttackActionFrame);
        attackAnimHasActionFrame = true;
    }

    private bool hasAnimFrames(string animName, Utils.Orientation or)
    {
        return animSys.hasAnimIn(animName, or);
    }

    //------------------------------------------------------------------------
    public void setFormationProps(int formationId, bool captain, int numMembers)
    {
        pathPlanner.formationId = formationId;
        pathPlanner.captain = captain;
        numFormationMembers = numMembers;
    }

    //------------------------------------------------------------------------
    public virtual void spawn(Point cell)
    {
        // The cell is set first and the world position derived from it in battle-grid space.
        setCell(cell);
        updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
        // a unit spawned again leaves its batch updates first, so it is updated once a step
        steering.finalize();
        steering.init(this);
        steering.scheduleUpdate();
        animSys.scheduleUpdate();
        // Only units ready for battle take part in the vision and targeting batches.
        if (readyForBattle)
        {
            sensorMem.finalize();
            sensorMem.scheduleUpdate();
            targSys.finalize();
            targSys.scheduleUpdate();
            targSys.allowUpdate = true;
        }

        state = Status.alive;
        // Faces east (dx 1, dy 0) so the idle animation below starts with a known direction.
        face(1f, 0f);
        animSys.setAnim("idle", orientation, AnimatorSystem.ANIM_MODE_PLAY);
        animSys.updateSortingOrder();
        // Adds the unit's count to the density grid at its spawn cell.
        updateDensity();
        // All regulated tasks run on the first update instead of waiting out their frame counts.
        setRegulatorsReady();

        if (readyForBattle)
        {
            ImInObstructedArea = battleMap.isPointObstructed(position, false, unitModel.IsFlying, unitModel.JumpWalls);
            if (hpBar != null)
            {
                hpBar.init(this);
            }
            onUnitPostSpawn(this);
        }
    }

    //------------------------------------------------------------------------
    public void update(float dt)
    {
        // Units still spawning, dead or disabled neither think nor attack.
        if (isDisabled() || isDead() || isSpawning())
        {
            return;
        }

        // Timers run first, so a sleep or possession that ends this step already lets the brain
        // run below.
        updateTimers(dt);

        if (readyForBattle)
        {
            // Vision and targeting run in their own scheduled batches; these flags only let them
            // work on the frames their regulators allow.
            sensorMem.allowUpdate = visionUpdateRegulator.isReady();
            targSys.allowUpdate = targetSelectionRegulator.isReady();
            if (weaponSelectionRegulator.isReady())
            {
                weaponSys.selectWeapon();
            }
        }

        // A sleeping or possessed unit does not think, but its state machine still updates.
        if (!isSleeping() && !isGettingPossessed())
        {
            if (goalArbitrationRegulator.isReady())
            {
                brain.arbitrate();
            }
            brain.process();
        }
        stateMachine.update(dt);

        // Timer mode only. With attack speed 2 the period is 0.5 s; attackTimer 0.1 and dt 0.2
        // give -0.1, then +0.5 gives 0.4, so the overshoot carries into the next wait and at most
        // one blow lands a step.
        if (attacking && !attackAnimHasActionFrame && !isSleeping())
        {
            attackTimer -= dt;
            if (attackTimer <= 0f)
            {
                attackTimer += getAttackPeriod();
                shoot();
            }
        }

        // Cell and density follow the position that steering moved this step.
        updateCellFromPos(Constants.BATTLE_MAP_GRID_SPACE);
        updateDensity();
    }

    private void updateTimers(float dt)
    {
        // The float.MaxValue test keeps a sleep from gotoSleep running until awakeFromSleep ends
        // it.
        if (isSleeping() && sleepTimeLeft < float.MaxValue)
        {
            sleepTimeLeft -= dt;
            if (sleepTimeLeft <= 0f)
            {
                wakeUp();
            }
        }
        if (possessedTimeLeft > 0f)
        {
            possessedTimeLeft -= dt;
            if (possessedTimeLeft <= 0f)
            {
                endPossession();
            }
        }
        // Only counted down here; reaching zero has no other effect than isPossing turning false.
        if (possingTimeLeft > 0f)
        {
            possingTimeLeft -= dt;
        }
    }

    // The unit counts in the crowd of the hierarchical cell it stands in.
    private void updateDensity()
    {
        if (battleMap == null || battleMap.map == null || battleMap.map.hrchyDensityGrid == null)
        {
            return;
        }
        // The battle-grid cell is mapped to the coarser hierarchical grid, and the count moves
        // only when that coarser cell changes.
        Point hc = GridExtensions.gridSpaceToGridSpace(cell, Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        if (densityCellSet && hc == densityCell)
        {
            return;
        }
        clearCell();
        DensityGrid grid = battleMap.map.hrchyDensityGrid;
        // A cell outside the grid leaves the unit uncounted, with the flag cleared by clearCell
        // above.
        if (GridExtensions.validCell(hc.x, hc.y, grid.nCols, grid.nRows))
        {
            grid.addDensity(hc, 1);
            densityCell = hc;
            densityCellSet = true;
        }
    }

    // Leaves the crowd of the cell it stood in.
    public void clearCell()
    {
        // The count is taken back only if one was added, so a second call takes nothing.
        if (densityCellSet && battleMap != null && battleMap.map != null && battleMap.map.hrchyDensityGrid != null)
        {
            battleMap.map.hrchyDensityGrid.takeDensity(densityCell, 1);
        }
        densityCellSet = false;
    }

    //------------------------------------------------------------------------
    //  regulators
    //------------------------------------------------------------------------
    public void setRegulatorsReady()
    {
        goalArbitrationRegulator.setReady();
        targetSelectionRegulator.setReady();
        visionUpdateRegulator.setReady();
        weaponSelectionRegulator.setReady();
    }

    public override void resetRegulators()
    {
        base.resetRegulators();
        goalArbitrationRegulator.reset();
        targetSelectionRegulator.reset();
        visionUpdateRegulator.reset();
        weaponSelectionRegulator.reset();
    }

    //------------------------------------------------------------------------
    //  fight
    //------------------------------------------------------------------------
    public void attack(bool vsUnit)
    {
        // Needs a target and a free unit; sleeping or possessed units do not start an attack.
        if (!targSys.isTargetPresent() || isSleeping() || isGettingPossessed())
        {
            return;
        }
        BattleMapGameEntity target = targSys.getTarget();
        steering.moveToOff();
        faceTarget(target);
        weaponSys.selectWeapon();
        attacking = true;
        state = Status.attack;

        // In animation mode the clip is sped up so one loop lasts one period. A 1 s cycle at anim
        // speed 1 with attack speed 2 (period 0.5 s) gives speed 1 * 1 / 0.5 = 2, so the action
        // frame fires every 0.5 s.
        float period = getAttackPeriod();
        if (attackAnimHasActionFrame)
        {
            float cycle = animSys.getAnimDurationSec("attack", Utils.Orientation.Or_E) * animSys.getSpeed();
            float animSpeed = animSys.getAnimSpeed("attack", Utils.Orientation.Or_E);
            if (cycle > 0f && period > 0f && period < float.MaxValue)
            {
                animSys.setAnimSpeedAllOr(animSpeed * cycle / period, "attack");
            }
        }
        else
        {
            // In timer mode the first blow comes one full period after the attack starts.
            attackTimer = period;
        }
        animSys.setAnim("attack", orientation, AnimatorSystem.ANIM_MODE_PLAY);
        // The attacker's id is recorded on a unit target; the HashSet keeps a restart from adding
        // it twice.
        if (vsUnit && target is Unit)
        {
            ((Unit)target).unitAttackingMe.Add(id);
        }
    }

    public void stopAttack()
    {
        // Nothing happens unless an attack is running, so extra calls from shoot, die or sleep are
        // harmless.
        if (!attacking)
        {
            return;
        }
        attacking = false;
        if (state == Status.attack)
        {
            state = Status.alive;
        }
        // Runs while the target is still set, which is why myTargetHasDied calls this before
        // clearTarget.
        BattleMapGameEntity target = targSys.getTarget();
        if (target is Unit)
        {
            ((Unit)target).unitAttackingMe.Remove(id);
        }
        animSys.setAnim("idle", orientation, AnimatorSystem.ANIM_MODE_PLAY);
    }

    public bool isAttacking()
    {
        return attacking;
    }

    // Seconds between two blows.
    private float getAttackPeriod()
    {
        // Battle units use the buffed attack speed. A speed of 0, as when a buff drives it down to
        // zero, gives a 1 s period instead of a division by zero.
        float atkSpeed = readyForBattle ? affectPropsApplier.ap.atkSpeed : unitModel.AttackSpeed;
        return atkSpeed > 0f ? 1f / atkSpeed : 1f;
    }

    private void onAttackActionFrame()
    {
        // The animation event may still fire after the unit stopped attacking, died or fell
        // asleep; such frames do nothing.
        if (attacking && isAlive() && !isSleeping())
        {
            shoot();
        }
    }

    // The blow: the current weapon aims at the target; a target out of reach ends the attack.
    protected virtual void shoot()
    {
        if (!targSys.isTargetPresent())
        {
            stopAttack();
            return;
        }
        // An unattackable target also clears the brain's subgoals so the next arbitration picks a
        // new plan.
        if (!targSys.isTargetAttackable())
        {
            stopAttack();
            brain.removeAllSubgoals();
            return;
        }
        faceTarget(targSys.getTarget());
        weaponSys.takeAimAndShoot();
    }

    private void faceTarget(BattleMapGameEntity target)
    {
        Vector2 to = target.getBlockingCenter();
        Utils.Orientation before = orientation;
        face(to.x - position.x, to.y - position.y);
        // The attack clip is restarted only when the facing really changes, so it is not reset on
        // every blow.
        if (before != orientation && attacking)
        {
            animSys.setAnim("attack", orientation, AnimatorSystem.ANIM_MODE_PLAY);
        }
    }

    // Sends back to the attacker the part of a blow this unit mirrors.
    protected virtual void doMirrorDamage(int hp, int senderId)
    {
        // Sender 0 and the unit itself are skipped, so mirrored damage never loops back onto the
        // unit.
        if (hp > 0 && senderId != 0 && senderId != id)
        {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, id, senderId, MessageType.Msg_TakeHitPoints, hp);
        }
    }

    protected override void takeHitPoints(int val, int senderId)
    {
        // Blows on a unit already at zero hit points are ignored.
        if (!isAlive() || hitPoints <= 0)
        {
            return;
        }
        // Order matters: reduction first, then mirror and heal from the reduced value, then
        // damage, then heal only if the unit lived. With 100 damage, 20% reduction gives 80; 50%
        // mirror sends 40 back; 25% to HP heals 20 afterwards. Integer division truncates, so 7
        // with 50% reduction gives 7 - 3 = 4.
        AffectPropertiesApplier.AP ap = affectPropsApplier.ap;
        if (ap.damageReductionMult > 0)
        {
            val -= val * ap.damageReductionMult / 100;
        }
        if (ap.damageMirrorMult > 0)
        {
            doMirrorDamage(val * ap.damageMirrorMult / 100, senderId);
        }
        int healed = ap.damageTakenToHPMult > 0 ? val * ap.damageTakenToHPMult / 100 : 0;

        base.takeHitPoints(val, senderId);
        if (hitPoints <= 0)
        {
            die();
            return;
        }
        if (healed > 0)
        {
            addHitPoints(healed);
        }
    }

    // Out of hit points: the corpse stays, the battle and the other units are told, and the unit
    // is disabled so that its player's entities recycle it.
    private void die()
    {
        // A unit dies once; later blows or Msg_DieForMana do nothing.
        if (isDead() || isDisabled())
        {
            return;
        }
        hitPoints = 0;
        // A sleeping unit leaves the sleep state so its state machine is not left in it.
        if (isSleeping())
        {
            stateMachine.setCurrentState(UnitNormalState.Instance);
        }
        stopAttack();
        state = Status.dead;
        onDeath();

        // A unit whose current weapon is a suicide weapon blows up on death.
        if (readyForBattle && weaponSys.getCurrentWeapon() is WeaponSuicide)
        {
            AOE.createDieAOE(this);
        }
        // A corpse is made only when the model names one and that level 1 corpse model exists.
        if (readyForBattle && !string.IsNullOrEmpty(unitModel.DeadBody)
            && BaseModel<DeadCharacterModel>.FindByName(unitModel.DeadBody, 1) != null)
        {
            DeadCharacter dc = battleMap.create(unitModel, player, position, orientation, pathPlanner.formationId, pathPlanner.captain);
            if (dc != null)
            {
                battleMap.add(dc);
            }
        }
        // leaveBattle disables the unit before onUnitDied reports the death.
        leaveBattle();
        onUnitDied(this);
    }

    protected override void onDeath()
    {
        base.onDeath();
        stopSystems();
    }

    // Stops walking, searching, thinking and looking.
    private void stopSystems()
    {
        steering.moveToOff();
        pathPlanner.unregisgerSearch();
        brain.removeAllSubgoals();
        sensorMem.setActive(false);
        targSys.setActive(false);
        if (hpBar != null)
        {
            hpBar.hide();
        }
    }

    // Everybody stops dealing with this unit: its squad gets another captain, the others hear
    // Msg_UnitRemoved, and the unit is disabled.
    private void leaveBattle()
    {
        // The flag is cleared before the hand-over so this unit is never picked as its own
        // successor.
        if (pathPlanner.captain)
        {
            pathPlanner.captain = false;
            handOverCaptaincy();
        }
        battleMap.notifyAllUnitsOfUnitRemoval(this);
        clearCell();
        state = Status.disabled;
    }

    private void handOverCaptaincy()
    {
        // The first other living unit of the same player and formation becomes captain by
        // telegram; with none left the formation has no captain.
        List<Unit> team = player.getEntitties().getUnits();
        for (int i = 0; i < team.Count; i++)
        {
            Unit u = team[i];
            if (u != this && u.isAlive() && u.getPathPlanner().formationId == pathPlanner.formationId)
            {
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, id, u.getID(), MessageType.Msg_AssingNewCaptainForFormation, this);
                return;
            }
        }
    }

    protected virtual bool Msg_YouKillMe(Telegram msg)
    {
        // The sender may already be gone from the entity manager, in which case the entity comes
        // from extraInfo; with neither the telegram is still accepted.
        BattleMapGameEntity dead = (BattleMapGameEntity)Singleton<EntityManager>.Instance.getEntityFromID(msg.sender);
        if (dead == null)
        {
            dead = msg.extraInfo as BattleMapGameEntity;
        }
        if (dead == null)
        {
            return true;
        }
        if (dead is Building)
        {
            player.getEntitties().notifyTeamOfBuildingRemoval((Building)dead, this);
        }
        if (targSys.getTarget() == dead)
        {
            myTargetHasDied(dead);
        }
        return true;
    }

    protected virtual void myTargetHasDied(BattleMapGameEntity target)
    {
        // stopAttack runs before clearTarget so the target's unitAttackingMe entry can still be
        // removed.
        stopAttack();
        targSys.clearTarget();
        setRegulatorsReady();
    }

    //------------------------------------------------------------------------
    //  telegrams
    //------------------------------------------------------------------------
    public override bool handleMessage(Telegram msg)
    {
        // Dead and disabled units refuse every telegram.
        if (isDisabled() || isDead())
        {
            return false;
        }
        // Base, brain, state machine and buff applier each get the telegram first; the switch
        // below sees only what they decline.
        if (base.handleMessage(msg))
        {
            return true;
        }
        if (brain != null && brain.handleMessage(msg))
        {
            return true;
        }
        if (stateMachine.handleMessage(msg))
        {
            return true;
        }
        if (affectPropsApplier.handleMessage(msg))
        {
            return true;
        }

        switch (msg.msg)
        {
            case MessageType.Msg_TakeHitPoints:
            case MessageType.Msg_ChainLightingHit:
                // extraInfo must be a boxed int here.
                takeHitPoints((int)msg.extraInfo, msg.sender);
                return true;
            case MessageType.Msg_YouKillMe:
                return Msg_YouKillMe(msg);
            case MessageType.Msg_UnitRemoved:
                onUnitRemoved((BattleMapGameEntity)msg.extraInfo);
                return true;
            case MessageType.Msg_BuildingRemoved:
                if (targSys.getTarget() == msg.extraInfo)
                {
                    myTargetHasDied((BattleMapGameEntity)msg.extraInfo);
                }
                return true;
            // Accepted with no action, so it is not reported as unhandled.
            case MessageType.Msg_EntityLeftAttacking:
                return true;
            case MessageType.Msg_CaptainGiveMeATarget:
                takeCaptainTarget((Unit)msg.extraInfo);
                return true;
            case MessageType.Msg_AssingNewCaptainForFormation:
                pathPlanner.captain = true;
                brain.removeAllSubgoals();
                setRegulatorsReady();
                return true;
            case MessageType.Msg_Sleep:
                // Convert.ToSingle accepts a boxed int or float duration.
                sleep(System.Convert.ToSingle(msg.extraInfo));
                return true;
            case MessageType.Msg_DieForMana:
                // Hit points are zeroed first; die checks only the dead and disabled states, so it
                // runs even without a blow.
                setHitPoints(0, totalHitPoints);
                die();
                return true;
            case MessageType.Msg_AffectedByABTrigger:
                // Non-spell payloads are accepted and ignored.
                if (msg.extraInfo is Spell)
                {
                    spellSys.addSpell((Spell)msg.extraInfo);
                }
                return true;
            case MessageType.Msg_AffectedByMoveToAreaTrigger:
                spellSys.addSpell((Spell)msg.extraInfo);
                brain.addGoalAffectedByTrigger();
                return true;
            case MessageType.Msg_TriggerEffectCompleted:
                spellSys.clearSpell();
                brain.removeAllSubgoals();
                return true;
            case MessageType.Msg_SpeedModified:
                return true;
            case MessageType.Msg_StartPosses:
                startPossession(msg);
                return true;
            case MessageType.Msg_YouStartedPossessingMe:
                possingTimeLeft = msg.extraInfo is float ? (float)msg.extraInfo : DEFAULT_POSSESSION_SEC;
                return true;
            case MessageType.Msg_StopPosses:
                endPossession();
                return true;
            case MessageType.Msg_TransformTo:
                transformTo(msg.extraInfo as IUnitTransform);
                return true;
            case MessageType.Msg_ReverseTransform:
                reverseTransform();
                return true;
            case MessageType.Msg_WallDestroyedHasLowDensity:
                // An idle captain re-plans, since a wall breaking can open a better path.
                if (pathPlanner.captain && !attacking)
                {
                    setRegulatorsReady();
                }
                return true;
            case MessageType.Msg_AssociateHouseBuilding:
                setBuildingAssociated(msg.extraInfo as Building);
                return true;
            case MessageType.Msg_UnitArrivedAtArmyCamp:
                setArrivedAtBuilding(true);
                return true;
            case MessageType.Msg_EntityMoved:
                if (msg.extraInfo is BattleMapGameEntity)
                {
                    // the entity a builder works on was moved: it follows it
                    workEntity = (BattleMapGameEntity)msg.extraInfo;
                    brain.addGoalWorkOnEntity();
                }
                else
                {
                    // the home camp was moved: the troop walks back to it
                    arrivedAtBuilding = false;
                    brain.removeAllSubgoals();
                }
                return true;
            case MessageType.Msg_WorkOnEntity:
                workEntity = msg.extraInfo as BattleMapGameEntity;
                brain.addGoalWorkOnEntity();
                return true;
            case MessageType.Msg_EntityFinish:
            case MessageType.Msg_RushHome:
                workEntity = null;
                brain.addGoalWorkOnEntity();
                return true;
            default:
                return false;
        }
    }

    private void onUnitRemoved(BattleMapGameEntity removed)
    {
        if (removed == null)
        {
            return;
        }
        // The removed entity no longer counts as attacking this unit, and if it was the target the
        // attack ends.
        unitAttackingMe.Remove(removed.getID());
        if (targSys.getTarget() == removed)
        {
            myTargetHasDied(removed);
        }
    }

    // A member takes the target its captain fights.
    private void takeCaptainTarget(Unit captain)
    {
        // Ignored by captains, by units of another formation, when the captain has no target, or
        // when the member already fights it.
        if (captain == null || pathPlanner.captain || captain == this)
        {
            return;
        }
        if (captain.getPathPlanner().formationId != pathPlanner.formationId)
        {
            return;
        }
        TargetingSystem captainTargSys = captain.getTargetSys();
        if (!captainTargSys.isTargetPresent())
        {
            return;
        }
        BattleMapGameEntity target = captainTargSys.getTarget();
        if (targSys.isTargetPresent() && targSys.getTarget() == target)
        {
            return;
        }
        stopAttack();
        targSys.setTarget(target, captainTargSys.isTargetingABuilding());
        // Sensor and targeting are switched back on, since possession or a lost target may have
        // left them idle.
        sensorMem.setActive(true);
        targSys.setActive(true);
        setRegulatorsReady();
    }

    //------------------------------------------------------------------------
    //  sleep, possession, transformation
    //------------------------------------------------------------------------
    private void sleep(float seconds)
    {
        if (!isAlive())
        {
            return;
        }
        stopAttack();
        // Overlapping sleeps keep the longer one: 3 s left and a new 2 s sleep keep 3 s; a new 5 s
        // sleep gives 5 s.
        sleepTimeLeft = isSleeping() ? Mathf.Max(sleepTimeLeft, seconds) : seconds;
        if (!(stateMachine.getCurrentState() is UnitSleepState))
        {
            stateMachine.changeState(new UnitSleepState(seconds));
        }
    }

    private void wakeUp()
    {
        // Regulators are made ready so the unit reacts on its first waking update.
        sleepTimeLeft = 0f;
        if (stateMachine.getCurrentState() is UnitSleepState)
        {
            stateMachine.changeState(UnitNormalState.Instance);
        }
        setRegulatorsReady();
    }

    public void setSleep()
    {
        // Only changes the status; it neither starts a countdown nor changes the state machine.
        state = Status.sleeping;
    }

    // Time stops for the unit until its speed comes back.
    public override void gotoSleep()
    {
        // float.MaxValue stops the countdown in updateTimers, so only awakeFromSleep ends this
        // sleep.
        sleep(float.MaxValue);
    }

    public override void awakeFromSleep()
    {
        if (isSleeping())
        {
            wakeUp();
        }
    }

    // Taken by a mind controller: the unit stands bewitched for the time given.
    private void startPossession(Telegram msg)
    {
        // A dead or already possessed unit cannot be taken again, so the first possession keeps
        // its time.
        if (!isAlive() || isGettingPossessed())
        {
            return;
        }
        float seconds = msg.extraInfo is float ? (float)msg.extraInfo : DEFAULT_POSSESSION_SEC;
        if (isSleeping())
        {
            wakeUp();
        }
        stopAttack();
        steering.moveToOff();
        pathPlanner.unregisgerSearch();
        brain.removeAllSubgoals();
        targSys.clearTarget();
        possessedTimeLeft = seconds;
        state = Status.possessed;
        animSys.setColor(POSSESSED_COLOR);
        // The possessor learns the duration through Msg_YouStartedPossessingMe and sets its own
        // possingTimeLeft from it.
        if (msg.sender != 0)
        {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, id, msg.sender, MessageType.Msg_YouStartedPossessingMe, seconds);
        }
    }

    /// <summary>
    /// Reached from the countdown or from Msg_StopPosses; the status and colour are restored only
    /// if the unit is still possessed.
    /// </summary>
    private void endPossession()
    {
        possessedTimeLeft = 0f;
        if (isGettingPossessed())
        {
            state = Status.alive;
            animSys.setColor(Color.white);
            setRegulatorsReady();
        }
    }

    public bool isPossing()
    {
        return possingTimeLeft > 0f;
    }

    // Turned into another unit (the chicken trap): the new one takes this one's place and the
    // defenses aiming at this one aim at it.
    private void transformTo(IUnitTransform transform)
    {
        // Only one transformation at a time: a transformed unit, which has transformedFrom set,
        // cannot transform again.
        if (transform == null || !isAlive() || transformedFrom != null)
        {
            return;
        }
        // A unit level below 1 is raised to 1 for the model lookup.
        UnitModel model = BaseModel<UnitModel>.FindByName(transform.getUnitName(), Mathf.Max(1, transform.getUnitLevel()));
        if (model == null)
        {
            return;
        }
        Unit other = replaceBy(model);
        other.transformedFrom = unitModel;
        float duration = transform.getTransfDuration();
        // A positive duration schedules the return by a delayed telegram to the new unit; zero or
        // less makes the change lasting.
        if (duration > 0f)
        {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(duration, id, other.getID(), MessageType.Msg_ReverseTransform, null);
        }
    }

    private void reverseTransform()
    {
        if (transformedFrom == null || !isAlive())
        {
            return;
        }
        replaceBy(transformedFrom);
    }

    private Unit replaceBy(UnitModel model)
    {
        // The health ratio carries over: 30 of 120 hit points (0.25) on a new model with 200 gives
        // 50, and at least 1 so the replacement never starts dead.
        float hpRatio = totalHitPoints > 0 ? (float)hitPoints / totalHitPoints : 1f;
        Unit other = battleMap.create(model, player, AdminID.getNextValidUnitBattleID(), atkRole, readyForBattle);
        other.setFormationProps(pathPlanner.formationId, pathPlanner.captain, numFormationMembers);
        // Captaincy passes to the replacement, and clearing it here keeps leaveBattle from handing
        // it to another member.
        pathPlanner.captain = false;
        other.spawn(cell);
        other.setHitPoints(Mathf.Max(1, Mathf.RoundToInt(other.totalHitPoints * hpRatio)), other.totalHitPoints);

        Player opponent = player.getOpponent();
        if (opponent != null)
        {
            // The opponent's team hears of the replacement so the entities aiming at this unit can
            // aim at the new one.
            opponent.getEntitties().notifyTeam(0, id, MessageType.Msg_IveBeenTransformed, other);
        }
        stopAttack();
        stopSystems();
        // The old unit leaves without dying: no corpse, no death event.
        leaveBattle();
        return other;
    }

    //------------------------------------------------------------------------
    //  moving and facing
    //------------------------------------------------------------------------
    public void face(float dx, float dy)
    {
        // A zero vector keeps the current orientation and heading.
        if (dx == 0f && dy == 0f)
        {
            return;
        }
        Vector2 d = new Vector2(dx, dy);
        orientation = Utils.getOrientation(Vector2.zero, d);
        dir = d.normalized;
    }

    public void face(Vector2 from, Vector2 to)
    {
        face(to.x - from.x, to.y - from.y);
    }

    public void setAnimAndOr(string animName, Utils.Orientation or, int animationMode)
    {
        orientation = or;
        animSys.setAnim(animName, or, animationMode);
    }

    // Where the unit heads and how fast (world units a second).
    public Vector2 getDir()
    {
        // Battle units move at the buffed speed, the others at the model speed.
        float speed = readyForBattle ? affectPropsApplier.ap.speed : unitModel.Speed;
        return dir * speed;
    }

    // A static unit holds its ground: it does not walk.
    public void becomeStatic(bool becomeStatic)
    {
        // Passing false does nothing here; the unit walks again only when something gives it a new
        // move.
        if (becomeStatic)
        {
            steering.moveToOff();
            if (!attacking)
            {
                animSys.setAnim("idle", orientation, AnimatorSystem.ANIM_MODE_PLAY);
            }
        }
    }

    //------------------------------------------------------------------------
    //  home building (camp troops, builders)
    //------------------------------------------------------------------------
    public void setBuildingAssociated(Building building)
    {
        buildingAssociated = building;
        arrivedAtBuilding = false;
        // An army camp also records the unit as one of those it holds.
        if (building is ArmyCamp)
        {
            ((ArmyCamp)building).holdUnit(this);
        }
    }

    public bool hasBuildingAssociated()
    {
        return buildingAssociated != null && !buildingAssociated.isDisabled();
    }

    public Building getBuildingAssociated()
    {
        return buildingAssociated;
    }

    public IUnitHolder getUnitHolderAssociated()
    {
        return buildingAssociated as IUnitHolder;
    }

    public bool isArrivedAtBuilding()
    {
        return arrivedAtBuilding;
    }

    // Tells the home building the unit is at it (or not any more).
    public void setArrivedAtBuilding(bool arrived)
    {
        arrivedAtBuilding = arrived;
        if (arrived && buildingAssociated != null)
        {
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, id, buildingAssociated.getID(), MessageType.Msg_UnitArrivedAtBuilding, this);
        }
        // Subgoals are cleared either way so the brain picks its next goal from the new situation.
        brain.removeAllSubgoals();
    }

    // The entity a builder works on (null: the builder goes home). A builder just sent out asks
    // its workers manager.
    public BattleMapGameEntity getWorkEntity()
    {
        if (workEntity == null && isWorker() && player != null && player.getWorkerManager() != null)
        {
            workEntity = player.getWorkerManager().getEntityOfWorker(this);
        }
        return workEntity;
    }

    public bool isWorker()
    {
        // Builders are the units with the worker TID.
        return unitModel != null && unitModel.TID == TID.TID_WORKER;
    }

    //------------------------------------------------------------------------
    //  accessors
    //------------------------------------------------------------------------
    public GoalThink getBrain()
    {
        return brain;
    }

    public PathPlanner getPathPlanner()
    {
        return pathPlanner;
    }

    public SteeringBehavior2 getSteering()
    {
        return steering;
    }

    public UnitSpellSystem getSpellSys()
    {
        return spellSys;
    }

    public override SensorMemory getSensorMem()
    {
        return sensorMem;
    }

    public override TargetingSystem getTargetSys()
    {
        return targSys;
    }

    public override WeaponSystem getWeaponSys()
    {
        return weaponSys;
    }

    public override AnimatorSystem getAnimSys()
    {
        return animSys;
    }

    public override ICommonModel getCommonModel()
    {
        return unitModel;
    }

    public bool isSpawning()
    {
        return state == Status.spawn;
    }

    public bool hasAttackRole()
    {
        return atkRole;
    }

    // The area a dying bomber hurts: its damage radius, on the other side's units and buildings.
    public GameTrigger.TriggerInfo TriggerInfo()
    {
        // The blast hits the other side: a bomber of the attacking player targets defenders and
        // the reverse; air units are hit only if the bomber itself flies.
        bool attacker = player != null && player.isAttacker();
        GameTrigger.TriggerInfo info = new GameTrigger.TriggerInfo();
        info.radiusMin = 0;
        info.radiusMax = unitModel.DamageRadius;
        info.startDelay = 0f;
        info.durationActive = unitModel.Duration;
        info.targetPerSec = unitModel.TriggerPerSec;
        info.shared = false;
        info.sharedName = unitModel.Name;
        info.targetsAttacker = !attacker;
        info.targetsDefender = attacker;
        info.targetUnits = true;
        info.targetBuildings = true;
        info.targetsTraps = false;
        info.targetsDeadCharacters = false;
        info.airTargets = unitModel.IsFlying;
        info.groundTargets = true;
        info.preferedTargetDamageMod = unitModel.PreferedTargetDamageMod;
        info.preferedTargetClass = unitModel.PreferedTargetBuildingClass;
        info.onlyPreferedTarget = false;
        return info;
    }

    //------------------------------------------------------------------------
    //  leaving
    //------------------------------------------------------------------------
    // Back to the unit pool: the unit forgets its battle.
    public override void recycle()
    {
        // Every subsystem is checked for null because destroy also calls recycle, possibly on a
        // unit init never built.
        clearCell();
        if (pathPlanner != null)
        {
            pathPlanner.reset();
        }
        if (brain != null)
        {
            brain.removeAllSubgoals();
        }
        if (steering != null)
        {
            steering.finalize();
        }
        if (sensorMem != null)
        {
            sensorMem.finalize();
        }
        if (targSys != null)
        {
            targSys.finalize();
            targSys.clearTarget();
            targSys.clearListeners();
        }
        if (weaponSys != null)
        {
            weaponSys.dispose();
        }
        if (animSys != null)
        {
            animSys.finalize();
        }
        if (hpBar != null)
        {
            hpBar.finalize();
        }
        if (spellSys != null)
        {
            spellSys.clearSpell();
        }
        attacking = false;
        unitAttackingMe.Clear();
        Parent = null;
        ChildSpawnCount = 0;
        buildingAssociated = null;
        workEntity = null;
        base.recycle();
        // Set after base.recycle so the unit ends disabled whatever the base sets.
        state = Status.disabled;
    }

    public override void destroy()
    {
        recycle();
        base.destroy();
    }

    //------------------------------------------------------------------------
    public override void render()
    {
        base.render();
        if (brain != null)
        {
            brain.render();
        }
        if (weaponSys != null)
        {
            weaponSys.render();
        }
    }

    //------------------------------------------------------------------------
    // Buffs of a unit: hit points (heal, poison, damage), speed (a unit whose speed falls to zero
    // sleeps), attack speed and attack damage.
    protected class UnitAffectPropsApplier : AffectPropertiesApplier
    {
        private Unit owner;

        public UnitAffectPropsApplier(Unit owner) : base(owner, 4)
        {
            this.owner = owner;
            // Buffed speed and attack speed start from the model's values.
            ap = new AP();
            ap.speed = owner.unitModel.Speed;
            ap.atkSpeed = owner.unitModel.AttackSpeed;
        }

        protected override void hpFunc(EntityBuff aps, bool apply)
        {
            // A flat amount plus a percentage of the model's hit points: Hitpoints -10 with
            // HitpointsMult 5 on a 200 HP model gives -10 + 10 = 0, so nothing happens. Negative
            // amounts go through takeHitPoints, so reduction and mirroring apply to them.
            int hp = aps.apModel.Hitpoints + owner.unitModel.Hitpoints * aps.apModel.HitpointsMult / 100;
            if (hp > 0)
            {
                owner.addHitPoints(hp);
            }
            else if (hp < 0)
            {
                owner.takeHitPoints(-hp, aps.senderId);
            }
        }

        protected override void speedMultFunc(EntityBuff aps, bool apply)
        {
            bool wasZero = ap.speed == 0f;
            // Applying adds one step; removing takes away step * (maxCount - curCount). With model
            // speed 100 and SpeedMult -50 the step is -50, so two applications give 0, and removal
            // with maxCount 3 and curCount 1 adds back 100.
            float step = owner.unitModel.Speed * aps.apModel.SpeedMult / 100f;
            if (apply)
            {
                ap.speed += step;
            }
            else
            {
                ap.speed -= step * (aps.maxCount - aps.curCount);
            }
            // Speed is clamped at zero, and awakeOrSleep gets the old zero state so the unit
            // sleeps when it reaches zero and wakes when it leaves it.
            if (ap.speed < 0f)
            {
                ap.speed = 0f;
            }
            awakeOrSleep(ap.speed, wasZero);
            SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0, owner.getID(), MessageType.Msg_SpeedModified, null);
        }

        protected override void atkSpeedMultFunc(EntityBuff aps, bool apply)
        {
            // Same stacking as speed. An attack speed clamped to zero makes getAttackPeriod fall
            // back to 1 s.
            float step = owner.unitModel.AttackSpeed * aps.apModel.AttackSpeedMult / 100f;
            if (apply)
            {
                ap.atkSpeed += step;
            }
            else
            {
                ap.atkSpeed -= step * (aps.maxCount - aps.curCount);
            }
            if (ap.atkSpeed < 0f)
            {
                ap.atkSpeed = 0f;
            }
            // A running attack restarts so its period and clip speed follow the new attack speed.
            owner.onAttackSpeedChanged();
        }

        protected override void atkSpeedFunc(EntityBuff aps, bool apply)
        {
            base.atkSpeedFunc(aps, apply);
            owner.onAttackSpeedChanged();
        }

        protected override void atkDamageFunc(EntityBuff aps, bool apply)
        {
            Weapon w = owner.weaponSys.getCurrentWeapon();
            int step = aps.apModel.AttackDamage;
            // Works on the current weapon only, adding a flat amount per application and removing
            // it the same way as speed.
            w.setDamage(apply ? w.getDamage() + step : w.getDamage() - step * (aps.maxCount - aps.curCount));
        }

        protected override void atkDamageMultFunc(EntityBuff aps, bool apply)
        {
            Weapon w = owner.weaponSys.getCurrentWeapon();
            // The step is a percentage of the weapon's default damage: default 40 and 25% give 10
            // per stack.
            int step = w.getDefaultDamage() * aps.apModel.AttackDamageMult / 100;
            w.setDamage(apply ? w.getDamage() + step : w.getDamage() - step * (aps.maxCount - aps.curCount));
        }
    }

    // The attack goes on at the new pace.
    private void onAttackSpeedChanged()
    {
        if (attacking)
        {
            // Calling attack again recomputes the period and clip speed; vsUnit is taken again
            // from whether the target is a unit.
            attack(targSys.getTarget() is Unit);
        }
    }
}
