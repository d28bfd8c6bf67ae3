/*
 * Handler for delegates that receive the whole touch array each phase. It adds no state to the
 * base handler, and its factory only runs the base initialization.
 */
using UnityEngine;

public class StandardMouseTouchHandler : MouseTouchHandler
{
    public StandardMouseTouchHandler() : base()
    {
    }

    public static StandardMouseTouchHandler handlerWithDelegate(IMouseTouchDelegate pDelegate, int nPriority)
    {
        StandardMouseTouchHandler pHandler = new StandardMouseTouchHandler();
        pHandler.initWithDelegate(pDelegate, nPriority);

        return pHandler;
    }
    /// <summary>
    /// Hides the base method and forwards to it, so the result is always true.
    /// </summary>
    bool initWithDelegate(IMouseTouchDelegate pDelegate, int nPriority)
    {
        if (base.initWithDelegate(pDelegate, nPriority))
        {
            return true;
        }

        return false;
    }
}
