/*
 * One-shot ability that sends a new affect-properties message to the owner (Self) or to the
 * owner's current target, plays the apply effect and completes inside activate. When neither
 * applies it fails without playing any effect.
 */
namespace EvtaDor.Abilities {
	public class AbilityAffectPropertiesTarget: AbilitySimple {
		
		private GameTrigger gameTrigger;
		
		private AffectPropertiesModel apModel;
		
		public AbilityAffectPropertiesTarget(Unit owner, AbilityModel abModel, AffectPropertiesModel apModel) : base(owner, abModel) {
			this.apModel = apModel;
		}
		
		public override void activate() {
			if(this.abilityModel.Self ) {
                SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0,
                    owner.getID(), EvtaDor.Messages.MessageType.Msg_NewAffectProperties,
                    new EntityBuff(apModel, abilityModel, owner.getID()));
			} else if (owner.getTargetSys().isTargetPresent()) {
				  // The message goes to the target, but the EntityBuff is built with the owner's
				  // ID, as in the Self case.
				  SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0,
				    owner.getTargetSys().getTarget().getID(), EvtaDor.Messages.MessageType.Msg_NewAffectProperties,
				    new EntityBuff(apModel, abilityModel, owner.getID()));
			}else {
				this.status = AbilityStatus.failed;
				return ;
			}

			// The apply effect is played with null arguments.
			Locator.getEffectSys().playEffect(abilityModel.ApplyEffect, null, false);
			this.status = AbilityStatus.completed;
		}
		
		public override AbilityStatus process() {
			activateIfInactive();
			return this.status;
		}
		
		public override void terminate() {
			this.status = AbilityStatus.terminated;
		}
	}
}
