/*
 * Plays a lightning sprite animation stretched between two points, with a colour from the parent's
 * Args, optionally after a delay. Init reports Running at once. When the delay is nonzero, the
 * real setup in Init2 is deferred through a delayed callback on the transform. Depending on the
 * destroy_on_finish arg, the frames either play once and then mark the effect Completed, or loop
 * without end.
 */
using Cocos2D;
using UnityEngine;

public class VisualLightingEffectComponent : SXVisualEffectComponent
{
    public const int ID = 1;

    protected bool destroyOnFinish;

    public override int Id
    {
        get { return ID; }
    }

    public override void Init(EffectModel model, SXEffect parent)
    {
        base.Init(model, parent);

        var args = Parent.Args;
        float delay = args[EffKey.delay];

        // A zero delay sets up immediately. Otherwise Init2 runs after delay seconds, queued on
        // CCActionManager rather than the battle manager used for the animation.
        if (delay == 0)
        {
            Init2();
        }
        else
        {
            var callbackInit = new CCCallFunc(Init2);
            var sequence = new CCSequence(new CCDelayTime(delay), callbackInit);
            Singleton<CCActionManager>.Instance.AddAction(sequence, trans, false);
        }

        State = EState.Running;
    }

    private void Init2()
    {
        var args = Parent.Args;
        float originX = args[EffKey.origin_x];
        float originY = args[EffKey.origin_y];
        float destX = args[EffKey.dest_x];
        float destY = args[EffKey.dest_y];
        float red = args[EffKey.color_r];
        float green = args[EffKey.color_g];
        float blue = args[EffKey.color_b];
        float alpha = args[EffKey.color_a];

        // Only an exact value of 1 turns this on; 0 or 0.5 leaves the animation looping.
        destroyOnFinish = args[EffKey.destroy_on_finish] == 1;

        var color = spRen.color;
        color.a = alpha;
        color.r = red;
        color.g = green;
        color.b = blue;
        spRen.color = color;

        setPos(new Vector2(originX, originY), new Vector2(destX, destY), 1f);
        loadAnimation(destroyOnFinish);
        setSortingLayer("ItemsAir");
    }

    public override EState UpdateEffect()
    {
        return State;
    }

    public override void ResetNEffectComponent()
    {
        base.ResetNEffectComponent();

        // Battle actions are only removed in the looping case; the one-shot sequence is left as
        // is.
        if (!destroyOnFinish)
        {
            Singleton<CCActionManagerBattle>.Instance.RemoveAllActionsFromTarget(spRen);
        }

        // Clears the sprite so a reused instance starts blank until Init2 assigns frame 0 again.
        spRen.sprite = null;

        destroyOnFinish = false;
    }

    private void loadAnimation(bool destroyWhenAnimFinish)
    {
        var cache = Prot2DSpriteCache.Instance;
        var info = cache.spriteInfo("units_projectiles_carts");
        var animation = info.animationsDic["lighting"];
        var animFrames = animation.animFrameNames;

        // Looping drops the last three frames, so an 8-frame animation loops over 5; a one-shot
        // run plays all 8.
        int totalFrames = (destroyWhenAnimFinish) ? animFrames.Length : animFrames.Length - 3;
        var sprites = new Sprite[totalFrames];

        for (var i = 0; i < totalFrames; i++)
        {
            sprites[i] = cache.spriteFrameByName(animFrames[i], info.virtualName);
        }

        var spriteAnimation = new SpriteAnimation(sprites, true, 0.30f, 60, -1);
        var cAnim = new CCAnimate(spriteAnimation, 1);

        if (destroyWhenAnimFinish)
        {
            // Plays the frames once, then completed sets State to Completed.
            var sequence = new CCSequence(cAnim, new CCCallFunc(completed));
            Singleton<CCActionManagerBattle>.Instance.AddAction(sequence, spRen, false);
        }
        else
        {
            // Repeats forever; this branch never sets Completed itself.
            var tunelEffect = new CCRepeatForever(cAnim);
            Singleton<CCActionManagerBattle>.Instance.AddAction(tunelEffect, spRen, false);
        }

        spRen.sprite = sprites[0];
    }

    private void completed()
    {
        State = EState.Completed;
    }

    public static SXEffectComponent GetInstance(EffectModel model)
    {
        SXEffectComponent comp;
        if (!SXEffectComponentPool.TryPop(ID, out comp))
        {
            var go = new GameObject();
            go.AddComponent<SpriteRenderer>();
            comp = go.AddComponent<VisualLightingEffectComponent>();
        }

        return comp;
    }
}
