/*
 * Tints the target to a colour (red, green, blue and alpha, each 0..1) over the duration, from
 * the colour it has when the action starts. The colour is that of a SpriteRenderer or UI Graphic
 * (a CanvasGroup takes only the alpha): the target itself when it is one of these, otherwise the
 * first found on its GameObject. A duration of 0 sets the colour on the first tick.
 */
using UnityEngine;

namespace Cocos2D
{
    public class CCTintTo : CCActionInterval
    {
        protected Color m_to;

        protected Color m_from;

        public CCTintTo(float duration, Color color)
        {
            InitWithDuration(duration, color);
        }

        public CCTintTo(float duration, float red, float green, float blue, float alpha)
        {
            InitWithDuration(duration, new Color(red, green, blue, alpha));
        }

        protected CCTintTo(CCTintTo tintTo)
            : base(tintTo)
        {
            InitWithDuration(tintTo.m_fDuration, tintTo.m_to);
        }

        protected bool InitWithDuration(float duration, Color color)
        {
            if (base.InitWithDuration(duration))
            {
                m_to = color;
                return true;
            }
            return false;
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCTintTo action = (CCTintTo)zone;
                base.Copy(zone);
                action.InitWithDuration(m_fDuration, m_to);
                return action;
            }
            return new CCTintTo(this);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            findColorTarget();
            m_from = getTargetColor();
        }

        public override void Update(float time)
        {
            if (!hasColorTarget())
            {
                return;
            }
            if (time >= 1f)
            {
                setTargetColor(m_to);
                return;
            }
            // Example: white to (0.4,0.4,0.4,1), time 0.5 gives (0.7,0.7,0.7,1).
            setTargetColor(new Color(
                m_from.r + (m_to.r - m_from.r) * time,
                m_from.g + (m_to.g - m_from.g) * time,
                m_from.b + (m_to.b - m_from.b) * time,
                m_from.a + (m_to.a - m_from.a) * time));
        }
    }
}
