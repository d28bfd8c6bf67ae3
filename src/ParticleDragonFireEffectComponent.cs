/*
 * Particle effect that follows a fire-line weapon's projectile. Init finds the owner unit from the
 * owner_id argument, keeps the projectile of its current weapon and starts the particles.
 * UpdateEffect moves the effect with it until it stops firing. GetInstance reuses a pooled
 * component under this ID or instantiates one from the model's particle emitter.
 */
using UnityEngine;

using Prot2D.Replay;

public class ParticleDragonFireEffectComponent : SXParticleEffectComponent {

	public const int ID = 31;
    FireLineProjectile fireLineProjectile;
    Media media;

    public override int Id
    {
        get
        {
            return ID;
        }
    }

	public override void Init (EffectModel model, SXEffect parent) {
		base.Init (model, parent);
		var sh = partSys.shape;

		int ownerId = (int)parent.Args[EffKey.owner_id];
		Unit owner = (Unit)Singleton<EntityManager>.Instance.getEntityFromID(ownerId);
		// The cast throws if the owner's current weapon is not a WeaponFireLine.
		WeaponFireLine wfl = (WeaponFireLine)owner.getWeaponSys().getCurrentWeapon();
		fireLineProjectile = wfl.FireLineProjectile;
		partSys.Play();
    
        media = Singleton<DataPersistent>.Instance.getMedia();
		State = EState.Running;
	}

	public override EState UpdateEffect () {

        base.UpdateEffect();
        if (fireLineProjectile.Firing)
        {
            // Kept 0.5 units above the projectile.
            trans.position = fireLineProjectile.CurrentPosition + new Vector2(0f, 0.5f);
        }
        else
        {
            Stop();
        }
        
		return State;
	}

	public static SXEffectComponent GetInstance(EffectModel model)
    {
        SXEffectComponent ret;
        if (!SXEffectComponentPool.TryPop(ID, out ret))
        {
            GameObject tmp = GameObject.Instantiate(PartSystemCache.Instance.particleSystemByFileName(model.ParticleEmitter));
            ret = tmp.GetComponent<SXParticleEffectComponent>();
		}
        return ret;
	}

}
