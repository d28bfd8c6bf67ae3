/*
 * An action spread over its duration. Each Step(dt) adds dt to the elapsed time and calls
 * Update with elapsed / duration, so an action of duration d gets Update(1) (its end state) once
 * d seconds of ticks have passed, and is then done. Starting the action again (StartWithTarget)
 * sets the elapsed time back to 0. A duration of 0 becomes a tiny one, so such an action ends on
 * its first step.
 */
using UnityEngine;

namespace Cocos2D
{
    public class CCActionInterval : CCFiniteTimeAction
    {
        // Smallest duration kept; also the slack allowed when the summed ticks fall a rounding
        // error short of the duration.
        protected const float kMinDuration = 1.192092896e-07F;
        private const float kDoneSlack = 0.0001f;

        protected float m_elapsed;

        protected bool m_bFirstTick;

        public CCActionInterval()
        {
        }

        public CCActionInterval(float duration)
        {
            InitWithDuration(duration);
        }

        protected CCActionInterval(CCActionInterval action)
            : base(action)
        {
            m_elapsed = 0f;
            m_bFirstTick = true;
        }

        public float Elapsed
        {
            get { return m_elapsed; }
        }

        /// <summary>
        /// True until the first Step after the action was (re)started.
        /// </summary>
        public bool FirstTick
        {
            get { return m_bFirstTick; }
        }

        public override bool IsDone
        {
            get { return m_elapsed + kDoneSlack >= m_fDuration; }
        }

        public virtual bool InitWithDuration(float duration)
        {
            m_fDuration = duration;
            if (m_fDuration <= 0f)
            {
                m_fDuration = kMinDuration;
            }
            m_elapsed = 0f;
            m_bFirstTick = true;
            return true;
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCActionInterval action = (CCActionInterval)zone;
                base.Copy(zone);
                action.InitWithDuration(m_fDuration);
                return action;
            }
            return new CCActionInterval(this);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            m_elapsed = 0f;
            m_bFirstTick = true;
        }

        public override void Step(float dt)
        {
            if (m_bFirstTick)
            {
                m_bFirstTick = false;
                m_elapsed = 0f;
            }
            m_elapsed += dt;

            // Example: duration 0.5 and sixty ticks of 1/60 s: the 30th tick gives Update(1).
            float time = IsDone ? 1f : m_elapsed / m_fDuration;
            Update(Mathf.Max(0f, Mathf.Min(1f, time)));
        }

        public override CCFiniteTimeAction Reverse()
        {
            Debug.LogError(GetType().Name + " cannot be reversed");
            return null;
        }
    }
}
