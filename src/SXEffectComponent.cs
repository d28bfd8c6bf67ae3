/*
 * Base for the pooled pieces of an SXEffect. Init binds a model and the parent effect, marks the
 * component Running and parents it under that effect. The effect polls UpdateEffect for the state,
 * and ResetNEffectComponent clears it and parks it under the effect system's Inactive holder for
 * reuse. Id picks the SXEffectComponentPool stack it returns to.
 */
using System;
using UnityEngine;
using EvtaDor.Effects;

public abstract class SXEffectComponent : MonoBehaviour
{
    /// <summary>
    /// Used as an index into SXEffectComponentPool's stacks, so it must lie in 0..49.
    /// </summary>
    public abstract int Id { get; }
    protected EffectModel model;

    public SXEffect Parent
    {
        get { return parent; }
    }
    [HideInInspector]
    public EState State;
    public int Index { get; set; }

    private SXEffect parent;
    protected virtual void Awake() { }
    public virtual void Init(EffectModel model, SXEffect parent)
    {
        this.model = model;
        State = EState.Running;
        this.parent = parent;
        transform.SetParent(parent.transform);
    }

    public abstract EState UpdateEffect();
    /// <summary>
    /// Completed is final; pausing only switches between Running and Paused.
    /// </summary>
    public virtual void PauseEffect(bool pause)
    {
        if (State != EState.Completed)
            State = pause ? EState.Paused : EState.Running;
    }
    public virtual void UpdateEffectArgs(EffectArgs args)
    {

    }
    public virtual void ResetNEffectComponent()
    {
        gameObject.name = GetType().Name;
        Index = 0;
        model = null;
        State = EState.Running;
        // parent is not cleared, so Parent.Parent still reaches the owning SXEffectSystem here.
        transform.SetParent(Parent.Parent.Inactive);
    }
}
