/*
 * Tutorial pointing hand that runs the Cocos2D action given by setAction when shown, and stops all
 * actions on its transform when hidden or destroyed. The action is dropped on hide, so setAction
 * must be called again before the next show; otherwise showing only writes a log line.
 */
using System;
using EvtaDor.Tutorial;
using UnityEngine;

public class TutorialGUIHand : TutorialGUI {

    Cocos2D.CCAction _action;

    public override bool show(bool show, float delay, bool force = false)
    {
        if (base.show(show, delay, force))
        {
            if (!show)
            {
                finishAnimation();
            }
            else
            {
                startAnimation();
            }
            return true;
        }
        return false;
    }

    public override void setPosition(Vector3 position)
    {
        base.setPosition(position);
    }

    public override void startAnimation()
    {
        if (_action != null)
        {
            Cocos2D.CCActionManager.Instance.AddAction(_action, transform, false);
        }
        else
        {
            Debug.Log("Gui Hand has no Action");
        }
    }

    public override void finishAnimation()
    {
        if (enabled)
        {
            if (transform != null)
            {
                Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget(transform);
            }
            _action = null;
        }
    }

    public void setAction(Cocos2D.CCAction action)
    {
        _action = action;
    }

    void OnDestroy()
    {
        // Guarded because the action manager instance can be null at destroy time.
        if (Cocos2D.CCActionManager.Instance != null)
        {
            Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget(transform);
        }
    }
}
