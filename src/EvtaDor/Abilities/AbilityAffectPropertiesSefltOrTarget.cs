/*
 * Wraps exactly one child that applies an affect-properties model, found by the name in the
 * ability model. A radius of 0 picks the target or self variant, and any other radius picks the
 * area variant. process runs the child without removing it, and terminate stops it.
 */
namespace EvtaDor.Abilities {
	public class AbilityAffectPropertiesSefltOrTarget: AbilityComposite {

		private AffectPropertiesModel apModel;
		
		private AbilitySimple abs;
		
		public AbilityAffectPropertiesSefltOrTarget(Unit owner, AbilityModel abModel) : base(owner, abModel) {
			apModel = BaseModel<AffectPropertiesModel>.FindByName( abilityModel.AffectProperties);
            if(abModel.Radius == 0) {
				this.abs = new AbilityAffectPropertiesTarget(owner, abModel, apModel);
            }else {
                this.abs = new AbilityAffectPropertiesArea(owner, abModel, apModel);
			}
            addSubability(this.abs); 
		}
		
		public override void activate() {
			this.status = AbilityStatus.active;
		}
		
		public override AbilityStatus process() {
			activateIfInactive();
		    // Returns completed once the child has completed, failed or been terminated, and
		    // active otherwise.
		    return processSubabilitiesWithoutRemoving();
		}
		
		public override void terminate() {            
            terminateAllSubabilities(); 
			this.status = AbilityStatus.terminated;
		}
	}
}
