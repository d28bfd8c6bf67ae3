/*
 * Instant action that calls a method with the action's target (the Component it runs on).
 */
using System;

namespace Cocos2D
{
    public class CCCallFuncN : CCCallFunc
    {
        /// <summary>
        /// Called with the action's target in place of the inherited parameterless callback.
        /// </summary>
        protected Action<object> m_pCallFuncN;

        public CCCallFuncN(Action<object> selector)
        {
            m_pCallFuncN = selector;
        }

        protected CCCallFuncN(CCCallFuncN callFuncN)
            : base(callFuncN)
        {
            m_pCallFuncN = callFuncN.m_pCallFuncN;
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCCallFuncN action = (CCCallFuncN)zone;
                // Copies the inherited fields first, then the selector; the copy and the original
                // share the same delegate.
                base.Copy(zone);
                action.m_pCallFuncN = m_pCallFuncN;
                return action;
            }
            return new CCCallFuncN(this);
        }

        /// <summary>
        /// Replaces the base Execute that Update calls, so the inherited callback, null from the
        /// public constructor, never runs; a null selector does nothing.
        /// </summary>
        public override void Execute()
        {
            if (m_pCallFuncN != null)
            {
                m_pCallFuncN(m_pTarget);
            }
        }
    }
}
