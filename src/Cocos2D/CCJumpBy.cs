/*
 * Moves the target's transform by an offset in world units while it jumps: the given number of
 * parabolic hops of the given height, spread evenly over the duration. The z coordinate is kept,
 * and other moves on the same transform add up as with CCMoveBy.
 */
using UnityEngine;

namespace Cocos2D
{
    public class CCJumpBy : CCActionInterval
    {
        protected Vector2 m_delta;

        protected float m_height;

        protected uint m_nJumps;

        protected Vector2 m_startPosition;

        protected Vector2 m_previousPosition;

        public CCJumpBy(float duration, Vector2 position, float height, uint jumps)
        {
            InitWithDuration(duration, position, height, jumps);
        }

        protected CCJumpBy(CCJumpBy jumpBy)
            : base(jumpBy)
        {
            InitWithDuration(jumpBy.m_fDuration, jumpBy.m_delta, jumpBy.m_height, jumpBy.m_nJumps);
        }

        protected bool InitWithDuration(float duration, Vector2 position, float height, uint jumps)
        {
            if (base.InitWithDuration(duration))
            {
                m_delta = position;
                m_height = height;
                m_nJumps = jumps;
                return true;
            }
            return false;
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCJumpBy action = (CCJumpBy)zone;
                base.Copy(zone);
                action.InitWithDuration(m_fDuration, m_delta, m_height, m_nJumps);
                return action;
            }
            return new CCJumpBy(this);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            if (m_pTargetTransform != null)
            {
                Vector3 position = m_pTargetTransform.position;
                m_startPosition = new Vector2(position.x, position.y);
                m_previousPosition = m_startPosition;
            }
        }

        public override void Update(float time)
        {
            if (m_pTargetTransform == null)
            {
                return;
            }
            // Each hop is the parabola 4h*f*(1-f) over its own fraction f of the time. Example:
            // one hop of height 0.125 is 0.125 high at time 0.5 and back to 0 at time 1.
            float frac = (time * m_nJumps) % 1f;
            float y = m_height * 4f * frac * (1f - frac) + m_delta.y * time;
            float x = m_delta.x * time;

            Vector3 current = m_pTargetTransform.position;
            m_startPosition.x += current.x - m_previousPosition.x;
            m_startPosition.y += current.y - m_previousPosition.y;

            Vector2 position = new Vector2(m_startPosition.x + x, m_startPosition.y + y);
            m_pTargetTransform.position = new Vector3(position.x, position.y, current.z);
            m_previousPosition = position;
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCJumpBy(m_fDuration, new Vector2(-m_delta.x, -m_delta.y), m_height, m_nJumps);
        }
    }
}
