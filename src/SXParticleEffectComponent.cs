/*
 * Drives a particle effect for an entity. Awake caches the ParticleSystem on the first child, Init
 * places it at the owner's centre and plays it, and UpdateEffect reports Completed once the
 * particles have died out. When the model attaches to its parent, the effect follows the owner's
 * blocking centre each frame and stops when the owner dies. Stop can be called directly or delayed
 * through StopAfter; reset hides the child and clears the stop flag for reuse.
 */
using Cocos2D;
using UnityEngine;

public abstract class SXParticleEffectComponent : SXEffectComponent
{
    protected ParticleSystem partSys;
    protected Transform trans;
    protected BattleMapGameEntity parentObj;

    protected bool isStopped;

    protected override void Awake()
    {
        base.Awake();
        trans = transform;
        // The prefab must have its particle system on the first child.
        partSys = trans.GetChild(0).GetComponent<ParticleSystem>();
    }
    public override void Init(EffectModel model, SXEffect parent)
    {
        base.Init(model, parent);
        // The effect's args must carry owner_id; its float value is cast to an entity id.
        int ownerId = (int)Parent.Args[EffKey.owner_id];
        parentObj = (BattleMapGameEntity)EntityManager.Instance.getEntityFromID(ownerId);

        trans.position = parentObj.getCenter();

        // The start position always comes from the owner; parentObj is kept only when the effect
        // should follow it.
        if (!model.AttachToParent) parentObj = null;

        // Reset deactivates the child, so a reused component must turn it back on before playing.
        if (partSys != null && !partSys.gameObject.activeSelf)
            partSys.gameObject.SetActive(true);

        partSys.Play();
    }

    public override EState UpdateEffect()
    {
        if (parentObj != null)
        {
            if (parentObj.isDead()) Stop();
            else trans.position = parentObj.getBlockingCenter();
        }

        // A looping system never finishes by itself, so completion needs Stop plus zero live
        // particles; a one-shot completes when it has stopped playing and is empty.
        if (partSys.loop)
        {
            // this is useful for the BuaiCrescent when unit is not dead yet, and particle count becomes zero.
            if (isStopped && partSys.particleCount == 0)
                State = EState.Completed;
        }
        else
        {
            if (!partSys.isPlaying && partSys.particleCount == 0)
                State = EState.Completed;
        }

        return State;
    }

    protected void Stop()
    {
        if (partSys != null)
        {
            partSys.Stop();
            isStopped = true;
        }
        else
            State = EState.Completed;
    }

    protected void StopAfter(float duration)
    {
        // After duration seconds on the battle action manager, Stop runs with trans as the action
        // target.
        CCSequence seq = new CCSequence(new CCDelayTime(duration), new CCCallFunc(Stop));
        Singleton<CCActionManagerBattle>.Instance.AddAction(seq, trans, false);
    }

    public override void PauseEffect(bool pause)
    {
        base.PauseEffect(pause);

        if (pause)
            partSys.Pause();
        else
        {
            // Play resumes a paused system; a system already stopped is stopped again, so resuming
            // does not restart emission.
            partSys.Play();
            if (isStopped) partSys.Stop();
        }
    }

    public override void ResetNEffectComponent()
    {
        base.ResetNEffectComponent();
        parentObj = null;

        if (partSys != null && partSys.gameObject.activeSelf)
            partSys.gameObject.SetActive(false);

        isStopped = false;
    }
}
