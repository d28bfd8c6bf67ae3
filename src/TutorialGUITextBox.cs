/*
 * Tutorial speech box with an optional button that spins, fades and scales in on show, and fades
 * and shrinks on hide. _animated records whether the intro has run. Showing again while it is set
 * first plays the outro, then restarts the intro one animation length later. The button is hidden
 * on init and on every outro; showButton fills its label from a text ID.
 */
using UnityEngine;
using UnityEngine.UI;

public class TutorialGUITextBox : TutorialGUI
{
    [Header("Vars")]
    public Vector3 _originalPos;
    public Vector3 _rotationAngle;
    public UIButton _button;
    public bool _animated;

    public override void init()
    {
        _originalPos = transform.position;
        hideButton();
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
            delay += _animationDuration;
            base.show(show, delay, force);
            if (!force)
            {
                // Cleared before scheduling, so a show arriving before the outro fires starts a
                // fresh intro.
                _animated = false;
                _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
                AdminID.getNextValidID(),
                delay - _animationDuration,
                finishAnimation,
                delay - _animationDuration, 1).id;
            }
            else
            {
                // A forced hide stops running actions at once, without the fade-out.
                Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget(transform);
                _animated = false;
            }
            return true;
        }
        return false;
    }

    public override void startAnimation()
    {
        if (_animated)
        {
            finishAnimation();
            // Replays itself once the outro has had time to run. finishAnimation has cleared
            // _animated by then, so the second call takes the intro branch.
            _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
            AdminID.getNextValidID(),
            _animationDuration,
            startAnimation,
            _animationDuration, 1).id;
        }
        else
        {
            _animated = true;
            // Starts rotated by the negative angle and rotates by z back to zero, while scaling
            // from 0 to 1 and fading in over the same duration.
            transform.localEulerAngles = -_rotationAngle;
            Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCRotateBy(_animationDuration, _rotationAngle.z), transform, false);

            transform.position = _originalPos;
            Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCFadeIn(_animationDuration), GetComponent<Image>(), false);

            transform.localScale = Vector3.zero;
            Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCScaleTo(_animationDuration, 1), transform, false);
            // Sets the scale exactly to 1 once the scale tween has finished, 0.01 s after its
            // duration.
            _invokeId = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(
                AdminID.getNextValidID(),
                _animationDuration + 0.01f,
                setOriginalScale,
                _animationDuration + 0.01f, 1).id;
        }
    }

    public override void finishAnimation()
    {
        hideButton();
        if (gameObject == null || !enabled)
        {
            return;
        }
        _animated = false;
        Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCFadeOut(_animationDuration), GetComponent<Image>(), false);
        Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCScaleTo(_animationDuration, 0), transform, false);
        Cocos2D.CCActionManager.Instance.AddAction(new Cocos2D.CCScaleTo(_animationDuration, 0), transform, false);
    }

    public void setOriginalScale()
    {
        transform.localScale = Vector3.one;
    }

    public Button getButton()
    {
        return _button;
    }

    public void showButton(TID textTID)
    {
        _button.gameObject.SetActive(true);
        _button.GetComponentInChildren<TMPro.TextMeshProUGUI>().text = TextModel.findByNameAndReplaceLbs(textTID);
    }

    public void hideButton()
    {
        _button.gameObject.SetActive(false);
    }

    void OnDestroy()
    {
        if (Cocos2D.CCActionManager.Instance != null)
        {
            Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget(transform);
            Cocos2D.CCActionManager.Instance.RemoveAllActionsFromTarget(transform.GetComponent<Image>());
        }
        // Unloads the box's sprite when it is destroyed.
        Resources.UnloadAsset(GetComponent<Image>().sprite);
    }
}
