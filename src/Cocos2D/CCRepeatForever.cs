/*
 * Repeats an interval action without end: each time the inner action is done, it is started
 * again on the same target and the time it ran over is carried into the new round. It is never
 * done; the manager drops it only when it is removed.
 */
using UnityEngine;

namespace Cocos2D
{
    public class CCRepeatForever : CCActionInterval
    {
        protected CCActionInterval m_pInnerAction;

        public CCRepeatForever(CCActionInterval action)
        {
            InitWithAction(action);
        }

        protected CCRepeatForever(CCRepeatForever repeatForever)
            : base(repeatForever)
        {
            InitWithAction((CCActionInterval)repeatForever.m_pInnerAction.Copy());
        }

        protected bool InitWithAction(CCActionInterval action)
        {
            m_pInnerAction = action;
            return InitWithDuration(action != null ? action.Duration : 0f);
        }

        public override bool IsDone
        {
            get { return false; }
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCRepeatForever action = (CCRepeatForever)zone;
                base.Copy(zone);
                action.InitWithAction((CCActionInterval)m_pInnerAction.Copy());
                return action;
            }
            return new CCRepeatForever(this);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            if (m_pInnerAction != null)
            {
                m_pInnerAction.StartWithTarget(target);
            }
        }

        public override void Step(float dt)
        {
            if (m_pInnerAction == null || m_pTarget == null)
            {
                return;
            }
            m_pInnerAction.Step(dt);
            if (m_pInnerAction.IsDone && m_pTarget != null)
            {
                // Example: a 1 s rotation stepped to 1.01 s starts again and is stepped 0.01 s.
                // One restart per step at most, so a very short inner action cannot spin here.
                float over = m_pInnerAction.Elapsed - m_pInnerAction.Duration;
                m_pInnerAction.StartWithTarget(m_pTarget);
                m_pInnerAction.Step(Mathf.Max(0f, Mathf.Min(over, m_pInnerAction.Duration)));
            }
        }

        public override void Update(float time)
        {
        }

        public override void Stop()
        {
            if (m_pInnerAction != null)
            {
                m_pInnerAction.Stop();
            }
            base.Stop();
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCRepeatForever((CCActionInterval)m_pInnerAction.Reverse());
        }
    }
}
