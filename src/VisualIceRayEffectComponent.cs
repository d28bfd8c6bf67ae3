/*
 * Shows an animated beam sprite stretched from a point just above an owner entity to a target
 * entity. The beam frames loop while a fade in, hold and fade out runs on the same sprite. Init
 * resolves both entities by ID from the parent's Args. The timed sequence's callback sets the
 * effect Completed after about 0.9 seconds. While the effect runs, UpdateEffect re-aims the beam
 * at the target's current centre whenever the regulator is ready, and the start point stays fixed.
 */
using Cocos2D;
using UnityEngine;

public class VisualIceRayEffectComponent : SXVisualEffectComponent
{
    public const int ID = 3;

    private const float Size = 2;

    private BattleMapGameEntity target;

    private int phase = 0;
    private Regulator regulator;
    private Vector2 from;

    public override int Id
    {
        get { return ID; }
    }

    public override void Init(EffectModel model, SXEffect parent)
    {
        base.Init(model, parent);

        // Limits how often UpdateEffect recomputes the beam placement.
        regulator = new Regulator(100, Regulator.RegulatorType.REGULATOR_TIME, true);

        var owner_id = (int) Parent.Args[EffKey.owner_id];
        var target_id = (int) Parent.Args[EffKey.target_id];

        var owner = (BattleMapGameEntity) Singleton<EntityManager>.Instance.getEntityFromID(owner_id);
        target = (BattleMapGameEntity) Singleton<EntityManager>.Instance.getEntityFromID(target_id);

        loadAnimation(true);

        var color = spRen.color;
        // Overrides the zero alpha that loadAnimation assigned a moment earlier.
        color.a = 1;
        spRen.color = color;

        // The start is captured once, at the owner's centre plus 0.55 up; only the end follows the
        // target.
        from = owner.getCenter() + new Vector2(0f, 0.55f);

        setPos(from, target.getCenter(), Size);
        setSortingLayer("ItemsAir");

        State = EState.Running;
    }

    public override EState UpdateEffect()
    {
        if(regulator.isReady())
        {
            setPos(from, target.getCenter(), Size);
        }

        return State;
    }

    private void loadAnimation(bool destroyWhenAnimFinish)
    {
        var cache = Prot2DSpriteCache.Instance;
        var info = cache.spriteInfo("units_projectiles_carts");
        var animation = info.animationsDic["beam"];
        var animFrames = animation.animFrameNames;

        // With true every frame is used; with false the last three are dropped, so a 10-frame beam
        // loops over 7.
        var totalFrames = (destroyWhenAnimFinish) ? animFrames.Length : animFrames.Length - 3;
        var sprites = new Sprite[totalFrames];

        for (var i = 0; i < totalFrames; i++)
        {
            sprites[i] = cache.spriteFrameByName(animFrames[i], info.virtualName);
        }

        var spriteAnimation = new SpriteAnimation(sprites, true, 0.30f, 60, -1);
        var cAnim = new CCAnimate(spriteAnimation, 1);

        if (destroyWhenAnimFinish)
        {
            spRen.color = new Color(0f, 1f, 1f, 0f);
            var tunelEffect = new CCRepeatForever(cAnim);

            var fadeIn = new CCFadeIn(0.3f);
            var spinAnim = new CCDelayTime(0.1f);
            var fadeOut = new CCFadeOut(0.5f);
            var completedCallback = new CCCallFunc(completed);

            // Timeline: 0.3 s fade in, 0.1 s hold, 0.5 s fade out, then completed, 0.9 s in all.
            // The frame loop added next runs alongside it.
            var fadeAction = new CCSequence(fadeIn, spinAnim, fadeOut, completedCallback);

            Singleton<CCActionManagerBattle>.Instance.AddAction(fadeAction, spRen, false);
            Singleton<CCActionManagerBattle>.Instance.AddAction(tunelEffect, spRen, false);
        }
        else
        {
            var tunelEffect = new CCRepeatForever(cAnim);
            Singleton<CCActionManagerBattle>.Instance.AddAction(tunelEffect, spRen, false);
        }

        spRen.sprite = sprites[0];
    }

    private void completed()
    {
        State = EState.Completed;
    }

    public override void ResetNEffectComponent()
    {
        base.ResetNEffectComponent();

        // Stops both the fade sequence and the endless frame loop, so neither continues on a
        // pooled instance.
        Singleton<CCActionManagerBattle>.Instance.RemoveAllActionsFromTarget(spRen);

        target = null;
        phase = 0;
        regulator = null;
        from = new Vector2();
    }

    public static VisualIceRayEffectComponent GetInstance(EffectModel model)
    {
        SXEffectComponent comp;
        if (!SXEffectComponentPool.TryPop(ID, out comp))
        {
            var go = new GameObject();
            go.AddComponent<SpriteRenderer>();
            comp = go.AddComponent<VisualIceRayEffectComponent>();
        }

        return (VisualIceRayEffectComponent) comp;
    }
}
