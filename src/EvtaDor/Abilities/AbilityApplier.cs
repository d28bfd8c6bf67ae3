/*
 * Maps the unit model's event hooks to abilities built from named ability models, then fires them
 * as events arrive. An event first passes the ability's attempt counter and, for OnTargetDeath,
 * the model's condition on the dead target's kind. A passing ability is reset, appended as a
 * sub-ability and the applier is made active. process runs the sub-abilities and returns the
 * applier to inactive once none remain. Events arrive either by direct call or through
 * handleMessage as Msg_AbilityEvent.
 */
using System.Collections.Generic;
using EvtaDor.Messages;

namespace EvtaDor.Abilities {
	public class AbilityApplier : AbilityComposite {

		/// <summary>
		/// At most one ability per event, because Dictionary.Add would throw on a second entry for
		/// the same event.
		/// </summary>
		private Dictionary<AbilityEvent, AbilitySimple> abilityOnEvent; 
		
		public AbilityApplier(Unit owner): base(owner, null) {
			this.createSubAbilities();
		}
		
		private void createSubAbilities() {
			// Capacities are only starting sizes; the list and dictionary grow past 2.
			this.subAbilities.Capacity = 2;
			this.abilityOnEvent = new Dictionary<AbilityEvent, AbilitySimple>(2);
			
			//create and append abilities
			this.createAndMatch(AbilityEvent.OnClick, owner.unitModel.OnClick);
			this.createAndMatch(AbilityEvent.OnSpawn, owner.unitModel.OnSpawn);
			this.createAndMatch(AbilityEvent.OnTargetKill, owner.unitModel.OnTargetKill);
			
			this.createAndMatch(AbilityEvent.OnFirstHit, owner.unitModel.OnHitFirst);
			this.createAndMatch(AbilityEvent.OnAfterFirstHitEver, owner.unitModel.OnAfterHitFirstEver);
			this.createAndMatch(AbilityEvent.OnDeath, owner.unitModel.OnDeath );	
			this.createAndMatch(AbilityEvent.OnTargetDeath, owner.unitModel.OnTargetDeath	 );	
			this.createAndMatch(AbilityEvent.OnHit, owner.unitModel.OnHit	 );	
			this.createAndMatch(AbilityEvent.OnAfterHit, owner.unitModel.OnAfterHit	 );	
			this.createAndMatch(AbilityEvent.OnGetHit, owner.unitModel.OnGetHit	 );
                this.createAndMatch(AbilityEvent.OnFirstHitEver, owner.unitModel.OnHitFirstEver);
		}

		private void createAndMatch(AbilityEvent abilityEvent, string abilityId) {
			// A null or empty hook name adds no entry, so abilityEvent ignores that event.
			if(!string.IsNullOrEmpty(abilityId))
				this.abilityOnEvent.Add(abilityEvent, this.createAbility(abilityId)); 
		}


	    private AbilitySimple createAbility(string abilityId) {
		   // Several models under one name become an AbilityGroup whose children are built from
		   // each model in turn; a single match is built directly.
		   AbilityModel[] abModels = BaseModel<AbilityModel>.FindByNameAll(abilityId);
		   AbilitySimple ab;
		   if(abModels.Length == 1) {
			ab = AbilityMaster.createAbility(owner, abModels[0]);
		   }else {
			ab = new AbilityGroup(owner, abModels[0]);
				for(int i=0;i<abModels.Length;i++) {
					AbilitySimple newAb = AbilityMaster.createAbility(owner, abModels[i]);
					ab.addSubability(newAb);
				}
		   }
		   return ab;
	    }
		 
		public void abilityEvent(AbilityEvent eventType, BattleMapGameEntity extraInfo = null) {
			AbilitySimple triggeredAbility;
			if(abilityOnEvent.TryGetValue(eventType, out triggeredAbility)) {
				// attempToApply advances the counter before any later check, so a call rejected by
				// the OnTargetDeath condition still counts as an attempt.
				if(!triggeredAbility.attempToApply()) {
					return;
				}

				if(eventType == AbilityEvent.OnTargetDeath ) {
					// OnTargetDeath needs the dead entity in extraInfo; its TID chooses "Unit" or
					// "Building" as the text passed to meetsCondition.
					ICommonModel targetModel = extraInfo.getCommonModel();
					string targetType = targetModel.getTID().isUnit() ? "Unit" : "Building";
					if(!triggeredAbility.getAbilityModel().meetsCondition(targetType)) {
						return ;
					}
				}
                
                if(eventType == AbilityEvent.OnClick) {
                    Locator.getEffectSys().playEffect(
                        owner.unitModel.OnClickEffect,
                        new EffectArgs { { EffKey.owner_id, owner.getID() } }, false);
                    owner.animSys.setAnim("ability", owner.orientation, 0);
                }
                
				// init resets the ability (and any children) to inactive, so it activates again on
				// its next process call.
				triggeredAbility.init();
				this.addSubability(triggeredAbility);
				this.activate();

				// Only OnHit and OnFirstHit run a process step here; other events wait for the
				// next external process call.
				bool immidiatelyApply = eventType == AbilityEvent.OnHit || eventType == AbilityEvent.OnFirstHit;

				if(immidiatelyApply) {
					this.process();
				}
			}
		}
		
		public override bool handleMessage(Telegram msg) {
			// The front sub-ability sees the message first; the event id travels in extraInfo as a
			// boxed byte and is cast back to AbilityEvent.
			if(!base.handleMessage(msg)) {
				if(msg.msg == MessageType.Msg_AbilityEvent) {
					abilityEvent((AbilityEvent)(byte)msg.extraInfo);
					return true;
				}
			}
			
			return false;
		}
		
		public override void activate() {
			this.status = AbilityStatus.active;
		}
		
		public override AbilityStatus process() {
			if(this.status == AbilityStatus.active) {
                // processSubabilities drops finished children and reports completed once the list
                // is empty, which sends the applier back to inactive.
                var status = processSubabilities();
                if(status == AbilityStatus.completed || status == AbilityStatus.failed) {
                    this.status = AbilityStatus.inactive;                                                 
                }
			}
			
			
			return this.status;
		}
		
		public override void terminate() {
			this.status = AbilityStatus.terminated;
		}
	}
}
