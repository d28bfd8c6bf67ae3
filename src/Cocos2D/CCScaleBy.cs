/*
 * Scales the target's transform by factors over the duration: the end scale is the start scale
 * times the factors. Its reverse divides by the same factors.
 */
using UnityEngine;

namespace Cocos2D
{
    public class CCScaleBy : CCScaleTo
    {
        public CCScaleBy(float duration, float s)
            : base(duration, s)
        {
        }

        public CCScaleBy(float duration, float sx, float sy)
            : base(duration, sx, sy)
        {
        }

        protected CCScaleBy(CCScaleBy scaleBy)
            : base(scaleBy)
        {
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                base.Copy(zone);
                return zone;
            }
            return new CCScaleBy(this);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            // Here m_fEndScaleX/Y hold the factors. Example: a start scale of 2 and a factor of
            // 1.08 give a delta of 0.16, so the end scale is 2.16.
            m_fDeltaX = m_fStartScaleX * m_fEndScaleX - m_fStartScaleX;
            m_fDeltaY = m_fStartScaleY * m_fEndScaleY - m_fStartScaleY;
        }

        public override void Update(float time)
        {
            if (m_pTargetTransform == null)
            {
                return;
            }
            float z = m_pTargetTransform.localScale.z;
            m_pTargetTransform.localScale = new Vector3(m_fStartScaleX + m_fDeltaX * time, m_fStartScaleY + m_fDeltaY * time, z);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCScaleBy(m_fDuration, 1f / m_fEndScaleX, 1f / m_fEndScaleY);
        }
    }
}
