/*
 * Plays the sprite animations of an entity on the SpriteRenderer of its sprite transform. The
 * animations are kept by name, one per orientation (Utils.Orientation value as index); a facing
 * that has no animation of its own shows its mirror (west as east, south-west as south-east,
 * north-west as north-east) flipped on x. update advances the current animation, shows its frame
 * and runs the callbacks of every frame it passes. Animators in battle are advanced by the
 * battle's AnimationBBU (scheduleUpdate); others by whoever owns them.
 *
 * setAnim with animationMode 0 starts the animation from its first frame (an animation that is
 * already playing in that orientation goes on); animationMode 1 holds its first frame still.
 */
using System.Collections.Generic;
using UnityEngine;

public class AnimatorSystem
{
    public const int ANIM_MODE_PLAY = 0;
    public const int ANIM_MODE_HOLD = 1;

    protected Dictionary<string, SpriteAnimation[]> animations;
    protected Utils.Orientation orientation;
    // the pace of every animation of this animator (durations are divided by it)
    protected float speed;

    protected BattleMapGameEntity owner;
    protected Transform spriteTransform;
    protected SpriteRenderer spriteRenderer;

    protected string curAnimName;
    protected SpriteAnimation curAnim;
    protected int animationMode;
    protected float elapsed;
    protected int curFrame;
    protected bool allowUpdate;
    private bool flipped;
    private bool scheduled;

    public AnimatorSystem(Transform spriteTransform)
    {
        animations = new Dictionary<string, SpriteAnimation[]>(8);
        orientation = Utils.Orientation.Or_N;
        speed = 1f;
        allowUpdate = true;
        setTransform(spriteTransform);
    }

    public bool init(BattleMapGameEntity owner)
    {
        this.owner = owner;
        orientation = Utils.Orientation.Or_N;
        curAnimName = null;
        curAnim = null;
        elapsed = 0f;
        curFrame = 0;
        allowUpdate = true;
        return true;
    }

    public static SpriteAnimation createSpriteAnimation(string name, SpriteInfo spriteInfo, bool looping, float speed = 1.0f
        , short fps = 60, short actionFrame = -1)
    {
        return SpriteAnimationFactory.create(name, spriteInfo, looping, speed, fps, actionFrame);
    }

    //------------------------------------------------------------------------
    public void setTransform(Transform spriteTransform)
    {
        this.spriteTransform = spriteTransform;
        spriteRenderer = null;
        if (spriteTransform != null)
        {
            spriteRenderer = spriteTransform.GetComponent<SpriteRenderer>();
            if (spriteRenderer == null)
            {
                spriteRenderer = spriteTransform.gameObject.AddComponent<SpriteRenderer>();
            }
        }
    }

    public Transform getTransform()
    {
        return spriteTransform;
    }

    public SpriteRenderer getSpriteRenderer()
    {
        return spriteRenderer;
    }

    public Sprite getSprite()
    {
        return spriteRenderer != null ? spriteRenderer.sprite : null;
    }

    public void setColor(Color color)
    {
        if (spriteRenderer != null)
        {
            spriteRenderer.color = color;
        }
    }

    public void setSpeed(float speed)
    {
        this.speed = speed;
    }

    public float getSpeed()
    {
        return speed;
    }

    public void setAllowUpdate(bool allow)
    {
        allowUpdate = allow;
    }

    public bool hasAnim(string animName)
    {
        return animations.ContainsKey(animName);
    }

    // Makes every facing of the animation loop (or not).
    public void setLooping(string animName, bool looping)
    {
        SpriteAnimation[] anims;
        if (!animations.TryGetValue(animName, out anims) || anims == null)
        {
            return;
        }
        for (int i = 0; i < anims.Length; i++)
        {
            if (anims[i] != null)
            {
                anims[i].setLooping(looping);
            }
        }
    }

    // Has the animation frames of its own for that facing?
    public bool hasAnimIn(string animName, Utils.Orientation or)
    {
        SpriteAnimation[] anims;
        int indx = (int)or;
        return animations.TryGetValue(animName, out anims) && anims != null && indx < anims.Length
            && anims[indx] != null && anims[indx].getNumFrames() > 0;
    }

    // The middle of what is drawn, in world space.
    public Vector2 getCenter()
    {
        if (owner != null)
        {
            return owner.getCenter();
        }
        return spriteTransform != null ? CSTransform.getPosition(spriteTransform) : Vector2.zero;
    }

    public int getSortingOrder()
    {
        return spriteRenderer != null ? spriteRenderer.sortingOrder : 0;
    }

    // Things lower on the screen are drawn over those above them.
    public void updateSortingOrder()
    {
        if (spriteRenderer == null)
        {
            return;
        }
        float y = owner != null ? owner.position.y : spriteTransform.position.y;
        spriteRenderer.sortingOrder = TileUtils.calculateLayerSortingOrder(y);
    }

    //------------------------------------------------------------------------
    public virtual void setAnim(string animName, int animationMode = 0)
    {
        setAnim(animName, orientation, animationMode);
    }

    // Keeps the animation and turns it to another facing.
    public void setAnim(Utils.Orientation or, int animationMode)
    {
        if (curAnimName != null)
        {
            setAnim(curAnimName, or, animationMode);
        }
        else
        {
            orientation = or;
        }
    }

    public void setAnim(string animName, Utils.Orientation or, int animationMode)
    {
        bool flip;
        SpriteAnimation next = findAnimation(animName, or, out flip);

        bool same = animName == curAnimName && next == curAnim && animationMode == this.animationMode;
        orientation = or;
        curAnimName = animName;
        this.animationMode = animationMode;
        setFlipped(flip);
        if (same && animationMode == ANIM_MODE_PLAY)
        {
            return;
        }

        curAnim = next;
        elapsed = 0f;
        curFrame = 0;
        showFrame(0);
        if (curAnim != null && animationMode == ANIM_MODE_PLAY)
        {
            curAnim.fireEvents(0);
        }
    }

    private SpriteAnimation findAnimation(string animName, Utils.Orientation or, out bool flip)
    {
        flip = false;
        SpriteAnimation[] anims;
        if (animName == null || !animations.TryGetValue(animName, out anims) || anims == null || anims.Length == 0)
        {
            return null;
        }
        int indx = (int)or;
        if (indx < anims.Length && anims[indx] != null)
        {
            return anims[indx];
        }
        int mirror = (int)mirrorOf(or);
        if (mirror < anims.Length && anims[mirror] != null)
        {
            flip = mirror != indx;
            return anims[mirror];
        }
        for (int i = 0; i < anims.Length; i++)
        {
            if (anims[i] != null)
            {
                return anims[i];
            }
        }
        return null;
    }

    private static Utils.Orientation mirrorOf(Utils.Orientation or)
    {
        switch (or)
        {
            case Utils.Orientation.Or_W: return Utils.Orientation.Or_E;
            case Utils.Orientation.Or_SW: return Utils.Orientation.Or_SE;
            case Utils.Orientation.Or_NW: return Utils.Orientation.Or_NE;
            default: return or;
        }
    }

    private void setFlipped(bool flip)
    {
        if (flip == flipped || spriteTransform == null)
        {
            return;
        }
        flipped = flip;
        Vector3 s = spriteTransform.localScale;
        s.x = flip ? -Mathf.Abs(s.x) : Mathf.Abs(s.x);
        spriteTransform.localScale = s;
    }

    private void showFrame(int frame)
    {
        if (curAnim == null || spriteRenderer == null || curAnim.getNumFrames() == 0)
        {
            return;
        }
        spriteRenderer.sprite = curAnim.getFrame(frame);
    }

    //------------------------------------------------------------------------
    public void update(float dt)
    {
        if (!allowUpdate || curAnim == null || animationMode == ANIM_MODE_HOLD)
        {
            return;
        }
        int n = curAnim.getNumFrames();
        if (n == 0)
        {
            return;
        }
        float frameDuration = curAnim.getFrameDuration() / (speed > 0f ? speed : float.Epsilon);
        int lastAbsFrame = (int)(elapsed / frameDuration);
        elapsed += dt;
        int absFrame = (int)(elapsed / frameDuration);
        if (!curAnim.isLooping() && absFrame >= n)
        {
            absFrame = n - 1;
        }

        SpriteAnimation playing = curAnim;
        for (int f = lastAbsFrame + 1; f <= absFrame && curAnim == playing; f++)
        {
            int frame = f % n;
            curFrame = frame;
            showFrame(frame);
            playing.fireEvents(frame);
        }
    }

    // Back to the first frame (so that runs start from the same point).
    public void reset()
    {
        elapsed = 0f;
        curFrame = 0;
        showFrame(0);
    }

    //------------------------------------------------------------------------
    public void scheduleUpdate()
    {
        if (!scheduled)
        {
            scheduled = true;
            Singleton<BattleBatchUpdate>.Instance.getAnimationBBU().register(this);
        }
    }

    public void finalize()
    {
        if (scheduled)
        {
            scheduled = false;
            Singleton<BattleBatchUpdate>.Instance.getAnimationBBU().unRegister(this);
        }
        curAnim = null;
        curAnimName = null;
    }
}
