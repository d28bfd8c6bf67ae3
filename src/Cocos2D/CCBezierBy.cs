/*
 * Moves the target's transform along a cubic Bezier curve laid from where the transform is when
 * the action starts (world units; z kept). Other moves on the same transform add up as with
 * CCMoveBy. bezierat is the curve's formula for one coordinate.
 */
using UnityEngine;

namespace Cocos2D
{
    public class CCBezierBy : CCActionInterval
    {
        protected CCBezierConfig m_sConfig;

        protected Vector2 m_startPosition;

        protected Vector2 m_previousPosition;

        public CCBezierBy(float duration, CCBezierConfig config)
        {
            InitWithDuration(duration, config);
        }

        protected CCBezierBy(CCBezierBy bezierBy)
            : base(bezierBy)
        {
            InitWithDuration(bezierBy.m_fDuration, bezierBy.m_sConfig);
        }

        protected bool InitWithDuration(float duration, CCBezierConfig config)
        {
            if (base.InitWithDuration(duration))
            {
                m_sConfig = config;
                return true;
            }
            return false;
        }

        /// <summary>
        /// One coordinate of the cubic Bezier curve with points a, b, c, d at t (0..1).
        /// Example: a 0, b 1, c 1, d 0 give 0.75 at t 0.5.
        /// </summary>
        public static float bezierat(float a, float b, float c, float d, float t)
        {
            float u = 1f - t;
            return u * u * u * a + 3f * t * u * u * b + 3f * t * t * u * c + t * t * t * d;
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCBezierBy action = (CCBezierBy)zone;
                base.Copy(zone);
                action.InitWithDuration(m_fDuration, m_sConfig);
                return action;
            }
            return new CCBezierBy(this);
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

            Vector2 position = m_sConfig.lerp(time, m_startPosition.x, m_startPosition.y);
            m_pTargetTransform.position = new Vector3(position.x, position.y, current.z);
            m_previousPosition = position;
        }
    }
}
