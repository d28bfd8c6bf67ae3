/*
 * Fades the target out: its alpha goes from what it is at the start to 0. Its reverse is a
 * fade-in of the same duration.
 */
namespace Cocos2D
{
    public class CCFadeOut : CCFadeTo
    {
        public CCFadeOut(float duration)
            : base(duration, 0f)
        {
        }

        protected CCFadeOut(CCFadeOut fadeOut)
            : base(fadeOut)
        {
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                base.Copy(zone);
                return zone;
            }
            return new CCFadeOut(this);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCFadeIn(m_fDuration);
        }
    }
}
