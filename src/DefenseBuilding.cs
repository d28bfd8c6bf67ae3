/*
 * Turns a building into a defense that senses, targets and shoots at attacking units through a
 * state machine, and tears that machinery down and rebuilds it around upgrades, death and
 * destruction. init registers upgrade and selection listeners and then calls initDefense, which
 * builds the range behavior, sensor memory, targeting system, two frame regulators, a projectile
 * weapon and the state machine, and picks a starting state. The state machine is stepped by
 * ITask.Execute or myUpdate; its states call detectUnits, targetUnits and attackUnit. The
 * defenseActive flag separates the built and torn-down phases, since desactivateDefense nulls the
 * subsystems. Booster towers raise the fire rate, and SaveState and AssertState record the name
 * and current state for replay.
 */
using UnityEngine;
using System.Collections.Generic;
using Prot2D.MemStream;
using Prot2D.Replay;

using Cocos2D;
using EvtaDor.Framework.Scheduler;
using EvtaDor.Messages;
using EvtaDor.Effects;
using Daldevo.CompactVersion;

public class DefenseBuilding : Building, ITMemoryStream, ITask
{
	/// <summary>
	/// Range indicators, not numbers: setSelected shows or hides them with the selection, and a
	/// null field just means no indicator is drawn.
	/// </summary>
	protected VillageObjectRange maxRange = null;
	protected VillageObjectRange minRange = null;

	/// <summary>
	/// Both regulators are rebuilt in initDefense and gate how often detectUnits and targetUnits do
	/// work; handleMessage sets them ready to force an immediate re-scan after losing a target.
	/// </summary>
	protected Regulator targetSelectionRegulator;
	protected Regulator visionUpdateRegulator;
	
	protected BuildingSensorMemory          sensoryMem;
    protected BuildingTargetingSystem       targSys;
    protected WeaponSystem                  weaponSys;
    protected DefenseBuildingStateMachine   stateMachine;
    protected CombatRangeBehavior           combatRangeBehavior;

    /// <summary>
    /// True between initDefense and desactivateDefense; while false, the subsystem fields below are
    /// null and both methods return without acting, so repeated calls are harmless.
    /// </summary>
    protected bool defenseActive = false;
	private int scheduleId;
	protected bool readyForBattle = false;
	/// <summary>
	/// Counts attack item spawn events, compared against NumDeploysToActivate in
	/// OnAtkItemEventHandler.
	/// </summary>
	protected int deployCount = 0;

	/// <summary>
	/// Created on the first boost call and kept in insertion order; each entry adds its own
	/// BoosterTowerInc percentage to the fire rate.
	/// </summary>
	protected LinkedList<DefenseBuilding> boosterBuildings = null;
    /*
     * Tasks execution 
     * */
    void ITask.Execute(int id, long time, System.Object arg)
    {
        // Steps with a fixed 0.016 seconds, about one frame at 60 Hz, ignoring the scheduled time
        // and argument.
        stateMachine.update(0.016f);
    }
	public override void onGUI()
	{
		base.onGUI();
		if ( stateMachine != null )
		{
			// The state text is drawn 15 pixels off the screen position of the building center,
			// and only while enabled with the debug flag on.
			Vector3 screenPos = Camera.main.WorldToScreenPoint( getCenter() );
			Vector2 pos = screenPos;
			pos.y += 15.0f;
			if ( !isDisabled() && DebugConstants.Instance.drawBuildingStateText)
				stateMachine.renderAtPos( ref pos );
		}
	}
    public override bool init(BattleMap world, BuildingModel buildingModel, Player p, Point cell, int id, bool readyForBattle)
    {
        // initDefense reads buildingModel and battleMap, so it runs after base.init.
        bool ret = base.init(world, buildingModel, p, cell, id, readyForBattle);

        getListenersInterface().addStartUpgradeListener( new BuildingControllerListeners.StartUpgradeListener( startUpgrade ) );
        getListenersInterface().addFinishUpgradeListener( new BuildingControllerListeners.FinishUpgradeListener( finishUpgrade ) );

		// The selection listener is added only in village, scout or attack scenes; destroy repeats
		// the same check when removing it.
		if ( SceneManager.Instance.isVillage() || SceneManager.Instance.isScout() || SceneManager.Instance.isAttack())
			getListenersInterface().addSelectedListener( new BuildingControllerListeners.SelectedListener( setSelected ), 1 );

		// Must be stored before initDefense, which uses it to choose the starting state.
		this.readyForBattle = readyForBattle;

        initDefense();
        return ret;
    }
	public VillageObjectRange MaxRange { get { return maxRange; } set { maxRange = value; } }
	public VillageObjectRange MinRange { get { return minRange; } set { minRange = value; } }

	virtual protected bool setSelected( bool selected )
	{
		// The child named Sprite carries the selection animation; its local position is saved
		// before the bobbing, scaling and light-dark actions are added.
		var tform = base.transform.Search( "Sprite" );
		var sr = tform.GetComponent<SpriteRenderer>();
		if ( selected )
		{
			var upDown = ActionAnimLibrary.selectUpDownAction();
			var lightDark = ActionAnimLibrary.selectLightDarkAction();
			var scaleUpDownAction = ActionAnimLibrary.selectScaleUpDownAction();

			_originalLocalPos = tform.localPosition;

			addActionTo( sr, upDown, scaleUpDownAction, lightDark );
		}
		else
		{
			removeActionFrom( sr );
		}

		// Range indicators follow the selection; the method returns true in every case.
		if ( maxRange != null )
		{
			if ( selected )
				maxRange.Show();
			else
				maxRange.Hide();
		}

		if ( minRange != null )
		{
			if ( selected )
				minRange.Show();
			else
				minRange.Hide();
		}

		return true;
	}

    protected virtual void onEndBattleHandler()
    {
        // At battle end the building is forced inactive so its states stop sensing and shooting.
        this.stateMachine.setCurrentState(InactiveState.Instance);

    }

    private void OnBuildingAttackFinishHandler()
    {
		animSys.setAnim( "attack_cool_down" , 0 );
    }

    protected void startUpgrade()
    {
        desactivateDefense();
    }
	protected virtual void finishUpgrade( bool ok )
	{
	    // The ok flag is not consulted, so the defense is rebuilt from the current model either
	    // way.
	    initDefense();
	}
	public virtual void initDefense()
	{
		if (!defenseActive)
		{
			defenseActive = true;

			// These locals shadow the indicator fields of the same names and hold the model's
			// attack ranges.
			int minRange = buildingModel.MinAttackRange;
			int maxRange = buildingModel.AttackRange;

			float fireRate = buildingModel.AttackSpeed;
			combatRangeBehavior = new ArcherCombatRange(battleMap, string.Empty, maxRange, maxRange, minRange);
			sensoryMem = new BuildingSensorMemory(this, combatRangeBehavior);
			targSys = new BuildingTargetingSystem(this);
			targetSelectionRegulator = new Regulator(0, Regulator.RegulatorType.REGULATOR_FRAME, true);
			visionUpdateRegulator = new Regulator(0, Regulator.RegulatorType.REGULATOR_FRAME, true);
			
			// The weapon gets 1 / fireRate as its rate of fire, the time between shots:
			// AttackSpeed 2 gives 0.5.
			var projectile_shoot = new WeaponProjectile(this,
															BaseModel<ProjectileModel>.FindByName(buildingModel.Projectile ),
															buildingModel.Damage,
															buildingModel.Damage2,
															buildingModel.Damage3,
															1 / fireRate,
															false);
			
			weaponSys = new WeaponSystem(this, 0, 1, 0, projectile_shoot);
			
			stateMachine = new DefenseBuildingStateMachine(this);
			// Not ready gives Inactive; ready with DamageOnDestroy or a deploy threshold also
			// gives Inactive until triggered; otherwise the building starts detecting units right
			// away.
			if ( readyForBattle)
			{
				if(buildingModel.DamageOnDestroy || buildingModel.NumDeploysToActivate > 0)
					this.stateMachine.setCurrentState(InactiveState.Instance);//Inactive till a bomb explodes
				else	
					this.stateMachine.setCurrentState(DetectUnitsDefenseBuildingState.Instance);

				// Subscribed only in the ready branch; desactivateDefense removes it
				// unconditionally, which is harmless because removing an unsubscribed delegate
				// does nothing.
				battleMap.getAttackManager().getBattleController().OnEndBattle += onEndBattleHandler;//this function call the inactiveState

				if (buildingModel.NumDeploysToActivate > 0)
				{
					// Attack item events are hooked only when the battle map scene loaded event
					// fires, and the handler unsubscribes itself so it runs once.
					SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += SceneManager_Instance_OnBattleMapSceneWasLoaded;
				}
			}
			else
				this.stateMachine.setCurrentState(InactiveState.Instance);
		}
	}
    protected virtual void desactivateDefense()
    {
		if ( defenseActive )
		{
			defenseActive = false;

			// Sensor memory and targeting are finalized before their fields are nulled, and the
			// building leaves the player's defense building list.
			sensoryMem.finalize();
			targSys.finalize();
			if ( battleMap.getAttackManager() != null )
				battleMap.getAttackManager().getBattleController().OnEndBattle -= onEndBattleHandler;
			player.getEntitties().removeDefenseBuilding( this );

			targetSelectionRegulator = null;
			visionUpdateRegulator = null;
			sensoryMem = null;
			targSys.clearTarget();
			targSys.clearListeners();
			targSys = null;
			if ( weaponSys != null )
			{
				weaponSys.dispose();
				weaponSys = null;
			}
			stateMachine = null;
			combatRangeBehavior = null;

			// Breaks the links with every tower currently boosting this one.
			unBoostAll();
			
			// Unhooks the spawn handler only when deploy activation is configured and the whole
			// controller chain exists; a new delegate removes the old one because delegates
			// compare by target and method.
			if(this.buildingModel.NumDeploysToActivate > 0 && battleMap.getAttackManager() != null &&
			   battleMap.getAttackManager().getBattleController() != null && battleMap.getAttackManager().getBattleController().getAttackItems() != null)
			{
				var atkItemsList = battleMap.getAttackManager().getBattleController().getAttackItems().getItems();
			  
				for (int i = 0; i < atkItemsList.Count; i++ )
				{
					atkItemsList[i].OnAtkItemEvent -= new AttackItem.AtkItemEvent( OnAtkItemEventHandler );
				}
			}
		}
    }

    private void SceneManager_Instance_OnBattleMapSceneWasLoaded(GameScene newScene)
    {
        // Unsubscribing first makes this a one-shot handler even if the event fires again.
        SceneManager.Instance.OnBattleMapSceneWasLoaded -= SceneManager_Instance_OnBattleMapSceneWasLoaded;

		var atkItemsList = battleMap.getAttackManager().getBattleController().getAttackItems().getItems();
		for (int i = 0; i < atkItemsList.Count; i++ )
		{
			atkItemsList[i].OnAtkItemEvent += new AttackItem.AtkItemEvent( OnAtkItemEventHandler );
		}
    }

	protected virtual void OnAtkItemEventHandler( AttackItem item, WLEventType eventType )
	{
		// Spawns count only while active, and the equality test fires once: with
		// NumDeploysToActivate 3, the third spawn switches to detecting and later spawns push the
		// count past 3 without switching again.
		if (this.defenseActive)
		{
			if(eventType == WLEventType.Spawn)
			{
				this.deployCount++;
				if(this.deployCount == this.buildingModel.NumDeploysToActivate)
				{
					stateMachine.setCurrentState(DetectUnitsDefenseBuildingState.Instance);
				}
			}
		}
	}

    public void myUpdate( float dt )
    {
        // Like detectUnits, targetUnits and attackUnit, this must only be called while the defense
        // is active, since the fields it uses are null after desactivateDefense.
        stateMachine.update( dt );
    }
    public int getAttackRange()
    {
        return buildingModel.AttackRange;
    }

    public override TargetingSystem getTargetSys()
    {
        return targSys;
    }
    
    public override WeaponSystem getWeaponSys()
    {
        return weaponSys;
    }

    public override SensorMemory getSensorMem()
    {
        return sensoryMem;
    }

    public void detectUnits()
    {
        if( visionUpdateRegulator.isReady() )
            sensoryMem.updateVision();
    }

    public void targetUnits()
    {
        if (targetSelectionRegulator.isReady() )
        {
            targSys.update();
        }
    }
    public override void resetRegulators()
    {
        base.resetRegulators();
        // Regulators exist only while active, so they are reset only then.
        if ( defenseActive )
        {
            targetSelectionRegulator.reset();
            visionUpdateRegulator.reset();

        }
    }

    public void attackUnit()
    {
        weaponSys.takeAimAndShoot();
    }

    public DefenseBuildingStateMachine FSM { get { return stateMachine; } }

    public override void render()
    {
        base.render();

        if ( DebugConstants.Instance.drawBuildingsAttackRange)
        {
            // The debug radius is the attack range plus half the building width, measured from the
            // blocking center.
            Vector2 size = TileUtils.elipseRadius(buildingModel.AttackRange + buildingModel.BuildingW / 2);
            DebugUtils.drawElipse( getBlockingCenter(), size.x, size.y, Color.red, 30, 0, false, true );
        }

        if ( weaponSys != null )
        {
            weaponSys.render();
        }
    }
    public override bool handleMessage( Telegram msg )
    {
        bool ret = false;

        // Disabled buildings handle no message and return false; an inactive defense defers to the
        // base, and otherwise the state machine gets the first chance.
        if( !isDisabled())
        {
            if (!defenseActive) return base.handleMessage(msg);
            ret = FSM.handleMessage(msg);

            if ( !ret )
            {
                switch ( msg.msg )
                {
                    // If the killer is the current target it is dropped and both regulators are
                    // set ready, so the next update re-scans at once; the message counts as
                    // handled either way.
                    case MessageType.Msg_YouKillMe:
                    {
                        BattleMapGameEntity target = targSys.getTarget();
                        if ( target != null && msg.sender == target.getID() )
                        {
                            targSys.clearTarget();
                            visionUpdateRegulator.setReady();
                            targetSelectionRegulator.setReady();
                        }
                    }
                    return true;
                    case MessageType.Msg_UnitRemoved:
                    {
						// Compared by reference with the current target; extraInfo must hold a
						// BattleMapGameEntity or the cast throws.
						BattleMapGameEntity target = (BattleMapGameEntity)msg.extraInfo;
                        if ( target == targSys.getTarget() )
                        {
                            targSys.clearTarget();
                            visionUpdateRegulator.setReady();
                            targetSelectionRegulator.setReady();
                        }
                    }
                    return true;
                    case MessageType.Msg_Sleep:
                    {
                        // Army camps and the PvE defense army ignore sleep; others freeze for the
                        // duration in extraInfo, which must be a boxed float.
                        if (buildingModel.TID != TID.TID_BUILDING_ARMY_CAMP && buildingModel.TID != TID.TID_BUILDING_PVE_DEFENSE_ARMY)
                        {
                            stateMachine.changeState(new FreezeDefenseBuildingState((float)msg.extraInfo));
                        }
                    }
                    return true;
                    case MessageType.Msg_IveBeenTransformed:
                    {
                        // When the current target turns into a new entity, targeting moves to the
                        // replacement.
                        BattleMapGameEntity newBM = (BattleMapGameEntity)msg.extraInfo;
						BattleMapGameEntity target = targSys.getTarget();
                        int sender = msg.sender;
                        if ( (target != null ) && ( target.getID() == sender ) )
                        {
                            targSys.setTarget(newBM);
                        }
                    }
                    return true;
                    default:
                        return base.handleMessage(msg);
                }
            }
        }
        return ret;
    }

    protected override void takeHitPoints( int val, int senderId )
    {
        // The hitPoints check stops an already dead building from dying twice; teardown runs only
        // on the hit that takes it to zero while active.
        if ( hitPoints > 0 )//Check for deadmarked
        {
            base.takeHitPoints( val, senderId );
            if ( hitPoints <= 0 && defenseActive )
            {
                if(this.buildingModel.DamageOnDestroy)
                {
                    GameTrigger.TriggerInfo triggerinfoAux = this.buildingModel.TriggerInfo();
                    // The area damage uses the model's trigger info, the building's cells and its
                    // Damage value, and the effect radius is the trigger's radiusMax.
                    var aoe = new AOE(triggerinfoAux,cell, cellsCollW, cellsCollH, id,
                                            MessageType.Msg_TakeHitPoints, this.buildingModel.Damage);
					Vector2 pos = getCenter();
					var args = new EffectArgs {
						{ EffKey.origin_x, pos.x },
						{ EffKey.origin_y, pos.y },
						{ EffKey.radius, triggerinfoAux.radiusMax },
						{ EffKey.duration, 0.2f },
					};
					Locator.getEffectSys().playEffect( buildingModel.DestroyEffect, args );
                    // Set before desactivateDefense, which nulls the state machine.
                    this.stateMachine.setCurrentState(InactiveState.Instance);
                }

                desactivateDefense();
            }
        }
    }

	public override void destroy()
	{
		base.destroy();

	    getListenersInterface().removeStartUpgradeListener( new BuildingControllerListeners.StartUpgradeListener( startUpgrade ) );
	    getListenersInterface().removeFinishUpgradeListener( new BuildingControllerListeners.FinishUpgradeListener( finishUpgrade ) );
		if ( SceneManager.Instance.isVillage() || SceneManager.Instance.isScout() || SceneManager.Instance.isAttack() )
			getListenersInterface().removeSelectedListener( new BuildingControllerListeners.SelectedListener( setSelected ) );

		// Teardown runs only if still active, so a building that died first is not torn down
		// twice.
		if ( defenseActive )
			desactivateDefense();
	}
//  BOOSTER TOWER STUFF
	public void boost( DefenseBuilding boosterTower )
	{
		if ( boosterBuildings == null )
			boosterBuildings = new LinkedList<DefenseBuilding>();

		boosterBuildings.AddLast( boosterTower );
		selectNextBoosterIfAny();
	}

	private void selectNextBoosterIfAny()
	{
		if ( defenseActive )
		{
			// The fire rate is the base plus each booster's percentage of it: AttackSpeed 2 with
			// two 25 percent boosters gives 2 + 0.5 + 0.5 = 3, a rate of fire of about 0.333; with
			// no boosters the base 1 / AttackSpeed is restored.
			float fireRate = buildingModel.AttackSpeed;
			if ( boosterBuildings.Count > 0 )
			{
				for ( LinkedListNode<DefenseBuilding> current = boosterBuildings.First; current != null; current = current.Next )
					fireRate += buildingModel.AttackSpeed * current.Value.buildingModel.BoosterTowerInc / 100.0f;
				setSubStateActive( true, SubState.boosted );
				spriteActionTool.addAction( ActionFlags.boosted, readyForBattle, 0, Vector2.zero );
			}
			weaponSys.getCurrentWeapon().setRateOfFire( 1 / fireRate );
		}
	}

	virtual public bool unBoost( DefenseBuilding defBuilding )
	{
		// Removes the first matching entry, clears the boosted look, then recomputes, which
		// restores that look if other boosters remain.
		if ( boosterBuildings.Remove( defBuilding ))
		{
			setSubStateActive( false, SubState.boosted );
			spriteActionTool.finishAction( ActionFlags.boosted );
			selectNextBoosterIfAny();

			return true;
		}
		return false;
	}

	virtual public void unBoostAll()
	{
		if ( boosterBuildings != null )
		{
			// Each enabled booster is asked to drop this building from its own list, so iterating
			// this list is not disturbed; the list is then cleared without recomputing the fire
			// rate.
			for ( LinkedListNode<DefenseBuilding> entry = boosterBuildings.First; entry != null; entry = entry.Next)
			{
				if ( !entry.Value.isDisabled() )
					entry.Value.unBoost( this );
			}
        
			boosterBuildings.Clear();
	    }
	}

	/// <summary>
	/// Set while a dragged unit this defense can hit is highlighting it, and cleared on
	/// DragPauseOff.
	/// </summary>
	private bool strongAgainstUnit = false;
	override public void HandleOnGlobalAttackStateChanged( GlobalAttackState item, WLEventType eventType )
	{
		base.HandleOnGlobalAttackStateChanged( item, eventType );

		if ( defenseActive )
		{
			switch ( eventType )
			{
				case WLEventType.DragPauseOn:
				{
					// A repeated DragPauseOn while already highlighted is ignored, so the actions
					// are not stacked.
					if ( strongAgainstUnit )
						return;

					if ( item.AttackItem.IsUnitItem() ) // only against units !!
					{
						var unitModel = (UnitModel)item.AttackItem.getModel();

						// Strong means the building can hit the unit: an air-targeting defense and
						// a flying unit, or a ground-targeting one and a walking unit.
						strongAgainstUnit = (buildingModel.AirTargets && unitModel.IsFlying) || (buildingModel.GroundTargets && !unitModel.IsFlying);
						if ( strongAgainstUnit )
						{
							var rotation = ActionAnimLibrary.rotateRightLeftForEver();
							rotation.Tag = kRotationActionTag;
							CCActionManager.Instance.AddAction( rotation, animSys.getTransform(), false );

							var color = Color.Lerp( Color.white, Color.red, 0.5f );

							var blinkRedAction = ActionAnimLibrary.selectLightDarkColorAction( color, Color.white );
							blinkRedAction.Tag = kColorActionTag;
							CCActionManager.Instance.AddAction( blinkRedAction, animSys.getSpriteRenderer(), false );

							var scaleAction = ActionAnimLibrary.selectScaleUpDownActionForEver();
							scaleAction.Tag = kScaleActionTag;
							CCActionManager.Instance.AddAction( scaleAction, animSys.getTransform(), false );

							// The local scale read here is the one restored on DragPauseOff.
							scale = animSys.getTransform().transform.localScale;
						}
					}
				}
				break;

				case WLEventType.DragPauseOff:
				{
					if ( strongAgainstUnit )
					{
						// Each tagged action is removed and its property reset: color to white,
						// rotation to zero, scale to the saved value.
						CCActionManager.Instance.RemoveActionByTag( kColorActionTag, animSys.getSpriteRenderer() );
						animSys.getSpriteRenderer().setColor( Color.white );

						CCActionManager.Instance.RemoveActionByTag( kRotationActionTag, animSys.getTransform() );
						animSys.getTransform().rotation = Quaternion.Euler( Vector3.zero );

						CCActionManager.Instance.RemoveActionByTag( kScaleActionTag, animSys.getTransform() );
						animSys.getTransform().localScale = scale;

						strongAgainstUnit = false;
					}
				}
				break;
			}
		}
	}

	public void SaveState( TMemoryStream memStream )
	{
		// Writes the name and then the state name; AssertState checks the same two values in the
		// same order, while RestoreState reads nothing.
		memStream.WriteString( buildingModel.Name );
		memStream.WriteString( stateMachine.getCurrentState().ToString() );
	}

	public void RestoreState( TMemoryStream memStream )
	{
	}

	public void AssertState( TMemoryStream memStream )
	{
		memStream.LogAssertValue( buildingModel.Name, "DefenseBuilding::name", MediaReplay.sb );
		memStream.LogAssertValue( stateMachine.getCurrentState().ToString(), "DefenseBuilding::state", MediaReplay.sb );
	}

	public bool isDefenseActive()
	{
		return defenseActive;
	}
}
