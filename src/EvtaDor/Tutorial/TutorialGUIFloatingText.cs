/*
 * Tutorial text label that appears at a stored position and fades out when hidden. init records
 * the position, scale and text alpha. startAnimation restores the position and alpha, then runs
 * the optional Cocos2D action given through setText. Hiding pushes the base hide back by the
 * animation length, then either schedules finishAnimation through GlobalTimePlanner at the
 * original delay or, when forced, starts the fade at once.
 */
using EvtaDor.Tutorial;
using UnityEngine;

namespace EvtaDor.Tutorial
{
    public class TutorialGUIFloatingText : TutorialGUI {

        Vector3 _originalScale;
        Cocos2D.CCAction _action;
        /// <summary>
        /// Alpha restored on each show, because the fade-out leaves the text transparent.
        /// </summary>
        float _textAlpha = 1f;

        public Vector3 _originalPos;

        public enum TransformType
        {
            RelativeToScreen,
            worldPosition,
        }

        public override void init()
        {
            _originalPos = transform.position;
            _originalScale = transform.localScale;
            _textAlpha = GetComponent<TMPro.TextMeshProUGUI>().color.a;
            base.init();
        }

        public override bool show(bool show, float delay = 0, bool force = false)
        {
            if (show)
            {
                if (base.show(show, delay, force))
                {
                    startAnimation();
                    return true;
                }
            }
            else
            {
                // The base hide is delayed by the fade length so the element stays visible while
                // finishAnimation fades it. The timer fires at the original delay.
                delay += _animationDuration;
                base.show(show, delay, force);
                if (!force)
                {
                    _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
                        AdminID.getNextValidID(),
                        delay - _animationDuration,
                        finishAnimation,
                        delay - _animationDuration, 1).id;
                }
                else
                {
                    finishAnimation();
                }
                return true;
            }
            return false;
        }

        public override void setText(string text)
        {
            GetComponent<TMPro.TextMeshProUGUI>().text = text;
        }

        public void setText(string text, int fontSize = 0, Color color = default(Color), Cocos2D.CCAction action = null)
        {
            TMPro.TextMeshProUGUI textComponent = GetComponent<TMPro.TextMeshProUGUI>();
            textComponent.text = text;
            if (fontSize > 0)
            {
                textComponent.fontSize = fontSize;
            }
            // A zero alpha, which includes the default Color argument, counts as no colour given,
            // so the text falls back to opaque white.
            if (color.a != 0)
            {
                textComponent.color = color;
            }
            else
            {
                textComponent.color = Color.white;
            }
            _textAlpha = textComponent.color.a;
            _action = action;
        }

        public override void setPosition(Vector3 position)
        {
            _originalPos = position;
            base.setPosition(position);
        }

        public override void startAnimation()
        {
            transform.position = _originalPos;
            TMPro.TextMeshProUGUI textComponent = GetComponent<TMPro.TextMeshProUGUI>();
            // Stops any running fade on the text before restoring its alpha; otherwise the fade
            // would keep lowering it.
            Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget(textComponent);
            Color textColor = textComponent.color;
            textColor.a = _textAlpha;
            textComponent.color = textColor;
            if (_action != null)
            {
                Cocos2D.CCActionManager.Instance.AddAction(_action, transform, false);
            }
        }

        public override void finishAnimation()
        {
            Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget(transform);
            transform.localScale = _originalScale;
            // Scale is reset even when the component is disabled, but no fade starts in that case.
            if (gameObject == null || !enabled)
            {
                return;
            }
            Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCFadeOut(_animationDuration), GetComponent<TMPro.TextMeshProUGUI>(), false);
        }
    }
}
