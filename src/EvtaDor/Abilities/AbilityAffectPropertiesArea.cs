/*
 * Attaches a circular game trigger to the owner or to its current target and sends a new
 * affect-properties buff message to each entity the trigger fires on. activate picks the entity,
 * builds and registers the trigger, hooks its callbacks and plays the start and apply effects.
 * process then keeps the trigger region centred on a moving entity while AttachToParent is set, or
 * completes at once when it is not. The trigger's removal callback completes the ability, and
 * terminate plays the end effect.
 */
using UnityEngine;

namespace EvtaDor.Abilities {
	public class AbilityAffectPropertiesArea: AbilitySimple {
		
		private GameTrigger gameTrigger;
		private GameTriggerRegionTileCircle triggerRegionCircle;
		private AffectPropertiesModel apModel;
		/// <summary>
		/// Cell of the attached entity when the region was last placed; process compares it each
		/// call so the region is only reset after the entity changes cell.
		/// </summary>
		private Point lastCell;
		
		private BattleMapGameEntity attachToEntity;
		
		
		public AbilityAffectPropertiesArea(Unit owner, AbilityModel abModel, AffectPropertiesModel apModel): base(owner, abModel) {
			this.apModel = apModel;
		}
		
		public override void activate() {
			// Self attaches to the owner; otherwise a target must exist at activation, else the
			// ability fails before any trigger is made, leaving gameTrigger null.
			if(this.abilityModel.Self ) {
				attachToEntity = this.owner;
			}else {
				if (this.owner.getTargetSys().isTargetPresent()) {
					attachToEntity = this.owner.getTargetSys().getTarget();
				}else {
					this.status = AbilityStatus.failed;
					return ;
				}
			}
				
			GameTrigger.TriggerInfo info = this.abilityModel.TriggerInfo();
			// The trigger starts as a 1x1 circular region on the entity's cell; process later
			// resizes it through triggerRegionCircle.set with the model radius.
			gameTrigger = owner.battleMap.map.getTriggerFactory().createGameTrigger( info,
			                                                                        attachToEntity.cell, 
			                                                                        1, 1,
			                                                                        GameTriggerRegion.Shape.Circular);
			
			// Callbacks are hooked before the trigger is registered with the map.
			gameTrigger.OnTrigger += this.onTriggerHandler;
			gameTrigger.OnRemoveTrigger += this.onRemoveTrigger;
			
			lastCell = attachToEntity.cell;
			
			triggerRegionCircle = (GameTriggerRegionTileCircle)gameTrigger.getGameTriggerRegion();
			
			owner.battleMap.map.registerGameTrigger( gameTrigger );

			Vector2 center = owner.getBlockingCenter();

			var argsEff = new EffectArgs
			{
				{ EffKey.origin_x, center.x },
				{ EffKey.origin_y, center.y },
				{ EffKey.radius,  this.abilityModel.Radius  },
				{ EffKey.duration, abilityModel.DurationActive }
			};
            
            if(abilityModel.AttachToParent) {
                argsEff.Add(EffKey.attach_to_parent, owner.getID());
            }

			Locator.getEffectSys().playEffect(abilityModel.StartEffect, argsEff, false);

			// When there is no active duration but a buff time, the apply effect gets BuffTime as
			// its duration: with DurationActive 0 and BuffTime 5, the start effect is played with
			// 0 and the apply effect with 5.
			if(abilityModel.DurationActive == 0 && abilityModel.BuffTime > 0) {
				argsEff[EffKey.duration] = abilityModel.BuffTime;
			}
			
			Locator.getEffectSys().playEffect(abilityModel.ApplyEffect, argsEff, false);

			this.status = AbilityStatus.active;
		}
		
		public override AbilityStatus process() {
			activateIfInactive();

			if( this.status == AbilityStatus.active ) {
				if(abilityModel.AttachToParent) {
                    // Following a target lasts only while it stays targetable; once it is not, the
                    // trigger is marked for removal and the ability fails.
                    if (abilityModel.Self || (!abilityModel.Self && attachToEntity.isTargetable(false))) {
                        if (attachToEntity.cell.x != lastCell.x || attachToEntity.cell.y != lastCell.y) {
                            // The region is recentred on the blocking centre cell, using the
                            // entity's width and height and the model radius.
                            this.triggerRegionCircle.set(attachToEntity.getBlockingCenterCell(),
                                                         attachToEntity.width, attachToEntity.height, 0, this.abilityModel.Radius);

                            lastCell = attachToEntity.cell;
                        }
                    } else {
                        gameTrigger.setToBeRemovedFromGame();
                        this.status = AbilityStatus.failed;
                    }
				}else {
					// Without AttachToParent the ability completes on its first active process
					// call.
					this.status = AbilityStatus.completed;
				}
			}
			return this.status;
		}
		
		public override void terminate() {
			// Only an active ability is sure to hold a live trigger, because a failed activation
			// never created one and the failure path in process has already marked it for removal.
			if(this.status == AbilityStatus.active) {
				gameTrigger.setToBeRemovedFromGame();
			}
			this.status = AbilityStatus.terminated;

			Vector2 center = owner.getBlockingCenter();

			Locator.getEffectSys().playEffect(abilityModel.EndEffect, new EffectArgs{
				{ EffKey.origin_x, center.x },
				{ EffKey.origin_y, center.y },
				{ EffKey.radius,  this.abilityModel.Radius  },
				{ EffKey.duration, abilityModel.DurationActive }
			}, false);
		}
		
	/// <summary>
	/// Called by the trigger when it is removed; completing here lets a parent composite drop this
	/// ability.
	/// </summary>
	private void onRemoveTrigger(){
			this.status = AbilityStatus.completed;
		}
	
		/// <summary>
		/// Each fired entity gets a message addressed to its own ID, carrying both models and that
		/// same ID in the EntityBuff.
		/// </summary>
		private void onTriggerHandler(BattleMapGameEntity mapGameEntity) {
		   SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0,
			   mapGameEntity.getID(), EvtaDor.Messages.MessageType.Msg_NewAffectProperties,
		   new EntityBuff(apModel, abilityModel, mapGameEntity.getID()));
		}
	}
}
