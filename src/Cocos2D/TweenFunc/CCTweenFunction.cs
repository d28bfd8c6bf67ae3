/*
 * Easing curves: each maps a time 0..1 to an eased time, 0 at 0 and 1 at 1 (a "back" curve goes
 * a little outside 0..1 on the way). tweenTo picks the curve by type.
 */
namespace Cocos2D.TweenFunc
{
    public static class CCTweenFunction
    {
        // How far the back curves overshoot (about 10 percent).
        private const float kBackOvershoot = 1.70158f;

        public static float tweenTo(float time, TweenType type, float[] easingParam)
        {
            switch (type)
            {
                case TweenType.Linear:
                    return time;
                case TweenType.Back_EaseIn:
                    return backEaseIn(time);
                case TweenType.Back_EaseOut:
                    return backEaseOut(time);
                case TweenType.CUSTOM_EASING:
                default:
                    return customEase(time, easingParam);
            }
        }

        /// <summary>
        /// Pulls back below 0 first, then speeds up to 1. Example: time 0.5 gives about -0.0877.
        /// </summary>
        public static float backEaseIn(float time)
        {
            return time * time * ((kBackOvershoot + 1f) * time - kBackOvershoot);
        }

        /// <summary>
        /// Runs past 1, then settles back on 1. Example: time 0.5 gives about 1.0877.
        /// </summary>
        public static float backEaseOut(float time)
        {
            time = time - 1f;
            return time * time * ((kBackOvershoot + 1f) * time + kBackOvershoot) + 1f;
        }

        /// <summary>
        /// A cubic Bezier over the y values of four points given as x,y pairs (8 numbers); with
        /// no parameters the time is returned unchanged.
        /// </summary>
        public static float customEase(float time, float[] easingParam)
        {
            if (easingParam == null || easingParam.Length < 8)
            {
                return time;
            }
            return CCBezierBy.bezierat(easingParam[1], easingParam[3], easingParam[5], easingParam[7], time);
        }
    }
}
