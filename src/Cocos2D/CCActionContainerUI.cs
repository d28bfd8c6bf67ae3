/*
 * Interval actions that move UI components from a start value to an end value: one changes a
 * RectTransform's sizeDelta, the other a CanvasGroup's alpha. Each reads or sets its start value
 * in StartWithTarget, so that call must come before Update. Update then writes start plus delta
 * times time, so time 0 gives the start value and 1 the end value. The fade can build its reverse
 * as a fade-out with the two alphas swapped.
 */
namespace Cocos2D
{
    using UnityEngine;

    /// <summary>
    /// 改变rectTransform的大小
    /// </summary>
    public class CCResizeTo : CCActionInterval
    {
        protected float m_fDeltaW;

        protected float m_fDeltaH;

        protected float m_fEndSizeW;

        protected float m_fEndSizeH;

        protected float m_fScaleW;

        protected float m_fScaleH;

        protected float m_fStartSizeW;

        protected float m_fStartSizeH;

        protected Vector2 newSize;

        /// <summary>
        /// Copies only the end sizes; the start sizes and deltas are worked out again when the copy
        /// is started.
        /// </summary>
        protected CCResizeTo(CCResizeTo copy)
            : base(copy)
        {
            m_fEndSizeW = copy.m_fEndSizeW;
            m_fEndSizeH = copy.m_fEndSizeH;
        }

        public CCResizeTo(float duration, float endSize)
            : base(duration)
        {
            m_fEndSizeW = endSize;
            m_fEndSizeH = endSize;
        }

        public CCResizeTo(float duration, float endSizeW, float endSizeH)
            : base(duration)
        {
            m_fEndSizeW = endSizeW;
            m_fEndSizeH = endSizeH;
        }

        public override object Copy(ICCCopyable zone)
        {
            CCResizeTo action = zone as CCResizeTo;
            if (action != null)
            {
                base.Copy(zone);
                action.m_fEndSizeW = m_fEndSizeW;
                action.m_fEndSizeH = m_fEndSizeH;
                return action;
            }
            return new CCResizeTo(this);
        }

        protected internal override void StartWithTarget(Component target)
        {
            base.StartWithTarget(target);
            // If the target is not a RectTransform, the start sizes are not read and Update
            // changes nothing.
            m_pTargetRectTransform = target as RectTransform;
            if (m_pTargetRectTransform != null)
            {
                m_fStartSizeW = m_pTargetRectTransform.sizeDelta.x;
                m_fStartSizeH = m_pTargetRectTransform.sizeDelta.y;
            }
            // Example: a start width of 100 and an end width of 200 give a delta of 100, so
            // Update(0.5) sets the width to 150.
            m_fDeltaW = m_fEndSizeW - m_fStartSizeW;
            m_fDeltaH = m_fEndSizeH - m_fStartSizeH;
            newSize = new Vector2(m_fStartSizeW, m_fStartSizeH);
        }

        public override void Update(float time)
        {
            if (m_pTargetRectTransform != null)
            {
                newSize.Set(m_fStartSizeW + m_fDeltaW * time, m_fStartSizeH + m_fDeltaH * time);
                m_pTargetRectTransform.sizeDelta = newSize;
            }
        }
    }

    /// <summary>
    /// Fades a CanvasGroup's alpha. The target must itself be the CanvasGroup, otherwise Update
    /// does nothing.
    /// </summary>
    public class CCActionFadeInCanvasGroup : CCActionInterval
    {
        float _startAlpha;
        float _endAlpha;
        CanvasGroup canvas;

        //构造函数
        public CCActionFadeInCanvasGroup(float d, float startAlpha = 0, float endAlpha = 1)
        {
            _startAlpha = startAlpha;
            _endAlpha = endAlpha;
            InitWithDuration(d);
        }

        protected internal override void StartWithTarget(Component pTarget)
        {
            base.StartWithTarget(pTarget);
            canvas = m_pTarget as CanvasGroup;
            if (canvas != null)
            {
                canvas.alpha = _startAlpha;
            }
        }

        public override void Update(float time)
        {
            if (canvas != null)
            {
                // Example: start 0, end 1 and time 0.25 give alpha 0.25.
                canvas.alpha = (_endAlpha - _startAlpha) * time + _startAlpha;
            }
        }

        //反转
        public override CCFiniteTimeAction Reverse()
        {
            // The reverse swaps the alphas, so a 0 to 1 fade becomes a fade-out from 1 to 0 over
            // the same duration.
            return new CCActionFadeOutCanvasGroup(m_fDuration, _endAlpha, _startAlpha);
        }
    }
}
