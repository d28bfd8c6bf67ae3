/*
 * A Button that lets a click through only if 0.1 s has passed since the last accepted click and no
 * press is held, then plays a named effect and a brief squeeze.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using Cocos2D;
using UnityEngine.EventSystems;

public class UIButton : Button
{    
    #region Members
    public bool _addEffect = true;
    public string _effect = "GUIButtonEffect";
    public bool playScale = true;
    #endregion


    #region Private Members
    private const float CANCEL_DOUBLE_CLICK_TIMER = 0.1f; //100 milliseconds for the next time what does not count as A DOUBLECLICK
    /// <summary>
    /// Shared by every UIButton, so one accepted click blocks all buttons: a click accepted at
    /// 10.00 sets 10.10, and a click at 10.05 is dropped.
    /// </summary>
    private static float doubleClickTimer;
    private static bool _buttonDownCount = false;
    #endregion

    public override void OnPointerClick(PointerEventData eventData)
    {
        float current = doubleClickTimer - Time.realtimeSinceStartup;
        if (!_buttonDownCount && current <= 0)
        {
            base.OnPointerClick(eventData);

            //Easy doublecheck stopper
            doubleClickTimer = Time.realtimeSinceStartup + CANCEL_DOUBLE_CLICK_TIMER;

            //Effect
            if (_addEffect)
            {
                executeEffect();
            }
        }
    }

    public override void OnPointerDown(PointerEventData eventData)
    {
        base.OnPointerDown(eventData);
        // Cleared again on pointer up, which Unity sends before the click, so it mainly blocks
        // clicks while another press is held.
        _buttonDownCount = true;
    }

    public override void OnPointerUp(PointerEventData eventData)
    {
        base.OnPointerUp(eventData);
        _buttonDownCount = false;
    }

    public void executeEffect()
	{
        try
        {
            // Effect failures are swallowed so the scale animation still runs.
            Locator.getEffectSys().playEffect(_effect, null, false);
        }
        catch(Exception) { }

        // True once the button was destroyed, for example by the click handler.
        if (this == null)
        {
            return;
        }

        if (playScale)
		{
            CCScaleTo _scale = new CCScaleTo(0.05f, transform.localScale.x * 0.9f, transform.localScale.y * 0.9f);
			CCScaleTo _scaleBack = new CCScaleTo(0.05f, transform.localScale.x * 1f, transform.localScale.y * 1f);
			CCSequence _sequence = new CCSequence(_scale, _scaleBack);
			Singleton<CCActionManager>.Instance.AddAction(_sequence, transform, false);
		}
	}

    #region Overlay stuff

    public bool isInOverlay()
	{
		return false;
	}
    #endregion
}
