/*
 * Instant action that calls a method when it runs (at its place in a sequence, or on the first
 * tick when it runs alone).
 */
using System;

namespace Cocos2D
{
    public class CCCallFunc : CCActionInstant
    {
        protected Action m_pCallFunc;

        public CCCallFunc()
        {
        }

        public CCCallFunc(Action selector)
        {
            m_pCallFunc = selector;
        }

        protected CCCallFunc(CCCallFunc callFunc)
            : base(callFunc)
        {
            m_pCallFunc = callFunc.m_pCallFunc;
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCCallFunc action = (CCCallFunc)zone;
                base.Copy(zone);
                action.m_pCallFunc = m_pCallFunc;
                return action;
            }
            return new CCCallFunc(this);
        }

        public override void Update(float time)
        {
            Execute();
        }

        public virtual void Execute()
        {
            if (m_pCallFunc != null)
            {
                m_pCallFunc();
            }
        }
    }
}
