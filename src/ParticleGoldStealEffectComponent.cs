/*
 * A pooled particle effect with ID 7 that adds no setup of its own. GetInstance pops a pooled
 * instance, or else instantiates the cached prefab named by ParticleEmitter and takes its particle
 * component.
 */
using UnityEngine;

public class ParticleGoldStealEffectComponent : SXParticleEffectComponent {
    public const int ID = 7;

    public override int Id {
        get {
            return ID;
        }
    }

    public static SXEffectComponent GetInstance(EffectModel model) {
        SXEffectComponent effectComponent;
        if(!SXEffectComponentPool.TryPop(ID, out effectComponent)) {
            var gObj = GameObject.Instantiate(
                PartSystemCache.Instance.particleSystemByFileName(model.ParticleEmitter)
            );
            effectComponent = gObj.GetComponent<SXParticleEffectComponent>();
        }
        return effectComponent;        
    }
}
