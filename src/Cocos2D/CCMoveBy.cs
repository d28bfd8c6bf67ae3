/*
 * Moves the target's transform by an offset over the duration, in world units (the callers work
 * with transform.position and lossyScale). The z coordinate is kept. Moves that run at the same
 * time on one transform add up: each tick first takes in whatever else moved the transform since
 * the last tick.
 */
using UnityEngine;

namespace Cocos2D
{
    public class CCMoveBy : CCActionInterval
    {
        protected Vector2 m_positionDelta;

        protected Vector2 m_startPosition;

        protected Vector2 m_previousPosition;

        public CCMoveBy(float duration, Vector2 position)
        {
            InitWithDuration(duration, position);
        }

        protected CCMoveBy(CCMoveBy moveBy)
            : base(moveBy)
        {
            InitWithDuration(moveBy.m_fDuration, moveBy.m_positionDelta);
        }

        protected bool InitWithDuration(float duration, Vector2 position)
        {
            if (base.InitWithDuration(duration))
            {
                m_positionDelta = position;
                return true;
            }
            return false;
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCMoveBy action = (CCMoveBy)zone;
                base.Copy(zone);
                action.InitWithDuration(m_fDuration, m_positionDelta);
                return action;
            }
            return new CCMoveBy(this);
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
            Vector3 current = m_pTargetTransform.position;
            m_startPosition.x += current.x - m_previousPosition.x;
            m_startPosition.y += current.y - m_previousPosition.y;

            Vector2 position = new Vector2(m_startPosition.x + m_positionDelta.x * time, m_startPosition.y + m_positionDelta.y * time);
            m_pTargetTransform.position = new Vector3(position.x, position.y, current.z);
            m_previousPosition = position;
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCMoveBy(m_fDuration, new Vector2(-m_positionDelta.x, -m_positionDelta.y));
        }
    }
}
