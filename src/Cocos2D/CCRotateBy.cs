/*
 * Turns the target's transform by an angle in degrees over the duration, about the z axis of
 * its local rotation. As in the library's 2D convention a positive angle turns clockwise, so
 * the local z euler angle goes down. Its reverse turns back by the same angle.
 */
using UnityEngine;

namespace Cocos2D
{
    public class CCRotateBy : CCActionInterval
    {
        protected float m_fAngle;

        protected float m_fStartAngle;

        public CCRotateBy(float duration, float fDeltaAngle)
        {
            InitWithDuration(duration, fDeltaAngle);
        }

        protected CCRotateBy(CCRotateBy rotateBy)
            : base(rotateBy)
        {
            InitWithDuration(rotateBy.m_fDuration, rotateBy.m_fAngle);
        }

        protected bool InitWithDuration(float duration, float fDeltaAngle)
        {
            if (base.InitWithDuration(duration))
            {
                m_fAngle = fDeltaAngle;
                return true;
            }
            return false;
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCRotateBy action = (CCRotateBy)zone;
                base.Copy(zone);
                action.InitWithDuration(m_fDuration, m_fAngle);
                return action;
            }
            return new CCRotateBy(this);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            if (m_pTargetTransform != null)
            {
                m_fStartAngle = m_pTargetTransform.localEulerAngles.z;
            }
        }

        public override void Update(float time)
        {
            if (m_pTargetTransform == null)
            {
                return;
            }
            // Example: a start of 0 and an angle of 360 give -90 (that is 270) at time 0.25.
            Vector3 angles = m_pTargetTransform.localEulerAngles;
            m_pTargetTransform.localEulerAngles = new Vector3(angles.x, angles.y, m_fStartAngle - m_fAngle * time);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCRotateBy(m_fDuration, -m_fAngle);
        }
    }
}
