/*
 * Instant action that calls a method with an object given when the action was made.
 */
using System;

namespace Cocos2D
{
    public class CCCallFuncO : CCCallFunc
    {
        protected Action<object> m_pCallFuncO;

        /// <summary>
        /// Given at construction and passed on each run in place of the action's target.
        /// </summary>
        protected object m_pObject;

        public CCCallFuncO(Action<object> selector, object pObject)
        {
            m_pCallFuncO = selector;
            m_pObject = pObject;
        }

        protected CCCallFuncO(CCCallFuncO callFuncO)
            : base(callFuncO)
        {
            m_pCallFuncO = callFuncO.m_pCallFuncO;
            m_pObject = callFuncO.m_pObject;
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCCallFuncO action = (CCCallFuncO)zone;
                base.Copy(zone);
                action.m_pCallFuncO = m_pCallFuncO;
                // Only the reference is copied, so the copy calls back with the same object
                // instance.
                action.m_pObject = m_pObject;
                return action;
            }
            return new CCCallFuncO(this);
        }

        /// <summary>
        /// Replaces the base Execute that Update calls; the inherited callback stays null from the
        /// public constructor and never runs, and a null selector does nothing.
        /// </summary>
        public override void Execute()
        {
            if (m_pCallFuncO != null)
            {
                m_pCallFuncO(m_pObject);
            }
        }
    }
}
