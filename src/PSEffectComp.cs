using UnityEngine;

public class PSEffectComp : BaseEffectComp
{


    protected override void Awake()
    {
        base.Awake();
        psAE = gameObAE.GetComponent<ParticleSystem>();
    }


}
