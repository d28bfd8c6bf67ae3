/*
 * Fades the target's alpha from what it is when the action starts to the given alpha (0..1) over
 * the duration. The alpha is that of a SpriteRenderer's or UI Graphic's colour (the RGB tint is
 * kept) or of a CanvasGroup: the target itself when it is one of these, otherwise the first found
 * on its GameObject.
 */
using UnityEngine;

namespace Cocos2D
{
    public class CCFadeTo : CCActionInterval
    {
        protected float m_fToAlpha;

        protected float m_fFromAlpha;

        public CCFadeTo(float duration, float alpha)
        {
            InitWithDuration(duration, alpha);
        }

        protected CCFadeTo(CCFadeTo fadeTo)
            : base(fadeTo)
        {
            InitWithDuration(fadeTo.m_fDuration, fadeTo.m_fToAlpha);
        }

        protected bool InitWithDuration(float duration, float alpha)
        {
            if (base.InitWithDuration(duration))
            {
                m_fToAlpha = alpha;
                return true;
            }
            return false;
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCFadeTo action = (CCFadeTo)zone;
                base.Copy(zone);
                action.InitWithDuration(m_fDuration, m_fToAlpha);
                return action;
            }
            return new CCFadeTo(this);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            findColorTarget();
            m_fFromAlpha = getTargetAlpha();
        }

        public override void Update(float time)
        {
            if (!hasColorTarget())
            {
                return;
            }
            // Example: from 1 to 0, time 0.25 gives 0.75.
            setTargetAlpha(time >= 1f ? m_fToAlpha : m_fFromAlpha + (m_fToAlpha - m_fFromAlpha) * time);
        }
    }
}
