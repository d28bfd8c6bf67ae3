/*
 * Moves the target's transform to a world position over the duration; the z coordinate is kept.
 * The offset is worked out when the action starts, from where the transform is then, and the last
 * tick puts the transform exactly on the end position.
 */
using UnityEngine;

namespace Cocos2D
{
    public class CCMoveTo : CCMoveBy
    {
        protected Vector2 m_endPosition;

        public CCMoveTo(float duration, Vector2 position)
            : base(duration, position)
        {
            m_endPosition = position;
        }

        protected CCMoveTo(CCMoveTo moveTo)
            : base(moveTo)
        {
            m_endPosition = moveTo.m_endPosition;
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCMoveTo action = (CCMoveTo)zone;
                base.Copy(zone);
                action.m_endPosition = m_endPosition;
                return action;
            }
            return new CCMoveTo(this);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            m_positionDelta = m_endPosition - m_startPosition;
        }

        public override void Update(float time)
        {
            if (m_pTargetTransform == null)
            {
                return;
            }
            Vector3 current = m_pTargetTransform.position;
            if (time >= 1f)
            {
                m_pTargetTransform.position = new Vector3(m_endPosition.x, m_endPosition.y, current.z);
                return;
            }
            // Example: from (0,0) to (2,4), time 0.25 gives (0.5,1).
            m_pTargetTransform.position = new Vector3(m_startPosition.x + m_positionDelta.x * time,
                m_startPosition.y + m_positionDelta.y * time, current.z);
        }

        public override CCFiniteTimeAction Reverse()
        {
            Debug.LogError("CCMoveTo cannot be reversed");
            return null;
        }
    }
}
