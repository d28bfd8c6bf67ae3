/*
 * Implements a battle-map building: it registers itself at init, takes damage until it is
 * destroyed, handles detectability messages, highlights itself while a building-targeting spell is
 * dragged over it, and loads its sprite animations. Static counters shared by every Building track
 * non-wall totals, destructions and undetectable buildings; the static queries read them, and
 * clearStaticVars resets them. The nested BuildingAffectPropsApplier turns buffs into hit-point
 * changes and, for defence buildings, into weapon rate-of-fire changes. init must run after Awake,
 * because it uses the animSys that Awake creates.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Daldevo.CompactVersion;
using EvtaDor.Messages;
using CodeStage.AntiCheat.ObscuredTypes;
using Cocos2D;
using System;
using Warlanders;
//------------------------------------------------------------------------
//  building
//------------------------------------------------------------------------

public class Building : BattleMapGameEntity
{
    /// <summary>
    /// Static counters shared across all Building instances, and walls never touch them. init
    /// increments the total, destruction increments the destroyed count, and detectability changes
    /// move the undetectable count up or down. They only reset through clearStaticVars, so they
    /// keep adding up across inits until it is called.
    /// </summary>
    private static short NUM_TOTAL_BUILDINGS_BUT_WALLS;
    private static short NUM_BUILDINGS_DESTROYED_BUT_WALLS;
    private static short NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS;

    public BuildingModel buildingModel;
    public bool isWall;
    protected bool detectable;
    protected bool _isFromItem;
    protected TimePlanner _timePlanner;
    protected BuildingAnimatorSystem animSys;
    static readonly string[] buildingAnims = { "idle", "attack", "attack_cool_down" };

    /// <summary>
    /// Remembers whether the last DragPauseOn event put this building inside the dragged spell's
    /// area, so that the highlight only changes when that membership changes.
    /// </summary>
    private bool imSpellTarget;
    public int predictDestroyedTag = 0;

    //------------------------------------------------------------------------
    public void setTimePlanner(TimePlanner planner)
    {
        // Attaching a planner also marks the building as coming from an item.
        _timePlanner = planner;
        _isFromItem = true;
    }

    //------------------------------------------------------------------------
    public TimePlanner getTimePlanner()
    {
        return _timePlanner;
    }
    //------------------------------------------------------------------------
    public bool isFromItem()
    {
        return _isFromItem;
    }
    //------------------------------------------------------------------------
    public void setIsFromItem(bool fromItem)
    {
        _isFromItem = fromItem;
    }

    public override void onGUI()
    {
        base.onGUI();

        // The ID label is drawn only for living buildings, while the bounding rectangle below is
        // drawn in every state.
        if (!isDead())
        {
            Vector3 healthBarTopPanelPoint = Camera.main.WorldToScreenPoint(getPos());
            Vector2 mSPoint = healthBarTopPanelPoint;
            mSPoint.y += 15;

            if (SingletonMono<DebugConstants>.Instance.drawBuildingsIDText)
                GUI.Label(new Rect(mSPoint.x, Screen.height - mSPoint.y, 100 + mSPoint.x, 20), " ID: " + id);
        }

        GameTriggerRegionTileRectangle br = boundingCellRect();
        Point lL = br.triggerLowerLeft;
        // The width and height get one added so that the outline reaches the far edge of the last
        // trigger cell and not its lower-left corner.
        int w = br.triggerWidth + 1, h = br.triggerHeight + 1;
        Vector2 lls = GridExtensions.gridSpaceToWorldSpace(lL, Constants.BATTLE_MAP_GRID_SPACE),
            lrs = GridExtensions.gridSpaceToWorldSpace(lL + new Point(w, 0), Constants.BATTLE_MAP_GRID_SPACE),
            urs = GridExtensions.gridSpaceToWorldSpace(lL + new Point(w, h), Constants.BATTLE_MAP_GRID_SPACE),
            uls = GridExtensions.gridSpaceToWorldSpace(lL + new Point(0, h), Constants.BATTLE_MAP_GRID_SPACE);

        // All four corners move by the same fixed x offset, so the outline shifts sideways without
        // changing its shape.
        Vector2 psft = new Vector2(0.1375f, 0);

        lls -= psft;
        lrs -= psft;
        urs -= psft;
        uls -= psft;

        DebugUtils.drawLine(lls, lrs, Color.green, 0.1f, false, true);
        DebugUtils.drawLine(lrs, urs, Color.green, 0.1f, false, true);
        DebugUtils.drawLine(urs, uls, Color.green, 0.1f, false, true);
        DebugUtils.drawLine(uls, lls, Color.green, 0.1f, false, true);
    }

    //------------------------------------------------------------------------
    protected override void Awake()
    {
        base.Awake();

        {
            // The child named "Sprite" drives both the animator system and the sprite action tool,
            // and detectable starts true, so only a later Msg_MakeBuildingUndetectable can hide
            // the building.
            var s = base.transform.Search<Transform>("Sprite");
            animSys = new BuildingAnimatorSystem(s);
            animSys.setTransform(s);
            initSpriteActionTool(s);
        }
        detectable = true;
    }

    //------------------------------------------------------------------------

    //------------------------------------------------------------------------
    public virtual bool init(BattleMap world, BuildingModel buildingModel, Player p, Point cell, int id, bool readyForBattle)
    {
        // Identity and owner are set first, then the bounds, then the model. Triggers and offsets
        // are computed after the cell and position are set, and the building is marked alive only
        // at the end.
        init(id, world);
        setPlayer(p);

        // The 4x4 footprint is written into the shared wall model itself before setBounds reads
        // it.
        if (buildingModel.TID == TID.TID_BUILDING_WALL || buildingModel.TID == TID.TID_BUILDING_STONE_WALL)
        {
            buildingModel.BuildingW = 4;
            buildingModel.BuildingH = 4;
        }

        setBounds(buildingModel.BuildingW, buildingModel.BuildingH,
            buildingModel.Width, buildingModel.Height);

        isWall = buildingModel.TID == TID.TID_BUILDING_WALL || buildingModel.TID == TID.TID_BUILDING_STONE_WALL;
        // Walls stay out of the static counters, so the remaining and undetectable queries ignore
        // them.
        if (!isWall)
            NUM_TOTAL_BUILDINGS_BUT_WALLS++;

        this.buildingModel = buildingModel;
        // Health is restored and the spell-drag subscription is made only for battle-ready
        // buildings. recycle removes the handler in either case, and removing a handler that was
        // never added does nothing for a C# event.
        if (readyForBattle)
        {
            restoreHealthToMaximum();
            SingletonMono<GlobalAttackState>.Instance.OnAGlobalAttackEvent += HandleOnGlobalAttackStateChanged;
        }
        // Energy time counts only in the village scene, and entityLevelUp later applies the
        // difference between levels.
        if (buildingModel.EnergyTimeS != 0 && SingletonMono<SceneManager>.Instance.isVillage())
        {
            player.getEnergySystem().AddEnergyTime(buildingModel.EnergyTimeS);
        }

        animSys.init(this);
        // The first argument is true when the owning player is not the attacker.
        initTriggers(!player.isAttacker(), buildingModel);
        setCell(cell);
        updatePosFromCell(Constants.BATTLE_MAP_GRID_SPACE);
        calculateBlockingCellOffset();
        calculateDefaultBottomCenterOffset();
        calculateDefaultBlockingOffset();
        initAffectPropsApplier();


        // For example, a 3x2 model gives 3 * TILE_SIZE_X * 3.
        boundingRadius = Mathf.Max(buildingModel.Width, buildingModel.Height) * Constants.TILE_SIZE_X * 3;


        state = BattleMapGameEntity.Status.alive;
        return true;
    }

    /// <summary>
    /// Reacts to spell drags. While dragging is paused, the building works out whether the drag
    /// point covers it. When dragging resumes, any non-unit item clears the highlight.
    /// </summary>
    public virtual void HandleOnGlobalAttackStateChanged(GlobalAttackState item, WLEventType eventType)
    {

        switch (eventType)
        {
            case WLEventType.DragPauseOn:

                // The previous state, compared with the new one, so that nothing runs when
                // membership has not changed.
                var actPos = imSpellTarget;
                if (!item.AttackItem.IsUnitItem())
                {
                    var modelSp = (SpellModel)item.AttackItem.getModel();
                    if (modelSp.TargetBuildings)
                    {
                        var dragP = item.AttackItem.DragPos;
                        Point pt = GridExtensions.worldSpaceToGridSpace(dragP, Constants.BATTLE_MAP_GRID_SPACE);
                        // Tests whether the drag cell falls in an ellipse of the spell's Radius
                        // around the building's blocking pivot and collision size.
                        imSpellTarget = TileUtils.insideRangeEllipse(getBlockingPivotCell(), cellsCollW, cellsCollH, pt, 1, 1, modelSp.Radius, Comparation.lessOrEqual);
                        if (actPos && imSpellTarget || !actPos && !imSpellTarget)
                            return;
                        if (modelSp.OnlyPreferedTarget && modelSp.PreferedTargetClass != buildingModel.Name)
                            return;
                        // It turns green on entering the area and white on leaving it.
                        if (imSpellTarget && !actPos)
                            ImSpellTarget();
                        else if (actPos && !imSpellTarget)
                            ImNotSpellTarget();
                    }
                }
                break;
            case WLEventType.DragPauseOff:
                if (!item.AttackItem.IsUnitItem())
                    ImNotSpellTarget();
                break;
        }
    }

    protected virtual void ImSpellTarget()
    {
        // Deselecting first keeps the green highlight from competing with the selection display.
        if (getController().isSelected())
            getController().setSelected(false, 0);
        getAnimSys().setColor(Color.green);
    }

    protected virtual void ImNotSpellTarget()
    {
        getAnimSys().setColor(Color.white);
        imSpellTarget = false;
    }

    void initAffectPropsApplier()
    {
        affectPropsApplier = new BuildingAffectPropsApplier(this);
    }

    //------------------------------------------------------------------------
    protected override void takeHitPoints(int val, int senderId)
    {

        // Damage is applied only while hit points are positive, so the destruction block below
        // runs once, on the hit that brings hit points to zero or below. Later hits on a dead
        // building do nothing.
        bool isDamageApplied = hitPoints > 0;
        if (isDamageApplied)
        {
            base.takeHitPoints(val, senderId);
            onBuildingTakeHitPoints(this);
            if (hitPoints <= 0)
            {
                if (!isWall)
                {
                    // A destroyed undetectable building leaves the undetectable count, so
                    // onlyRemainUndetectablesButWalls does not subtract it twice.
                    NUM_BUILDINGS_DESTROYED_BUT_WALLS++;
                    if (!detectable)
                        NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS--;
                }
                // The building is removed from the map and counted by class before its graphic
                // switches to the destroyed one and it is disabled.
                battleMap.unplace(this);
                battleMap.buildingClassesCounter.Add(this, ADD_TYPE.DESTRUCTION);
                var sprite = transform.Search<BuildingGraphic>("Sprite");
                sprite.setDestroyedGraphic();
                setDisabled();
                Locator.getEffectSys().playEffect(buildingModel.DestroyEffect, null, false);
                onBuildingDestroyed(this);
            }
        }
    }

    public override bool handleMessage(Telegram msg)
    {
        // Disabled buildings ignore all messages. The base class and then the affect-properties
        // applier get first refusal before the building-specific cases.
        if (isDisabled())
            return false;

        if (base.handleMessage(msg))
            return true;
        if (affectPropsApplier.handleMessage(msg))
            return true;
        switch (msg.msg)
        {
            case MessageType.Msg_TakeHitPoints:
                takeHitPoints(((int)msg.extraInfo), msg.sender);
                return true;
            case MessageType.Msg_ChainLightingHit:
                takeHitPoints(((int)msg.extraInfo), msg.sender);
                return true;
            case MessageType.Msg_MakeBuildingDetectable:
                // Each detectability change happens only on a real transition, so repeated
                // messages leave the counter and the opponent notification alone.
                if (!detectable)
                {
                    if (!isWall)
                        NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS--;
                    player.getOpponent().getEntitties().notifyTeam(0, 0, MessageType.Msg_MakeBuildingDetectable, this);
                    detectable = true;
                }
                return true;
            case MessageType.Msg_MakeBuildingUndetectable:
                if (detectable)
                {
                    
                    if (!isWall)
                        NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS++;
                    player.getOpponent().getEntitties().notifyTeam(0, 0, MessageType.Msg_MakeBuildingUndetectable, this);
                    detectable = false;
                }
                return true;
            default:
                return false;
        }
    }

    public override void recycle()
    {
        // Unsubscribes before the base recycle so that a pooled building no longer reacts to spell
        // drags.
        SingletonMono<GlobalAttackState>.Instance.OnAGlobalAttackEvent -= HandleOnGlobalAttackStateChanged;
        base.recycle();
        animSys.finalize();
    }
    public bool isDetectable()
    {
        return detectable;
    }

    public bool loadAnimations()
    {
        // Looks up each name in buildingAnims as "<ExportName>_<anim>" in the "buildings_and_misc"
        // sprite info, for example ExportName "tower" gives "tower_idle". Only entries present
        // there are loaded.
        string programName = "buildings_and_misc";
        SpriteInfo spInfo = SpriteCache<Prot2DSpriteCache>.Instance.spriteInfo(programName);
        string subFolder = buildingModel.ExportName;
        bool allResult = true;
        string buildingName_anim = null;
        SpriteInfo.AnimationInfo anim;

        bool atLeastOne = false;
        for (int i = 0; i < buildingAnims.Length; i++)
        {
            // The shared StringBuilder is cleared before each name is built, so no text from the
            // previous name is left in it.
            Utils.sharedSB.Length = 0;
            buildingName_anim = Utils.sharedSB.Append(subFolder).Append("_").Append(buildingAnims[i]).ToString();
            if (spInfo.animationsDic.TryGetValue(buildingName_anim, out anim))
            {

                allResult &= loadAnimation(buildingName_anim, buildingAnims[i], spInfo);
                atLeastOne = true;
            }
        }
        // If any animation exists, playback starts on "idle" (index 0). Otherwise the static
        // graphic is set and the sprite bounds come from the sprite's size.
        if (atLeastOne)
        {
            animSys.setAnim(buildingAnims[0], 0);
            animSys.scheduleUpdate();
        }
        else
        {
            GetComponentInChildren<BuildingGraphic>().setGraphic();
            Vector3 bounds = animSys.getSprite().bounds.size;
            float bx = bounds.x;
            float by = bounds.y;
            setSpriteBounds(bx, by);
        }
        // This is false only if a found animation failed to load, so a building with no animations
        // at all returns true.
        return allResult;

    }

    public bool loadAnimation(string buildingName_anim, string buildingAnim, SpriteInfo spInfo, bool looping = true)
    {
        return animSys.loadAnimation(buildingName_anim, buildingAnim, spInfo, looping, 0.5f, 60, -1);
    }

    protected void loadAnimationsEvents(string animStr, int frame, Action action)
    {
        IList<Action> actions = new List<Action>();
        actions.Add(action);
        animSys.setActionFrames(animStr, frame, actions);
    }

    public override AnimatorSystem getAnimSys()
    {
        return animSys;
    }
    //------------------------------------------------------------------------

    public static bool onlyRemainUndetectablesButWalls()
    {
        // For example, 10 total, 6 destroyed and 4 undetectable gives 0, so the result is true.
        // Destroyed undetectable buildings were already taken off the undetectable count.
        return NUM_TOTAL_BUILDINGS_BUT_WALLS - NUM_BUILDINGS_DESTROYED_BUT_WALLS -
            NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS == 0;
    }
    //------------------------------------------------------------------------

    public static int getRemainingButWalls()
    {
        return NUM_TOTAL_BUILDINGS_BUT_WALLS - NUM_BUILDINGS_DESTROYED_BUT_WALLS;
    }

    public static short getDestroyedButWalls()
    {
        return NUM_BUILDINGS_DESTROYED_BUT_WALLS;
    }

    public static void clearStaticVars()
    {
        // Resets all three counters at once, and must run before a new set of buildings is
        // initialised, or the counts keep adding up.
        NUM_BUILDINGS_NOT_DETECTABLE_BUT_WALLS = NUM_BUILDINGS_DESTROYED_BUT_WALLS = NUM_TOTAL_BUILDINGS_BUT_WALLS = 0;
    }

    public override void entityLevelUp()
    {
        bool isVillage = SingletonMono<SceneManager>.Instance.isVillage();
        int dif = 0;
        // In the village, the old level's energy time is subtracted and the new level's is added.
        // For example, 30 rising to 45 adds 15, and no call is made when the difference is zero.
        if (isVillage)
            dif = -buildingModel.EnergyTimeS;

        // A positive upgrade target jumps straight to that level of the same TID, and otherwise
        // the model advances one level.
        if (getController().getUpgradeToAnotherLevel() > 0)
            buildingModel = BuildingModel.getByTID(buildingModel.getTID(), getController().getUpgradeToAnotherLevel());
        else
            buildingModel = buildingModel.getBMNextLevel(buildingModel.TID);

        if (isVillage)
        {
            dif += buildingModel.EnergyTimeS;
            if (dif != 0)
                player.getEnergySystem().AddEnergyTime(dif);
        }
    }

    public override ICommonModel getCommonModel()
    {
        return buildingModel;
    }

    public override ICommonEffectModel getCommonEffectModel()
    {
        return buildingModel;
    }

    /// <summary>
    /// Applies buffs to a building. Hit-point buffs become heals or damage. For defence buildings
    /// only, attack-speed buffs change the current weapon's rate of fire.
    /// </summary>
    public class BuildingAffectPropsApplier : AffectPropertiesApplier
    {
        Building owner;
        bool isDefBuilding;

        public BuildingAffectPropsApplier(Building owner) : base(owner, 1)
        {
            this.owner = owner;
            isDefBuilding = owner.buildingModel.TID.isBuildingDefense();
            // Only defence buildings get a fresh AP, with neutral reductions and the model's
            // attack speed as the starting value.
            if (isDefBuilding)
            {
                ap = new AP();
                ap.damageReductionMult = 0;
                ap.damageMirrorMult = 0;
                ap.confuse = false;
                ap.stealth = 0;
                ap.atkSpeed = owner.buildingModel.AttackSpeed;
            }
        }

        protected override void hpFunc(EntityBuff aps, bool apply)
        {
            // HitpointsMult is a percentage of the model's maximum hit points, and
            // HitpointsBuilding is a flat amount. Both are scaled when the building's class is the
            // buff's preferred target.
            float hpModel = aps.apModel.HitpointsMult / 100f;
            int hpFlat = aps.apModel.HitpointsBuilding;


            if (aps.extraProps.IsPreferedTarget(owner.buildingModel.BuildingClass))
            {
                float preferedTargetMult = aps.extraProps.PreferedTargetMult();
                hpModel *= preferedTargetMult;
                hpFlat = (int)(aps.apModel.HitpointsBuilding * preferedTargetMult);
            }

            // For example, Hitpoints 1000, HitpointsMult 10 and flat 50 give 1000 * 0.1 + 50 = 150
            // healed. A negative total is dealt as damage from the buff's sender, and zero does
            // nothing.
            hpFlat = (int)(owner.buildingModel.Hitpoints * hpModel) + hpFlat;
            if (hpFlat > 0)
                owner.addHitPoints(hpFlat);
            else if (hpFlat < 0)
            {
                owner.takeHitPoints(-hpFlat, aps.senderId);
            }
        }

        protected override void atkSpeedFunc(EntityBuff aps, bool apply)
        {
            if (isDefBuilding && !owner.isDisabled())
            {
                base.atkSpeedFunc(aps, apply);
                // The weapon rate is 1 / atkSpeed, and a tiny denominator stands in when atkSpeed
                // is zero or negative so the division never fails. For example, atkSpeed 0.5 gives
                // 2.
                float atkSpeed = 1 / (ap.atkSpeed <= 0f ? 0.00001f : ap.atkSpeed);
                owner.getWeaponSys().getCurrentWeapon().setRateOfFire(atkSpeed);
            }
        }

        protected override void atkSpeedMultFunc(EntityBuff aps, bool apply)
        {
            if (isDefBuilding)
            {
                // Applying adds one stack's share of the model speed. Removing subtracts that
                // share times (maxCount - curCount). For example, AttackSpeed 1 with a 20% mult
                // adds 0.2, and removing it with maxCount 3 and curCount 0 subtracts 0.6.
                if (apply)
                    ap.atkSpeed += (owner.buildingModel.AttackSpeed * aps.apModel.AttackSpeedMult / 100f);
                else
                    ap.atkSpeed -= owner.buildingModel.AttackSpeed * aps.apModel.AttackSpeedMult / 100f * (aps.maxCount - aps.curCount);

                if (owner.getWeaponSys() != null)
                {
                    owner.getWeaponSys().getCurrentWeapon().setRateOfFire(1 / (ap.atkSpeed <= 0f ? 0.00001f : ap.atkSpeed));
                }
            }
        }
    }
}
