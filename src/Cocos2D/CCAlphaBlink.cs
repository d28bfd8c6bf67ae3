/*
 * A blink action that, on a SpriteRenderer target, records the starting alpha. It then writes the
 * renderer's original color back after the base blink starts. Any other target just gets the base
 * blink. Copying and reversing both give alpha blinks with the same duration and blink count.
 */
using UnityEngine;

namespace Cocos2D
{
    public class CCAlphaBlink : CCBlink
    {
        public CCAlphaBlink(float duration, uint uBlinks) : base(duration, uBlinks) { }

        /// <summary>
        /// Re-runs InitWithDuration with the duration and blink count taken over from the source
        /// blink.
        /// </summary>
        protected CCAlphaBlink(CCBlink blink) : base(blink)
        {
            InitWithDuration(m_fDuration, m_nTimes);
        }

        public override object Copy(ICCCopyable pZone)
        {
            if (pZone != null)
            {
                // This is a direct cast, so a zone of another type throws InvalidCastException
                // rather than returning null.
                CCAlphaBlink blink = (CCAlphaBlink)pZone;

                base.Copy(pZone);
                blink.InitWithDuration(m_fDuration, m_nTimes);

                return blink;
            }
            else
            {
                return new CCAlphaBlink(this);
            }
        }

        /// <summary>
        /// The color is read before base.StartWithTarget runs. Its alpha is stored, and the color
        /// is then assigned back, so any color change made during the base start is undone. On a
        /// non-SpriteRenderer target m_pTargetSpriteRenderer is left null.
        /// </summary>
        protected internal override void StartWithTarget(Component target)
        {
            m_pTargetSpriteRenderer = target as SpriteRenderer;

            if (m_pTargetSpriteRenderer != null)
            {
                Color startColor = m_pTargetSpriteRenderer.color;
                base.StartWithTarget(target);
                startAlpha = startColor.a;
                m_pTargetSpriteRenderer.color = startColor;
            }
            else
            {
                base.StartWithTarget(target);
            }
        }

        public override CCFiniteTimeAction Reverse()
        {
            // The reverse is a fresh alpha blink with the same duration and count.
            return new CCAlphaBlink(m_fDuration, m_nTimes);
        }
    }
}
