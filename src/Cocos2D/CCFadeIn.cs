/*
 * Fades the target in: its alpha goes from what it is at the start to 1. Callers that want the
 * whole fade set the alpha to 0 first. Its reverse is a fade-out of the same duration.
 */
namespace Cocos2D
{
    public class CCFadeIn : CCFadeTo
    {
        public CCFadeIn(float duration)
            : base(duration, 1f)
        {
        }

        protected CCFadeIn(CCFadeIn fadeIn)
            : base(fadeIn)
        {
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                base.Copy(zone);
                return zone;
            }
            return new CCFadeIn(this);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCFadeOut(m_fDuration);
        }
    }
}
