/*
 * Handler for delegates that claim single touches: it records the touches its delegate accepted on
 * Began and whether a claim hides that touch from later handlers. Claimed touches are matched by
 * fingerId, not by identity, so a later MouseTouch for the same finger is recognised.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetedMouseTouchHandler : MouseTouchHandler
{
    bool bSwallowsTouches;
    IList<MouseTouch> claimedTouches = new List<MouseTouch>();

    public TargetedMouseTouchHandler()
    {
    }

    public bool isSwallowsTouches()
    {
        return bSwallowsTouches;
    }

    public void setSwallowsTouches(bool bSwallowsTouches)
    {
        this.bSwallowsTouches = bSwallowsTouches;
    }

    public IList<MouseTouch> getClaimedTouches()
    {
        return claimedTouches;
    }

    /// <summary>
    /// True when any claimed touch has the same fingerId.
    /// </summary>
    public bool claimedTouchesContainsTouch(MouseTouch touch)
    {
        for (int i = 0; i < claimedTouches.Count; i++)
        {
            if (claimedTouches[i].fingerId == touch.fingerId) return true;
        }

        return false;
    }

    /// <summary>
    /// Drops the claimed touch recorded for this fingerId, ending the claim.
    /// </summary>
    public void claimedTouchesRemoveTouch(MouseTouch touch)
    {
        for (int i = 0; i < claimedTouches.Count; i++)
        {
            if (claimedTouches[i].fingerId == touch.fingerId)
            {
                claimedTouches.RemoveAt(i);
            }
        }
    }

    public static TargetedMouseTouchHandler handlerWithDelegate(IMouseTouchDelegate pDelegate, int nPriority, bool bSwallow)
    {
        TargetedMouseTouchHandler pHandler = new TargetedMouseTouchHandler();
        pHandler.initWithDelegate(pDelegate, nPriority, bSwallow);
        return pHandler;
    }

    /// <summary>
    /// Runs the base initialization, then starts an empty claimed list and stores the swallow flag.
    /// </summary>
    private bool initWithDelegate(IMouseTouchDelegate pDelegate, int nPriority, bool bSwallow)
    {
        if (initWithDelegate(pDelegate, nPriority))
        {
            claimedTouches = new List<MouseTouch>();
            bSwallowsTouches = bSwallow;
            return true;
        }

        return false;
    }
}
