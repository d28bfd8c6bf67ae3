/*
 * Base handler that pairs a touch delegate with an integer priority and orders handlers by that
 * priority for sorting. The dispatcher compares handlers by their delegate reference, so the
 * delegate, not the handler object, identifies a registration.
 */
using System;
using UnityEngine;

public class MouseTouchHandler : IComparable<MouseTouchHandler>
{
    protected IMouseTouchDelegate pDelegate;

    protected int nPriority;

    /// <summary>
    /// initWithDelegate resets this to 0; the dispatcher never reads it.
    /// </summary>
    protected int nEnabledSelectors;

    public MouseTouchHandler()
    {
    }

    public IMouseTouchDelegate getDelegate()
    {
        return pDelegate;
    }

    public void setDelegate(IMouseTouchDelegate iDelegate)
    {
        pDelegate = iDelegate;
    }

    public int getPriority()
    {
        return nPriority;
    }

    public void setPriority(int nPriority)
    {
        this.nPriority = nPriority;
    }

    public int getEnabledSelectors()
    {
        return nEnabledSelectors;
    }

    public void setEnalbedSelectors(int nValue)
    {
        nEnabledSelectors = nValue;
    }

    public static MouseTouchHandler handlerWithDelegate(IMouseTouchDelegate pDelegate, int nPriority)
    {
        MouseTouchHandler pHandler = new MouseTouchHandler();

        pHandler.initWithDelegate(pDelegate, nPriority);

        return pHandler;
    }

    /// <summary>
    /// Asserts that the delegate is non-null, stores it with its priority and always returns true.
    /// </summary>
    public bool initWithDelegate(IMouseTouchDelegate pDelegate, int nPriority)
    {
        DebugUtils.Assert(pDelegate != null, "touch delegate should not be null");

        this.pDelegate = pDelegate;
        this.nPriority = nPriority;

        nEnabledSelectors = 0;
        return true;
    }

    /// <summary>
    /// Orders ascending by priority with null first. It never returns 0, so equal priorities
    /// compare as less.
    /// </summary>
    public int CompareTo(MouseTouchHandler other)
    {
        if (other == null)
        {
            return 1;
        }

        if (nPriority > other.getPriority())
        {
            return 1;
        }

        return -1;
    }
}
