/*
 * Creates the SXEffectComponent that plays one part of an effect, picked by the model's effect
 * name or particle emitter name. Each create method returns true after calling Init(model, parent)
 * on the new component. They return false with a null component and a logged error when no
 * component fits. Sound always uses the sound component, while animation and particle effects are
 * looked up in one shared name table.
 */
#region

using System.Collections.Generic;
using UnityEngine;

#endregion

namespace EvtaDor.Effects
{
	public class EffectMaster
	{
		/// <summary>
		/// A factory that returns a component instance for the given model, without calling Init on
		/// it.
		/// </summary>
		private delegate SXEffectComponent GetSXComponentHandler(EffectModel model);

		/// <summary>
		/// One table serves two lookups: animation lookups use EffectModel.Effect, and particle
		/// lookups use EffectModel.ParticleEmitter.
		/// </summary>
		private readonly Dictionary<string, GetSXComponentHandler> handlers = new Dictionary<string, GetSXComponentHandler>(50)
		{
			//Visual
			//dynamic
			{"booster_tower_lighting", VisualLightingEffectComponent.GetInstance},
			{"chain_lightning", VisualLightingEffectComponent.GetInstance},
			{"mana_charge_tower_beam", VisualBeamffectComponent.GetInstance},
			{"target_beam", VisualBeamffectComponent.GetInstance},
			{"ice_ray", VisualIceRayEffectComponent.GetInstance},
			{"mana_steal_bottle", VisualManaStealBottleEffectComponent.GetInstance},
			{"user_xp_gain", VisualXPGainEffectComponent.GetInstance},
			{"earth_quake_predeploy", VisualEarthQuakePredeployComponent.GetInstance},
			{"earth_quake_deploy", VisualEarthQuakeDeployComponent.GetInstance},
			{"earth_quake_drag", VisualEarthQuakeDragComponent.GetInstance},
			{"heal_area_drag", VisualHealAreaDragComponent.GetInstance},
			{"heal_area_predeploy", VisualHealAreaPredeployComponent.GetInstance},
			{"heal_area_deploy", VisualHealAreaDeployComponent.GetInstance},
			{"freeze_predeploy", VisualFreezePredeployComponent.GetInstance},
			{"freeze_deploy", VisualFreezeDeployComponent.GetInstance},
			{"freeze_drag", VisualFreezeDragComponent.GetInstance},
			{"demon_predeploy", VisualDemonPredeployComponent.GetInstance},
			{"demon_deploy", VisualDemonDeployComponent.GetInstance},
			{"demon_drag", VisualDemonDragComponent.GetInstance},
			{"empower_predeploy", VisualEmpowerPredeployComponent.GetInstance},
			{"empower_deploy", VisualEmpowerDeployComponent.GetInstance},
			{"empower_drag", VisualEmpowerDragComponent.GetInstance},
			{"unit_drag", VisualUnitDragComponent.GetInstance},
			{"attack_building_drag", VisualAttackBuildingDragComponent.GetInstance},
			{"attack_building_predeploy", VisualAttackBuildingPredeployComponent.GetInstance},
			{"attack_building_deploy", VisualAttackBuildingDeployComponent.GetInstance},
			{"resurrection_drag", VisualResurrectionDragComponent.GetInstance},
			{"resurrection_predeploy", VisualResurrectionPredeployComponent.GetInstance},
			{"resurrection_deploy", VisualResurrectionDeployComponent.GetInstance},
			{"single_unit_deploy", VisualSingleUnitDeployComponent.GetInstance},
			{"projectile_dragon_fire_lvl1", VisualDragonProjectileComponent.GetInstance},
			{"wyvern_ability_lighting", VisualWyvernAbilityLightingComponent.GetInstance},
			{"remove_wyvern_ability_lighting", VisualRemoveWyvernAbilityLightingComponent.GetInstance},
			{"fairy_heal_area", VisualFairyHealAreaComponent.GetInstance},
			//particlesS
			{"ps_steal_gold", ParticleGoldStealEffectComponent.GetInstance},
			{"ps_steal_stones", ParticleStonesStealEffectComponent.GetInstance},
			{"ps_freeze_glow_blue_lvl1", ParticleFreezeGlowEffectComponent.GetInstance},
			{"ps_heal_area_deploy", ParticleHealAreaEffectComponent.GetInstance},
			{"ps_dragon_fire_lvl1", ParticleDragonFireEffectComponent.GetInstance}
		};

	    /*
	     *  Sound
	     */

	    public bool createSoundEffect(EffectModel effectModel, SXEffect parent, out SXEffectComponent outEffect)
	    {
	        // Sound parts need no table lookup, so this path always returns true.
	        outEffect = SXSoundEffectComponent.GetInstance();
	        outEffect.Init(effectModel, parent);
	        return true;
	    }

	    public bool createAnimationEffect(EffectModel effectModel, SXEffect parent, out SXEffectComponent outEffect)
	    {
	        GetSXComponentHandler handler;
	        // The table is checked before AEL.circleEffects. "empower_predeploy" appears in both,
	        // so it gets VisualEmpowerPredeployComponent rather than the generic circle.
	        if (handlers.TryGetValue(effectModel.Effect, out handler))
	        {
	            outEffect = handler(effectModel);
	        }
	        else if (AEL.circleEffects.ContainsKey(effectModel.Effect))
	        {
	            // The generic circle component serves every name listed in AEL.circleEffects.
	            outEffect = VisualRoundCircleEffectComponent.GetInstance();
	        }
	        else
	        {
	            outEffect = null;
	            Debug.LogError("Not implemented: " + effectModel.Effect);
		        return false;
	        }
	        // Init runs only after one of the two branches above has chosen a component, and it
	        // attaches the component to the parent effect.
	        outEffect.Init(effectModel, parent);
        	return true;
	    }

	    /*
	     * Particle System
	     */

	    public bool createParticleffect(EffectModel effectModel, SXEffect parent, out SXEffectComponent outEffect)
	    {
	        outEffect = null;
	        GetSXComponentHandler outParticleEffect;
	        if (handlers.TryGetValue(effectModel.ParticleEmitter, out outParticleEffect))
	        {
	            outEffect = outParticleEffect(effectModel);
	        }
	        // Treats a handler that returns null the same as a missing handler.
	        if (outEffect == null)
	        {
	            Debug.LogError("Not implemented or not added to effectMaster mapping: " + effectModel.ParticleEmitter);
		        return false;
	        }

	        outEffect.Init(effectModel, parent);
        	return true;
	    }
	}
}
