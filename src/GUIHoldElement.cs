/*
 * Turns taps and press-and-hold on a UI element into calls of a listener. A tap fires the listener
 * once. A press starts a delay of _startHold seconds, after which the element enters holding mode
 * and fires repeatedly, each call scheduling the next one through a coroutine. The interval
 * switches to _speed01 and then _speed02 once the fire count reaches the configured thresholds.
 * Leaving the element, losing clickability or destroying the object ends the hold and calls the
 * optional finish listener. While the tutorial plays, clickability is read from a separate flag.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.EventSystems;
using Cocos2D;
using CodeStage.AntiCheat.ObscuredTypes;

public class GUIHoldElement : MonoBehaviour, IPointerClickHandler, IPointerDownHandler, IPointerExitHandler
{
    [Header("Timing")]
    public float _startHold;
    public float _initialSpeed;

    [Header("Aceleration")]
    public int _amountStartSpeed01;
    public float _speed01;

    public int _amountStartSpeed02;
    public float _speed02;

    [Header("Movement Factor")]
    public float _movementFactor = 5f;

    [Header("Debug")]
    public bool _holding;
    private float _spawnSpeed;
    /// <summary>
    /// Number of fires since the hold began.
    /// </summary>
    private ObscuredInt _numTimes;

    public GenericDelegates.VoidDelegate _createListener;
    public GenericDelegates.VoidDelegate _finishHoldListener;
    public bool _clickable;
    public bool _clickableTutorial = true;

    Coroutine _coroutine;

    /// <summary>
    /// Stops the callback from running if the delay resumes after a cancel.
    /// </summary>
    bool _stopDelayCo;

    GUITrainTabTouchDetector _touchDetector;

    /// <summary>
    /// createListener is called without a null check, so it is required; finishHoldListener is
    /// optional.
    /// </summary>
    public void init(GenericDelegates.VoidDelegate createListener, GenericDelegates.VoidDelegate finishHoldListener = null)
    {
        _createListener = createListener;
        _finishHoldListener = finishHoldListener;

        if (_amountStartSpeed01 == 0)
        {
            _amountStartSpeed01 = int.MaxValue;
        }

        if (_amountStartSpeed02 == 0)
        {
            _amountStartSpeed02 = int.MaxValue;
        }

        setClickable(true);
        setClickableInTutorial(true);
    }

    public void OnPointerDown(PointerEventData eventData)
    {
        if (!isClickable())
        {
            return;
        }

        if (!_holding)
        {
            cancelDelayCo();
            // The pending delay is cancelled first, so only one delay is pending at a time.
            _coroutine = StartCoroutine(delayCo(_startHold, startToCreateElement));
        }
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        if (!isClickable())
        {
            return;
        }

        if (!_holding)
        {
            // With a touch detector, the tap is dropped when hasToDisable rejects the press and
            // release positions.
            if (_touchDetector == null)
            {
                createElement();
            }
            else if (!_touchDetector.hasToDisable(eventData.pressPosition, eventData.position))
                createElement();
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        // Leaving the element ends any hold and resets the counters.
        finish();
    }

    private void startToCreateElement()
    {
        if (!isClickable())
        {
            return;
        }

        if (!_holding)
        {
            _holding = true;
            _numTimes = 0;
            _spawnSpeed = _initialSpeed;
            createElement();
        }
    }

    public void finishCreateElements()
    {
        resetVars();

        if (_finishHoldListener != null)
        {
            _finishHoldListener();
        }
    }

    public void resetVars()
    {
        _holding = false;
        cancelDelayCo();
        _spawnSpeed = _initialSpeed;
        _numTimes = 0;
    }

    private void createElement()
    {
        if (!isClickable())
        {
            return;
        }

        string effectName = "GUIButtonEffect";
        Locator.getEffectSys().playEffect(effectName);

        CCScaleTo scaleUp = new CCScaleTo(0.05f, 1.1f); ;
        CCScaleTo scaleDown = new CCScaleTo(0.05f, 1);
        CCSequence sequence = new CCSequence(scaleUp, scaleDown);

        Singleton<CCActionManager>.Instance.AddAction(sequence, transform);

        // Example: with thresholds 5 and 15, intervals scheduled after fires 0–4 use
        // _initialSpeed, after fires 5–14 use _speed01, and from fire 15 on use _speed02.
        if (_numTimes >= _amountStartSpeed01 && _numTimes < _amountStartSpeed02)
        {
            _spawnSpeed = _speed01;
        }
        else if (_numTimes >= _amountStartSpeed02)
        {
            _spawnSpeed = _speed02;
        }

        _createListener();

        _numTimes++;

        // A tap is not a hold, so it ends at once. This cancels the pending press delay and still
        // calls the finish listener.
        if (_holding)
        {
            cancelDelayCo();
            _coroutine = StartCoroutine(delayCo(_spawnSpeed, createElement));
        }
        else
        {
            finishCreateElements();
        }
    }

    private void OnDestroy()
    {
        onDestroy();
    }

    private void onDestroy()
    {
        // Skipped while the application reloads or quits.
        if (GameApplication.reLoading || GameApplication.quitting)
        {
            return;
        }

        cancelDelayCo();

        finishCreateElements();
    }

    public void setClickableInTutorial(bool clickable)
    {
        // Only takes effect while the tutorial is playing; otherwise the call is ignored.
        if (SingletonMono<GameInfo>.Instance != null && SingletonMono<GameInfo>.Instance.playingTutorial)
        {
            _clickableTutorial = clickable;

            if (!isClickable())
            {
                finishCreateElements();
            }
        }
    }

    public void setClickable(bool clickable)
    {
        _clickable = clickable;

        if (!isClickable())
        {
            finishCreateElements();
        }
    }

    public bool isClickable()
    {
        if (SingletonMono<GameInfo>.Instance != null && SingletonMono<GameInfo>.Instance.playingTutorial)
        {
            return _clickableTutorial;
        }

        return _clickable;
    }

    public bool finish()
    {
        // Always returns false.
        finishCreateElements();

        return false;
    }

    public bool isHolding()
    {
        return _holding;
    }

    public void OnDisable()
    {

    }

    public IEnumerator delayCo(float timer, System.Action callWhenFinish)
    {
        _stopDelayCo = false;
        yield return new WaitForSeconds(timer);

        if(!_stopDelayCo)
            callWhenFinish();
    }

    internal void setTouchDetector(GUITrainTabTouchDetector touchDetector)
    {
        _touchDetector = touchDetector;
    }

    private void cancelDelayCo()
    {
        if (_coroutine != null)
        {
            StopCoroutine(_coroutine);
        }
        // StopAllCoroutines stops every coroutine on this component, not only _coroutine, and the
        // flag blocks any callback that is still pending.
        StopAllCoroutines();
        _stopDelayCo = true;
    }
}
