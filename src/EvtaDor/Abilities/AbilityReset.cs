/*
 * On activation, sends the owner a reset-affect-properties message holding the AffectProperties
 * name of the ability model named by AbilityClassTarget, then completes.
 */
namespace EvtaDor.Abilities {
    public class AbilityReset : AbilityComposite {
        private AbilityModel abilityToReset;

        public AbilityReset(Unit owner, AbilityModel abModel) : base(owner, abModel) {
            // The target model is looked up once, at construction.
            abilityToReset = BaseModel<AbilityModel>.FindByName(abilityModel.AbilityClassTarget);
        }

        
        public override void activate() {
			SingletonMono<MessageDispatcher>.Instance.DispatchMsg(0, 0,
		                                              owner.getID(), EvtaDor.Messages.MessageType.Msg_ResetAffectProperties,
		                                               abilityToReset.AffectProperties);
			this.status = AbilityStatus.completed;
		}

        public override AbilityStatus process() {
            activateIfInactive();
            // With no children added, the helper returns completed.
            return processSubabilitiesWithoutRemoving();
        }


        public override void terminate() {
            this.status = AbilityStatus.terminated;
        }
	}
}
