/*
 * Scales the target's transform (its local scale, x and y; z is kept) to the given factors over
 * the duration, starting from the scale it has when the action starts. The last tick sets the end
 * scale exactly.
 */
using UnityEngine;

namespace Cocos2D
{
    /// <summary>
    /// Stores the end scale when built or copied, takes the start scale and the x and y deltas in
    /// StartWithTarget, and in Update places the transform on the straight line from start to end.
    /// StartWithTarget must run before Update, since Update reads the deltas it sets.
    /// </summary>
    public class CCScaleTo : CCActionInterval
    {
        protected float m_fEndScaleX;

        protected float m_fEndScaleY;

        protected float m_fStartScaleX;

        protected float m_fStartScaleY;

        /// <summary>
        /// Set in StartWithTarget as end minus start; Update adds delta times time to the start.
        /// </summary>
        protected float m_fDeltaX;

        protected float m_fDeltaY;

        public CCScaleTo(float duration, float s)
        {
            InitWithDuration(duration, s, s);
        }

        public CCScaleTo(float duration, float sx, float sy)
        {
            InitWithDuration(duration, sx, sy);
        }

        protected CCScaleTo(CCScaleTo scaleTo)
            : base(scaleTo)
        {
            // Only duration and end scale are copied; the copy takes its own start scale when it
            // is started.
            InitWithDuration(scaleTo.m_fDuration, scaleTo.m_fEndScaleX, scaleTo.m_fEndScaleY);
        }

        protected bool InitWithDuration(float duration, float sx, float sy)
        {
            // If the base rejects the duration, the end scale is left unset and false is returned.
            if (base.InitWithDuration(duration))
            {
                m_fEndScaleX = sx;
                m_fEndScaleY = sy;
                return true;
            }
            return false;
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                // Throws InvalidCastException when zone is not a CCScaleTo.
                CCScaleTo action = (CCScaleTo)zone;
                base.Copy(zone);
                action.InitWithDuration(m_fDuration, m_fEndScaleX, m_fEndScaleY);
                return action;
            }
            return new CCScaleTo(this);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            // Without a transform, the start values keep what they held (0 on a new action) and
            // the deltas use them.
            if (m_pTargetTransform != null)
            {
                Vector3 scale = m_pTargetTransform.localScale;
                m_fStartScaleX = scale.x;
                m_fStartScaleY = scale.y;
            }
            m_fDeltaX = m_fEndScaleX - m_fStartScaleX;
            m_fDeltaY = m_fEndScaleY - m_fStartScaleY;
        }

        public override void Update(float time)
        {
            if (m_pTargetTransform == null)
            {
                return;
            }
            // z is read each tick, so a z set elsewhere while the action runs is kept.
            float z = m_pTargetTransform.localScale.z;
            if (time >= 1f)
            {
                m_pTargetTransform.localScale = new Vector3(m_fEndScaleX, m_fEndScaleY, z);
                return;
            }
            // Example: from 1 to 1.2, time 0.5 gives 1.1.
            m_pTargetTransform.localScale = new Vector3(m_fStartScaleX + m_fDeltaX * time, m_fStartScaleY + m_fDeltaY * time, z);
        }
    }
}
