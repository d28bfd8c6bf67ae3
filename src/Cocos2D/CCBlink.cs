/*
 * Blinks the target a number of times over the duration: in each blink its alpha is 0 for the
 * first half and startAlpha for the second. A plain blink shows the target fully (startAlpha 1);
 * CCAlphaBlink keeps the alpha the sprite had. Stop puts startAlpha back, so the target is left
 * shown. The colour is that of a SpriteRenderer or UI Graphic, as for the fades.
 */
using UnityEngine;

namespace Cocos2D
{
    public class CCBlink : CCActionInterval
    {
        protected uint m_nTimes;

        protected float startAlpha;

        public CCBlink(float duration, uint uBlinks)
        {
            InitWithDuration(duration, uBlinks);
        }

        protected CCBlink(CCBlink blink)
            : base(blink)
        {
            InitWithDuration(blink.m_fDuration, blink.m_nTimes);
        }

        protected bool InitWithDuration(float duration, uint uBlinks)
        {
            if (base.InitWithDuration(duration))
            {
                m_nTimes = uBlinks;
                return true;
            }
            return false;
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCBlink action = (CCBlink)zone;
                base.Copy(zone);
                action.InitWithDuration(m_fDuration, m_nTimes);
                return action;
            }
            return new CCBlink(this);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            findColorTarget();
            startAlpha = 1f;
        }

        public override void Update(float time)
        {
            if (m_pTarget == null || IsDone || m_nTimes == 0 || !hasColorTarget())
            {
                return;
            }
            // Example: 10 blinks in 3 s give slices of 0.1 of the time; at time 0.26 the target
            // is in the second half of the third slice, so it is shown.
            float slice = 1f / m_nTimes;
            setTargetAlpha(time % slice > slice / 2f ? startAlpha : 0f);
        }

        public override void Stop()
        {
            if (m_pTarget != null && hasColorTarget())
            {
                setTargetAlpha(startAlpha);
            }
            base.Stop();
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCBlink(m_fDuration, m_nTimes);
        }
    }
}
