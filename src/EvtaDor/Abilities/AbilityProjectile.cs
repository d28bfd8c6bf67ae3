/*
 * Looks up its projectile model by name when built; activate changes nothing, so status stays
 * inactive and each process call runs activate again until terminate is called.
 */
using UnityEngine;


namespace EvtaDor.Abilities {
    public class AbilityProjectile : AbilitySimple {

        private ProjectileModel projModel;
        private AbilityWeapon abWeapon;

        public AbilityProjectile(Unit owner, AbilityModel abModel) : base(owner, abModel) {
            projModel = BaseModel<ProjectileModel>.FindByName( abModel.Projectile);
        }

        public override void activate() {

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
