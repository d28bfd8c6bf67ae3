/*
 * An action that lasts a known time (Duration, in seconds; 0 for the instant actions) and can
 * build the action that undoes it (Reverse). Actions that cannot be reversed log an error and
 * return null.
 */
using UnityEngine;

namespace Cocos2D
{
    public class CCFiniteTimeAction : CCAction
    {
        protected float m_fDuration;

        public CCFiniteTimeAction()
        {
        }

        public CCFiniteTimeAction(float duration)
        {
            m_fDuration = duration;
        }

        protected CCFiniteTimeAction(CCFiniteTimeAction action)
            : base(action)
        {
            m_fDuration = action.m_fDuration;
        }

        public float Duration
        {
            get { return m_fDuration; }
            set { m_fDuration = value; }
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCFiniteTimeAction action = (CCFiniteTimeAction)zone;
                base.Copy(zone);
                action.m_fDuration = m_fDuration;
                return action;
            }
            return new CCFiniteTimeAction(this);
        }

        public virtual CCFiniteTimeAction Reverse()
        {
            Debug.LogError(GetType().Name + " cannot be reversed");
            return null;
        }
    }
}
