/*
 * An action with no duration: its first Step runs Update(1), and it is done at once.
 * Its reverse is a copy of itself.
 */
namespace Cocos2D
{
    public class CCActionInstant : CCFiniteTimeAction
    {
        public CCActionInstant()
        {
        }

        protected CCActionInstant(CCActionInstant action)
            : base(action)
        {
        }

        public override bool IsDone
        {
            get { return true; }
        }

        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                base.Copy(zone);
                return zone;
            }
            return new CCActionInstant(this);
        }

        public override void Step(float dt)
        {
            Update(1f);
        }

        public override CCFiniteTimeAction Reverse()
        {
            return (CCFiniteTimeAction)Copy();
        }
    }
}
