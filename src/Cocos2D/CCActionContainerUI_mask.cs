/*
 * Alpha fades for UI graphics and canvas groups. Each sets its start alpha in StartWithTarget,
 * then interpolates linearly in Update, where time 0 gives the start alpha and 1 the end alpha.
 * The graphic fades read the current color and change only its alpha channel, so the RGB tint is
 * kept. The canvas-group fade-out also accepts a target that merely sits on the same GameObject as
 * a CanvasGroup. Each Reverse builds an action of the same duration with the two alphas swapped.
 */
namespace Cocos2D
{
    using UnityEngine;
    using UnityEngine.UI;

    public class CCActionFadeInImage : CCActionInterval
    {
        float _startAlpha;
        float _endAlpha;
        MaskableGraphic image;

        //构造函数
        public CCActionFadeInImage(float duration, float startAlpha = 0, float endAlpha = 1)
        {
            _startAlpha = startAlpha;
            _endAlpha = endAlpha;
            InitWithDuration(duration);
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            // A null target casts to null and is skipped below; a target of any other type makes
            // this cast throw.
            image = (MaskableGraphic)m_pTarget;
            if (image != null)
            {
                // Color is a struct, so it is copied, edited and assigned back; assigning
                // image.color.a directly would not compile.
                Color c = image.color;
                c.a = _startAlpha;
                image.color = c;
            }
        }

        public override void Update(float time)
        {
            if (image != null)
            {
                Color c = image.color;
                c.a = (_endAlpha - _startAlpha) * time + _startAlpha;
                image.color = c;
            }
        }

        //反转
        public override CCFiniteTimeAction Reverse()
        {
            // Returns the same kind of fade with the alphas swapped, so a 0 to 1 fade becomes 1 to
            // 0.
            return new CCActionFadeInImage(m_fDuration, _endAlpha, _startAlpha);
        }
    }

    public class CCActionFadeOutCanvasGroup : CCActionInterval
    {
        float _startAlpha;
        float _endAlpha;
        CanvasGroup canvas;

        //构造函数
        public CCActionFadeOutCanvasGroup(float duration, float startAlpha = 1, float endAlpha = 0)
        {
            _startAlpha = startAlpha;
            _endAlpha = endAlpha;
            InitWithDuration(duration);
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            // With no target, this returns before any CanvasGroup lookup.
            if(m_pTarget == null)
            {
                return;
            }
            canvas = m_pTarget as CanvasGroup;
            if (canvas != null)
            {
                canvas.alpha = _startAlpha;
            }
            else
            {
                // Falls back to a CanvasGroup on the same GameObject, so any component on that
                // object can serve as the target.
                canvas = m_pTarget.GetComponent<CanvasGroup>();
                if(canvas != null)
                {
                    canvas.alpha = _startAlpha;
                }
            }
        }

        public override void Update(float time)
        {
            if (canvas != null)
            {
                // Example: with the defaults 1 and 0, time 0.75 gives alpha 0.25.
                canvas.alpha = (_endAlpha - _startAlpha) * time + _startAlpha;
            }
        }

        //反转
        public override CCFiniteTimeAction Reverse()
        {
            return new CCActionFadeInCanvasGroup(m_fDuration, _endAlpha, _startAlpha);
        }
    }

    /// <summary>
    /// Internal counterpart of the graphic fade-in, with defaults that fade from 1 to 0.
    /// </summary>
    class CCActionFadeOutImage : CCActionInterval
    {
        float _startAlpha;
        float _endAlpha;
        MaskableGraphic image;

        //构造函数
        public CCActionFadeOutImage(float duration, float startAlpha = 1, float endAlpha = 0)
        {
            _startAlpha = startAlpha;
            _endAlpha = endAlpha;
            InitWithDuration(duration);
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            image = (MaskableGraphic)m_pTarget;
            if (image != null)
            {
                Color c = image.color;
                c.a = _startAlpha;
                image.color = c;
            }
        }

        public override void Update(float time)
        {
            if (image != null)
            {
                Color c = image.color;
                c.a = (_endAlpha - _startAlpha) * time + _startAlpha;
                image.color = c;
            }
        }

        //反转
        public override CCFiniteTimeAction Reverse() 
        {
            // Reverses into a CCActionFadeInImage that runs from this fade's end alpha back to its
            // start alpha.
            return new CCActionFadeInImage(m_fDuration, _endAlpha, _startAlpha);
        }
    }
}
