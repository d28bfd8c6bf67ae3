/*
 * Sets up a pooled particle effect whose emission radius is taken from the parent effect's area
 * radius, and stops it half a second before the buff ends. GetInstance reuses a pooled component
 * with this ID, or else instantiates the cached particle prefab named by the model.
 */
using UnityEngine;
using Cocos2D;

public class ParticleFreezeGlowEffectComponent : SXParticleEffectComponent {
    public const int ID = 16;

    public override int Id {
        get {
            return ID;
        }
    }

    public override void Init(EffectModel model, SXEffect parent) {
        base.Init(model, parent);
        var shape = partSys.shape;
        var radius = TileUtils.elipseRadius((int)parent.Args[EffKey.radius]);
        shape.radius = (radius.x + radius.y) / 2.2f;
        shape.radius -= 2f;
        // For example, a buff_duration of 3 stops the particles after 2.5 seconds.
        float duration = Parent.Args[EffKey.buff_duration] - 0.5f;
        StopAfter(duration);
    }

    public static SXEffectComponent GetInstance(EffectModel model) {
        SXEffectComponent effectComponent;
        if (!SXEffectComponentPool.TryPop(ID, out effectComponent)) {
            var gObj = GameObject.Instantiate(
                PartSystemCache.Instance.particleSystemByFileName(model.ParticleEmitter)
            );
            effectComponent = gObj.GetComponent<SXParticleEffectComponent>();
        }
        return effectComponent;
    }
}
