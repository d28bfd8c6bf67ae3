/*
 * An ease wraps an inner interval action and has the same duration. It passes start, stop and
 * per-frame updates down to that inner action. The base ease forwards time unchanged, while the
 * back-ease and rate subclasses first run time through a tween function. Reverse builds a new ease
 * around the inner action's reverse, and the back-in and back-out variants swap into each other.
 * Copy either fills in an object the caller supplies or wraps a fresh copy of the inner action.
 */
using UnityEngine;

namespace Cocos2D
{
    public class CCActionEase : CCActionInterval
    {

        /// <summary>
        /// The wrapped action. Start, Stop and every Update are forwarded to it.
        /// </summary>
        protected CCActionInterval inner;

        /// <summary>
        /// Taking the inner action's duration keeps the ease's own timing in step with what it
        /// drives.
        /// </summary>
        public CCActionEase(CCActionInterval action)
        {
            inner = action;
            InitWithDuration(action.Duration);
        }

        /// <summary>
        /// Returns false on a null action or a failed base init. inner is replaced only after base
        /// init succeeds.
        /// </summary>
        public bool initWithAction(CCActionInterval action)
        {
            if (action == null)
            {
                return false;
            }
            else if (base.InitWithDuration(action.Duration))
            {
                inner = action;

                return true;

            }
            else
            {
                return false;
            }
        }

        protected virtual bool InitWithDuration(float duration)
        {
            if (base.InitWithDuration(duration))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// When zone is given, it must already be a CCActionEase and is initialised in place,
        /// otherwise null is returned. When zone is null, a new ease wraps inner.Copy(null).
        /// </summary>
        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                CCActionEase ease = zone as CCActionEase;

                if (ease == null)
                {
                    return null;
                }

                //in case of being called at sub class
                base.Copy(zone);
                ease.InitWithDuration(m_fDuration);
                return ease;
            }
            else
            {
                return new CCActionEase((CCActionInterval)inner.Copy(null));
            }
        }

        /// <summary>
        /// Both the ease and the inner action are started on the same target before any Update
        /// forwards time. If either is null, nothing is started and the problem is only logged.
        /// </summary>
        protected internal override void StartWithTarget(Component target)
        {
            if (target != null && inner != null)
            {
                base.StartWithTarget(target);
                inner.StartWithTarget(target);
            }
            else
            {
                Debug.LogError("Target or inner are null target: " + target + ". Inner: " + inner);
            }
        }

        public override void Step(float dt)
        {
            base.Step(dt);
        }

        /// <summary>
        /// time is passed through unchanged, so a plain ease moves exactly like its inner action.
        /// </summary>
        public override void Update(float time)
        {
            inner.Update(time);
        }

        /// <summary>
        /// The ease is stopped first, then the inner action.
        /// </summary>
        public override void Stop()
        {
            base.Stop();
            inner.Stop();
        }

        /// <summary>
        /// The result is a plain ease around the reversed inner action.
        /// </summary>
        public override CCFiniteTimeAction Reverse()
        {
            return new CCActionEase((CCActionInterval)inner.Reverse());
        }
    }

    /// <summary>
    /// Runs time through backEaseIn before handing it to the inner action.
    /// </summary>
    public class CCEaseBackIn : CCActionEase
    {
        public CCEaseBackIn(CCActionInterval action) : base(action) { }

        public override void Update(float time)
        {
            inner.Update(TweenFunc.CCTweenFunction.backEaseIn(time));
        }

        /// <summary>
        /// Reversing swaps to the back-out curve on the reversed inner action, so the motion plays
        /// as a mirror image.
        /// </summary>
        public override CCFiniteTimeAction Reverse()
        {
            return new CCEaseBackOut((CCActionInterval)inner.Reverse());
        }
    }

    public class CCEaseBackOut : CCActionEase
    {
        public CCEaseBackOut(CCActionInterval action) : base(action) { }

        public override void Update(float time)
        {
            inner.Update(Cocos2D.TweenFunc.CCTweenFunction.backEaseOut(time));
        }

        public override CCFiniteTimeAction Reverse()
        {
            // Swaps back to back-in, so BackIn and BackOut reverse into each other.
            return new CCEaseBackIn((CCActionInterval)inner.Reverse());
        }
    }

    /// <summary>
    /// Holds a rate value that is read and written through SetRate and GetRate, and carried across
    /// Copy.
    /// </summary>
    public class CCEaseRateAction : CCActionEase
    {
        protected float rate;

        public CCEaseRateAction(CCActionInterval action, float rate) : base(action)
        {
            this.rate = rate;
            // The duration is applied a second time after base construction has already set it
            // from the same action.
            InitWithDuration(action.Duration);
        }

        public void SetRate(float r)
        {
            rate = r;
        }

        public float GetRate()
        {
            return rate;
        }

        public bool InitWithAction(CCActionInterval action, float rate)
        {
            if (initWithAction(action))
            {
                this.rate = rate;
                return true;
            }
            else
            {
                return false;
            }
        }

        protected virtual bool InitWithDuration(float duration)
        {
            if (base.InitWithDuration(duration))
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Follows the same two-mode pattern as CCActionEase.Copy, and also copies rate onto the
        /// supplied object.
        /// </summary>
        public override object Copy(ICCCopyable zone)
        {
            if (zone != null)
            {
                Cocos2D.CCEaseRateAction pCopy = zone as Cocos2D.CCEaseRateAction;

                if (pCopy == null)
                {
                    return null;
                }

                //in case of being called at sub class
                base.Copy(zone);
                pCopy.InitWithDuration(m_fDuration);
                pCopy.SetRate(rate);
                return pCopy;
            }
            else
            {
                // The new instance wraps a fresh copy of inner and keeps the same rate.
                return new CCEaseRateAction((CCActionInterval)inner.Copy(null), rate);
            }
        }

        protected internal override void StartWithTarget(Component target)
        {
            if (target != null && inner != null)
            {
                base.StartWithTarget(target);
                inner.StartWithTarget(target);
            }
            else
            {
                Debug.LogError("Target or inner are null");
            }
        }

        public override void Step(float dt)
        {
            base.Step(dt);
        }

        public override void Update(float time)
        {
            // Time goes through tweenTo with CUSTOM_EASING and a null easing-parameter argument.
            inner.Update(Cocos2D.TweenFunc.CCTweenFunction.tweenTo(time, TweenFunc.TweenType.CUSTOM_EASING, null));
        }

        public override void Stop()
        {
            base.Stop();
            inner.Stop();
        }

        /// <summary>
        /// The result is a plain CCActionEase, so it has neither this class's Update nor its rate.
        /// </summary>
        public override CCFiniteTimeAction Reverse()
        {
            return new CCActionEase((CCActionInterval)inner.Reverse());
        }
    }
}
