/*
 * Static factory that chooses an ability component from the first non-empty model field, checked
 * in the order Projectile, SpawnUnit, AffectProperties, AbilityClass. A model with none of these
 * fields set gets null.
 */
using System;

using UnityEngine;

namespace EvtaDor.Abilities {
	public class AbilityMaster {
		public AbilityMaster() {
		
		}

		public static AbilityComponent CreateAbility( AbilityModel abModel, AbilityBase abilityBase ) {
			AbilityComponent ability = null;
			
			if(!string.IsNullOrEmpty(abModel.Projectile)) {
				ability = new AbilityProjectileComp(abModel, abilityBase);
			}else if(!string.IsNullOrEmpty(abModel.SpawnUnit)) {
				ability = new AbilityUnitSpawnComp(abModel, abilityBase);
			}else if(!string.IsNullOrEmpty(abModel.AffectProperties)) {
				// A single-target component needs Self, Target or Childs together with radius 0;
				// any nonzero radius gives the multiple variant, so Target with Radius 3 goes
				// there.
				if((abModel.Self || abModel.Target || abModel.Childs) && abModel.Radius == 0) {
					ability = new AbilityAffectPropertiesSingleComp(abModel, abilityBase);
				}else {
					ability = new AbilityAffectPropertiesMultipleComp(abModel, abilityBase);
				}
			}else if(!string.IsNullOrEmpty(abModel.AbilityClass)) {
				// Only "Reset" and "Remove" are known; any other class name throws
				// NotImplementedException.
				switch(abModel.AbilityClass) {
				case "Reset":
					ability = new AbilityResetComp(abModel, abilityBase);
					break;
				case "Remove":
					ability = new AbilityRemoveComp(abModel, abilityBase);
					break;
				default:
					throw new NotImplementedException("abModel.AbilityClass not implemented " + abModel.AbilityClass);
				}
			}
            
			return ability;
		}


        public static AbilitySimple createAbility(Unit owner, AbilityModel abModel) {
            AbilitySimple ret = null;
            return ret;
        }
    }
}
