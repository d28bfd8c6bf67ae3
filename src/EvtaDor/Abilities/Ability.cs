/*
 * Generic ability that logs an error naming its model when built and does no work: the first
 * process call runs activate, which marks it completed, so it finishes on that same call.
 */
using UnityEngine;


namespace EvtaDor.Abilities {
    public class Ability : AbilitySimple {
        public Ability(Unit owner, AbilityModel abModel) : base(owner, abModel) {
            Debug.LogError("Ability " + abModel.Name + " still is not implemented"); 
        }

        public override void activate() {
            this.status = AbilityStatus.completed;
        }

        public override AbilityStatus process() {
            this.activateIfInactive();
            return this.status;
        }

        public override void terminate() {
            this.status = AbilityStatus.terminated;
        }
    }
}
