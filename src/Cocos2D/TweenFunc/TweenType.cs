/*
 * The easing curves that CCTweenFunction.tweenTo knows. CUSTOM_EASING takes its curve from the
 * parameters given to tweenTo.
 */
namespace Cocos2D.TweenFunc
{
    public enum TweenType
    {
        CUSTOM_EASING = -1,

        Linear,

        Back_EaseIn,
        Back_EaseOut
    }
}
