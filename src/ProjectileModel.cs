/*
 * A serializable record of projectile settings that also implements ICommonEffectModel. Of that
 * interface only getTravelingEffect returns data, and the other effect getters throw
 * NotImplementedException. Code that handles projectiles through the interface can therefore rely
 * only on the traveling effect.
 */
using UnityEngine;

/*
 * Generated code don't edit
 */

[System.Serializable]
public class ProjectileModel : BaseModel<ProjectileModel>, ICommonEffectModel
{
	public string Name;
	public TID WeaponTID;
	public string ProjectileClass;
	public string ExportName;
	public string ExportNameBase;
	public string ParticleEmitter;
	public float Speed;
	public float StartHeight;
	public float StartOffset;
	public bool IsBallistic;
	public string ShadowExportName;
	public bool RandomHitPosition;
	public bool UseRotate;
	public bool UseTopLayer;
	public float Radius;
	public float LifeTime;
	public float HeightMult;
	public string ImpactBehaviour;
	public bool DrawDebug;
    public string TravelingEffect;

    public string getAttackEffect() { throw new System.NotImplementedException(); }

    public string getHitEffect() { throw new System.NotImplementedException(); }

    public string getDieEffect() { throw new System.NotImplementedException(); }

    public string getPickUpEffect()
    {
        throw new System.NotImplementedException();
    }

    public string getPlacingEffect()
    {
        throw new System.NotImplementedException();
    }

    public string getAppearEffect()
    {
        throw new System.NotImplementedException();
    }

    public string getDestroyEffect()
    {
        throw new System.NotImplementedException();
    }

    /// <summary>
    /// Passes the TravelingEffect field straight through, with no lookup or default value.
    /// </summary>
    public string getTravelingEffect()
    {
        return TravelingEffect;
    }
}
