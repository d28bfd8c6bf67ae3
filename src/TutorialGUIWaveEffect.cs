/*
 * Tutorial wave effect that, on show, calls the base showDelayed after _timeShowing seconds
 * through GlobalTimePlanner. timeElapsed first holds the real start time; once showDelayed runs,
 * it holds the real seconds that passed in between. Hiding does nothing further here.
 */
using UnityEngine;

public class TutorialGUIWaveEffect : TutorialGUI {

    float _timeShowing = 0f;
    float timeElapsed;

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
        _showDelayed = false;
        SingletonMono<GlobalTimePlanner>.Instance.callInXSeconds(showDelayed, _timeShowing);
        timeElapsed = Time.realtimeSinceStartup;
    }

    public override void showDelayed()
    {
        base.showDelayed();
        timeElapsed = Time.realtimeSinceStartup - timeElapsed;
    }

    public override void finishAnimation()
    {
        if (!enabled)
        {
            return;
        }
    }

    public void setTimeShowing(float timeShowing)
    {
        _timeShowing = timeShowing;
    }
}
