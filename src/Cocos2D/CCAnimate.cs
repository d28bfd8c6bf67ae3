/*
 * Plays a SpriteAnimation on the target's SpriteRenderer (the target itself, or the first one on
 * its GameObject): over the duration, the renderer shows each frame in turn at the animation's
 * pace. loops is how many times the frames run during the action; below 1 it counts as 1, so
 * the action lasts loops times the animation's duration. The last tick shows the last frame.
 * The animation's own looping flag does not matter here: to play it without end, wrap the action
 * in a CCRepeatForever.
 */
using UnityEngine;

namespace Cocos2D
{
    public class CCAnimate : CCActionInterval
    {
        protected SpriteAnimation m_pAnimation;

        protected int m_nLoops;

        protected int m_nLastFrame;

        public CCAnimate(SpriteAnimation animation, int loops = 0)
        {
            InitWithAnimation(animation, loops);
        }

        protected CCAnimate(CCAnimate animate)
            : base(animate)
        {
            InitWithAnimation(animate.m_pAnimation, animate.m_nLoops);
        }

        protected bool InitWithAnimation(SpriteAnimation animation, int loops)
        {
            m_pAnimation = animation;
            m_nLoops = loops < 1 ? 1 : loops;
            // Example: 10 frames at fps 60 and speed 0.3 show 18 frames a second, so one run
            // lasts 10 / 18 s.
            float duration = animation != null ? animation.getDuration() * m_nLoops : 0f;
            return InitWithDuration(duration);
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCAnimate action = (CCAnimate)zone;
                base.Copy(zone);
                action.InitWithAnimation(m_pAnimation, m_nLoops);
                return action;
            }
            return new CCAnimate(this);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            if (m_pTargetSpriteRenderer == null && target != null)
            {
                // GetComponents only looks; it never adds a renderer to a placeholder object.
                SpriteRenderer[] renderers = target.GetComponents<SpriteRenderer>();
                if (renderers.Length > 0)
                {
                    m_pTargetSpriteRenderer = renderers[0];
                }
            }
            m_nLastFrame = -1;
        }

        public override void Update(float time)
        {
            if (m_pAnimation == null || m_pTargetSpriteRenderer == null)
            {
                return;
            }
            int frames = m_pAnimation.getNumFrames();
            if (frames == 0)
            {
                return;
            }
            // Example: 4 frames run twice; time 0.6 is step 4 of 0..7, so frame 0 shows again.
            int steps = frames * m_nLoops;
            int step = (int)(time * steps);
            if (step >= steps)
            {
                step = steps - 1;
            }
            if (step < 0)
            {
                step = 0;
            }
            int frame = step % frames;
            if (frame != m_nLastFrame)
            {
                m_nLastFrame = frame;
                m_pTargetSpriteRenderer.sprite = m_pAnimation.getFrame(frame);
            }
        }
    }
}
