/*
 * Effect component that adds its own SpriteRenderer on Awake and stores it in sprAE.
 */
using UnityEngine;

public class AnimEffectComp : BaseEffectComp 
{


    protected override void Awake()
    {
        base.Awake();
        sprAE = gameObAE.AddComponent<SpriteRenderer>();
    }


}
