/*
 * Caches its GameObject and Transform on Awake; subclasses set sprAE or psAE, and pools rescale
 * speed.
 */
using UnityEngine;

public class BaseEffectComp : MonoBehaviour {

    public GameObject gameObAE;
    public Transform transAE;

    public SpriteRenderer sprAE;
    public ParticleSystem psAE;

    public float speed;

    protected virtual void Awake()
    {
        gameObAE = gameObject;
        transAE = transform;

    }

}
