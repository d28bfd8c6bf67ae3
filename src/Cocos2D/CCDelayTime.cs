/*
 * Waits for its duration and changes nothing; used in sequences to space the other actions.
 */
namespace Cocos2D
{
    public class CCDelayTime : CCActionInterval
    {
        public CCDelayTime(float duration)
            : base(duration)
        {
        }

        protected CCDelayTime(CCDelayTime delayTime)
            : base(delayTime)
        {
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                base.Copy(zone);
                return zone;
            }
            return new CCDelayTime(this);
        }

        public override void Update(float time)
        {
        }

        public override CCFiniteTimeAction Reverse()
        {
            return new CCDelayTime(m_fDuration);
        }
    }
}
