/*
 * Converts Unity touches each frame into MouseTouch arrays and delivers them to two
 * priority-ordered lists of listeners. Update tracks one finger id: a Began touch starts a
 * gesture, and Ended or Canceled ends it. Each phase is routed through
 * touchesBegan/Moved/Ended/Cancelled into touches. touches first lets targeted handlers claim each
 * touch on Began and then get per-touch events for the touches they claimed, dropping swallowed
 * touches from the shared set, and then hands the remaining set to every standard handler. While
 * touches runs, bLocked is set, so add, remove and remove-all requests are queued and applied once
 * delivery finishes.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using UnityEngine;

public partial class MouseTouchDispatcher : SingletonMono<MouseTouchDispatcher>
{
    /// <summary>
    /// Holds a label naming the last per-touch action delivered to a targeted handler; touches
    /// writes it but never reads it.
    /// </summary>
    protected string prop;
	protected GUIStyle myGUIStyle;
    public float minMovement;
    /// <summary>
    /// When false, the four touchesX entry points drop events without calling touches.
    /// </summary>
    protected bool bDispatchEvents;
    /// <summary>
    /// bToRemove, bToAdd and bToQuit are set only while bLocked, to mark that queued removals,
    /// queued additions or a full clear must be applied after the current delivery.
    /// </summary>
    protected bool bToRemove;
    protected bool bToAdd;
    protected bool bToQuit;
    /// <summary>
    /// True only for the duration of touches; the add and remove methods check it and queue their
    /// change instead of modifying lists that touches is enumerating, which would make the foreach
    /// throw.
    /// </summary>
    protected bool bLocked;

    /// <summary>
    /// Phase values double as indices into sHandlerHelperData and as the uIndex passed to touches,
    /// so the first four must stay 0..3; touches asserts uIndex &lt; 4.
    /// </summary>
    public enum Action
    {
        CCTOUCHBEGAN = 0,
        CCTOUCHMOVED = 1,
        CCTOUCHENDED = 2,
        CCTOUCHCANCELLED = 3,
        ccTouchMax		//!< Max value.
    }

    /// <summary>
    /// Lower numbers sort earlier in the handler lists, so a MENU (0) handler is offered touches
    /// before a LAYER (100) handler.
    /// </summary>
    public enum Priority
    {
        MENU = 0,
        LAYER = 100
    }

    /// <summary>
    /// Wraps an Action value as an int; touches reads type to pick which delegate callback to
    /// invoke.
    /// </summary>
    public class TouchHandlerHelperData
    {
        public int type;

        public TouchHandlerHelperData(int type)
        {
            this.type = type;
        }
    }

    /// <summary>
    /// Indexed by Action value; Awake fills one entry per phase so that sHandlerHelperData[i].type
    /// equals i.
    /// </summary>
    protected TouchHandlerHelperData[] sHandlerHelperData;

    #region Receivers

    /// <summary>
    /// Handlers offered single touches that they may claim and swallow; kept sorted ascending by
    /// priority.
    /// </summary>
    protected IList<TargetedMouseTouchHandler> targetedHandlers = new List<TargetedMouseTouchHandler>(8);

    /// <summary>
    /// Handlers that receive the whole, possibly reduced, touch array for each phase; also kept
    /// ascending by priority.
    /// </summary>
    protected IList<StandardMouseTouchHandler> standardHandlers = new List<StandardMouseTouchHandler>(8);

    /// <summary>
    /// Additions and removals requested while bLocked; touches drains both after delivery, removals
    /// first.
    /// </summary>
    protected IList<MouseTouchHandler> handlersToAdd = new List<MouseTouchHandler>(8);

    protected IList<MouseTouchHandler> handlersToRemove = new List<MouseTouchHandler>(8);

    #endregion

    /// <summary>
    /// Builds a left-aligned GUIStyle into myGUIStyle; Awake does not call it.
    /// </summary>
    protected void awake()
    {
        myGUIStyle = new GUIStyle();
		myGUIStyle.alignment = TextAnchor.MiddleLeft;
    }

    /// <summary>
    /// Resets every deferral flag to idle and builds the four helper entries that touches indexes
    /// by phase.
    /// </summary>
    public override void Awake()
    {
        base.Awake();
        bDispatchEvents = true;
        bToRemove = false;
        bToAdd = false;
        bToQuit = false;
        bLocked = false;
        sHandlerHelperData = new TouchHandlerHelperData[4];
        int ccTouchBegan = (int)(Action.CCTOUCHBEGAN);
        int ccTouchMoved = (int)(Action.CCTOUCHMOVED);
        int ccTouchEnded = (int)(Action.CCTOUCHENDED);
        int ccTouchCancelled = (int)(Action.CCTOUCHCANCELLED);
        sHandlerHelperData[ccTouchBegan] = new TouchHandlerHelperData(ccTouchBegan);
        sHandlerHelperData[ccTouchMoved] = new TouchHandlerHelperData(ccTouchMoved);
        sHandlerHelperData[ccTouchEnded] = new TouchHandlerHelperData(ccTouchEnded);
        sHandlerHelperData[ccTouchCancelled] = new TouchHandlerHelperData(ccTouchCancelled);
    }

    public bool isDispatchEvents()
    {
        return bDispatchEvents;
    }

    public void setDispatchEvents(bool bDispatchEvents)
    {
        this.bDispatchEvents = bDispatchEvents;
    }

    /// <summary>
    /// Inserts handler at the index equal to the number of entries with strictly lower priority. In
    /// an ascending list this keeps the order and places it ahead of existing entries with the same
    /// priority. Example: priorities [0, 100, 100] plus a new 100 gives u = 1, so it lands before
    /// both existing 100s. If any entry already wraps the same delegate, it asserts and returns
    /// without inserting, so a delegate appears at most once per list.
    /// </summary>
    public void forceAddHandler(MouseTouchHandler handler, IList<MouseTouchHandler> array)
    {
        int u = 0;

        foreach (var h in array)
        {
            if (h.getPriority() < handler.getPriority())
            {
                ++u;
            }

            if (h.getDelegate() == handler.getDelegate())
            {
                DebugUtils.Assert(false, string.Empty);
                return;
            }
        }

        array.Insert(u, handler);
    }

    /// <summary>
    /// Same insertion and duplicate rule as the base overload, typed for standardHandlers.
    /// </summary>
    public void forceAddHandler(StandardMouseTouchHandler handler, IList<StandardMouseTouchHandler> array)
    {
        int u = 0;

        foreach (var h in array)
        {
            if (h.getPriority() < handler.getPriority())
            {
                ++u;
            }

            if (h.getDelegate() == handler.getDelegate())
            {
                DebugUtils.Assert(false, string.Empty);
                return;
            }
        }

        array.Insert(u, handler);
    }

    /// <summary>
    /// Same insertion and duplicate rule as the base overload, typed for targetedHandlers.
    /// </summary>
    public void forceAddHandler(TargetedMouseTouchHandler handler, IList<TargetedMouseTouchHandler> array)
    {
        int u = 0;

        foreach (var h in array)
        {
            if (h.getPriority() < handler.getPriority())
            {
                ++u;
            }

            if (h.getDelegate() == handler.getDelegate())
            {
                DebugUtils.Assert(false, string.Empty);
                return;
            }
        }

        array.Insert(u, handler);
    }

    /// <summary>
    /// Wraps the delegate in a new standard handler. When unlocked it is inserted at once;
    /// otherwise it is queued and bToAdd is set so touches inserts it after delivery.
    /// </summary>
    public void addStandardDelegate(IMouseTouchDelegate pDelegate, int nPriority)
    {
        StandardMouseTouchHandler handler = StandardMouseTouchHandler.handlerWithDelegate(pDelegate, nPriority);

        if (!this.bLocked)
        {
            forceAddHandler(handler, standardHandlers);
        }
        else
        {
            if (handlersToRemove.Contains(handler))
            {
                handlersToRemove.Remove(handler);
                return;
            }

            handlersToAdd.Add(handler);
            bToAdd = true;
        }
    }

    /// <summary>
    /// Linear scan that compares delegates by reference and returns true at the first match.
    /// </summary>
    bool containsValue(IList<MouseTouchHandler> array, IMouseTouchDelegate idelegate)
    {
        for (int i = 0; i < array.Count; i++)
        {
            if (array[i].getDelegate() == idelegate)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// Removes only the first handler wrapping idelegate, then stops.
    /// </summary>
    void removeValue(IList<MouseTouchHandler> array, IMouseTouchDelegate idelegate)
    {
        for (int i = 0; i < array.Count; i++)
        {
            MouseTouchHandler item = array[i];

            if (item.getDelegate() == idelegate)
            {
                array.RemoveAt(i);
                break;
            }
        }
    }

    /** Adds a targeted delegate for MouseTouch events.
    @param pDelegate The MouseTouch delegate to add
    @param nPriority    The priority of the delegate
    @param bSwallowsTouches    Whether or not the delegate will swallow the touch event
    */
    public void addTargetedDelegate(IMouseTouchDelegate pDelegate, int nPriority, bool bSwallowsTouches)
    {
        TargetedMouseTouchHandler handler = TargetedMouseTouchHandler.handlerWithDelegate(pDelegate, nPriority, bSwallowsTouches);

        // While touches is running, the handler is queued instead of inserted, so targetedHandlers
        // is not modified during its enumeration.
        if (!this.bLocked)
        {
            forceAddHandler(handler, targetedHandlers);
        }
        else
        {
            if (handlersToRemove.Contains(handler))
            {
                handlersToRemove.Remove(handler);
                return;
            }

            handlersToAdd.Add(handler);
            bToAdd = true;
        }
    }

    /// <summary>
    /// Removes at most one handler for pDelegate from each list. The break right after Remove is
    /// required, because continuing a foreach over a modified List throws.
    /// </summary>
    public void forceRemoveDelegate(IMouseTouchDelegate pDelegate)
    {
        foreach (var handler in standardHandlers)
        {
            if (handler.getDelegate() == pDelegate)
            {
                standardHandlers.Remove(handler);
                break;
            }
        }

        foreach (var handler in targetedHandlers)
        {
            if (handler.getDelegate() == pDelegate)
            {
                targetedHandlers.Remove(handler);
                break;
            }
        }
    }

    public void removeDelegate(IMouseTouchDelegate pDelegate)
    {
        if (pDelegate == null)
        {
            return;
        }

        if (!this.bLocked)
        {
            this.forceRemoveDelegate(pDelegate);
        }
        else
        {
            // If an addition for this delegate is still pending, cancelling it is enough.
            // Otherwise a placeholder handler with priority 0 records the delegate, and only its
            // delegate is read when the queue is drained.
            MouseTouchHandler handler = findHandler(handlersToAdd, pDelegate);

            if (handler != null)
            {
                handlersToAdd.Remove(handler);
                return;
            }

            handlersToRemove.Add(MouseTouchHandler.handlerWithDelegate(pDelegate, 0));
            bToRemove = true;
        }
    }

    /// <summary>
    /// Clears both lists immediately and leaves the pending add and remove queues as they are.
    /// </summary>
    public void forceRemoveAllDelegates()
    {
        standardHandlers.Clear();
        targetedHandlers.Clear();
    }

    /// <summary>
    /// During delivery only bToQuit is set. touches clears both lists after applying queued
    /// removals and additions, so handlers added during that delivery are cleared as well.
    /// </summary>
    public void removeAllDelegates()
    {
        if (!this.bLocked)
        {
            forceRemoveAllDelegates();
        }
        else
        {
            bToQuit = true;
        }
    }

    /// <summary>
    /// Returns the first handler in array wrapping pDelegate, or null; both arguments are asserted
    /// non-null.
    /// </summary>
    public MouseTouchHandler findHandler(IList<MouseTouchHandler> array, IMouseTouchDelegate pDelegate)
    {
        DebugUtils.Assert(array != null && pDelegate != null, string.Empty);

        foreach (var handler in array)
        {
            if (handler.getDelegate() == pDelegate)
            {
                return handler;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns the handler wrapping pDelegate in the targeted list, else in the standard list, or
    /// null.
    /// </summary>
    public MouseTouchHandler findHandler(IMouseTouchDelegate pDelegate)
    {
        foreach (var handler in targetedHandlers)
        {
            if (handler.getDelegate() == pDelegate)
            {
                return handler;
            }
        }

        foreach (var handler in standardHandlers)
        {
            if (handler.getDelegate() == pDelegate)
            {
                return handler;
            }
        }

        return null;
    }

    // 重新排列handler.
    public void rearrangeHandlers(List<MouseTouchHandler> array)
    {
        array.Sort();
    }

    /// <summary>
    /// Changes a delegate's priority and re-sorts both lists, because forceAddHandler positions an
    /// entry only when it is inserted.
    /// </summary>
    public void setPriority(int nPriority, IMouseTouchDelegate pDelegate)
    {
        DebugUtils.Assert(pDelegate != null, string.Empty);

        MouseTouchHandler handler = findHandler(pDelegate);

        DebugUtils.Assert(handler != null, string.Empty);

        if (handler.getPriority() != nPriority)
        {
            handler.setPriority(nPriority);
            ((List<TargetedMouseTouchHandler>)targetedHandlers).Sort((a, b) => a.getPriority().CompareTo(b.getPriority()));
            ((List<StandardMouseTouchHandler>)standardHandlers).Sort((a, b) => a.getPriority().CompareTo(b.getPriority()));
        }
    }

    public void touches(MouseTouch[] touches, int uIndex)
    {
        // uIndex is an Action value from 0 to 3 and also indexes sHandlerHelperData.
        DebugUtils.Assert(uIndex >= 0 && uIndex < 4, string.Empty);

        MouseTouch[] touchesToShare = touches;
        // Locks the lists for the rest of delivery, so add and remove calls made from inside
        // delegate callbacks are queued until the unlock below.
        bLocked = true;

        // optimization to prevent a mutable copy when it is not necessary

        int targetedHandlersCount = targetedHandlers.Count;
        int standardHandlersCount = standardHandlers.Count;
        // A copy is needed only when both kinds of handler exist, because only then can swallowed
        // touches have to be hidden from standard handlers. With only targeted handlers, the
        // shared array is never handed on; with only standard handlers, nothing is swallowed.
        bool needsMutableCopy = targetedHandlersCount > 0 && standardHandlersCount > 0;

        if (needsMutableCopy)
        {
            touchesToShare = new MouseTouch[touches.Length];
            Array.Copy(touches, touchesToShare, touches.Length);
        }

        TouchHandlerHelperData helper = sHandlerHelperData[uIndex];
		MouseTouch pTouch;

        // Each touch is offered to the targeted handlers in priority order; the inner loop stops
        // at the first handler that claims the touch and swallows it.
        if (targetedHandlersCount > 0)
        {
            for (int i = 0; i < touches.Length; i++)
            {
                pTouch = touches[i];
                foreach (var handler in targetedHandlers)
                {
                    bool claimed = false;
                    // On Began every handler is asked; a true return records the touch in that
                    // handler's claimed list so that later phases reach it.
                    if (uIndex == 0)
                    {
                        claimed = handler.getDelegate().onTouchBegan(pTouch);
                        if (claimed)
                        {
                            handler.getClaimedTouches().Add(pTouch);
                        }
                    }
                    else if (handler.claimedTouchesContainsTouch(pTouch))
                    {
                        // In later phases only handlers that claimed a touch with the same
                        // fingerId get it. Ended and Cancelled also drop it from the claimed list,
                        // so that finger must begin again before the handler sees it.
                        claimed = true;

                        switch (helper.type)
                        {
                            case (int)(Action.CCTOUCHMOVED):
                                handler.getDelegate().onTouchMoved(pTouch);

                                prop = "InputManager::onTouchesMoved";
                                break;
                            case (int)(Action.CCTOUCHENDED):
                                handler.getDelegate().onTouchEnded(pTouch);
                                handler.claimedTouchesRemoveTouch(pTouch);

                                prop = "InputManager::onTouchesEnded";
                                break;
                            case (int)(Action.CCTOUCHCANCELLED):
                                handler.getDelegate().onTouchCancelled(pTouch);
                                handler.claimedTouchesRemoveTouch(pTouch);

                                prop = "InputManager::onTouchesCancelled";
                                break;
                        }
                    }

                    // Swallowing drops every touch with this fingerId from touchesToShare.
                    // Example: touches with fingerIds 0 and 1, where a swallowing handler claims
                    // 0, leave standard handlers seeing only finger 1.
                    if (claimed && handler.isSwallowsTouches())
                    {
                        if (needsMutableCopy)
                        {
                            touchesToShare = touchesToShare.Where(val => val.fingerId != pTouch.fingerId).ToArray();
                        }

                        break;
                    }
                }
            }
        }


        // Standard handlers are skipped when every touch was swallowed. Otherwise each one, in
        // priority order, gets the same array through the callback that matches the phase.
        if (standardHandlersCount > 0 && touchesToShare.Length > 0)
        {
            foreach (var delegateHandler in standardHandlers)
            {
                switch (helper.type)
                {
                    case (int)(Action.CCTOUCHBEGAN):
                        delegateHandler.getDelegate().onTouchesBegan(touchesToShare);
                        break;
                    case (int)(Action.CCTOUCHMOVED):
                        delegateHandler.getDelegate().onTouchesMoved(touchesToShare);
                        break;
                    case (int)(Action.CCTOUCHENDED):
                        delegateHandler.getDelegate().onTouchesEnded(touchesToShare);
                        break;
                    case (int)(Action.CCTOUCHCANCELLED):
                        delegateHandler.getDelegate().onTouchesCancelled(touchesToShare);
                        break;
                }
            }
        }

        if (needsMutableCopy)
        {
            touchesToShare = null;
        }

        // Unlocking before the queues are drained lets forceRemoveDelegate and forceAddHandler
        // change the lists directly.
        bLocked = false;

        // Queued removals are applied before queued additions, and a pending remove-all runs last,
        // clearing even the handlers just added.
        if (bToRemove)
        {
            bToRemove = false;

            for (int i = 0; i < handlersToRemove.Count; i++)
            {
                forceRemoveDelegate(handlersToRemove[i].getDelegate());
            }

            handlersToRemove.Clear();
        }

        if (bToAdd)
        {
            bToAdd = false;

            foreach (var h in handlersToAdd)
            {
                // Queued handlers are split by runtime type: targeted ones go to targetedHandlers,
                // and every other handler is cast to StandardMouseTouchHandler.
                var tempHandler = h as TargetedMouseTouchHandler;
                if (tempHandler != null)
                {
                    forceAddHandler(tempHandler, targetedHandlers);
                }
                else
                {
                    forceAddHandler((StandardMouseTouchHandler)h, standardHandlers);
                }
            }

            handlersToAdd.Clear();
        }

        if (bToQuit)
        {
            bToQuit = false;
            forceRemoveAllDelegates();
        }
    }

    public void touchesBegan(MouseTouch[] touchesArray)
    {
        // Each entry point does nothing while bDispatchEvents is false.
        if (bDispatchEvents)
        {
            touches(touchesArray, (int)Action.CCTOUCHBEGAN);
        }
    }

    public void touchesMoved(MouseTouch[] touchesArray)
    {
        if (bDispatchEvents)
        {
            touches(touchesArray, (int)Action.CCTOUCHMOVED);
        }
    }

    public void touchesEnded(MouseTouch[] touchesArray)
    {
        if (bDispatchEvents)
        {
            touches(touchesArray, (int)Action.CCTOUCHENDED);
        }
    }

    public void touchesCancelled(MouseTouch[] touchesArray)
    {
        if (bDispatchEvents)
        {
            touches(touchesArray, (int)Action.CCTOUCHCANCELLED);
        }
    }

    bool checkMouse = false;

    bool lastCheckMouse = false;

    /// <summary>
    /// The finger currently being tracked, or -1 when none. Only that finger's later phases are
    /// forwarded.
    /// </summary>
    int figerId = -1;

    /// <summary>
    /// Set when this frame had touches, so that Update processes mouseTouches once and then clears
    /// it.
    /// </summary>
    bool existTouches = false;

	MouseTouch[] mouseTouches;

	private MouseTouch mouseTouch;

	private Vector3 lastMousePosition;

    /// <summary>
    /// A Began touch is forwarded only when no finger is tracked, and it then becomes the tracked
    /// finger. Example: finger 0 begins, then finger 1 begins while 0 is held; finger 1's Began is
    /// ignored. Stationary touches are never forwarded. Every forwarded call passes the whole
    /// array, not only the tracked touch.
    /// </summary>
    void Update()
    {
        if (Input.touchCount > 0)
        {
            existTouches = true;
            mouseTouches = touches2MouseTouches(Input.touches);
        }

        if (existTouches)
        {
            existTouches = false;

            for (int i = 0; i < mouseTouches.Length; i++)
            {
                mouseTouch = mouseTouches[i];

                if (mouseTouch.phase == TouchPhase.Began && figerId == -1)
                {
                    figerId = mouseTouch.fingerId;
                    touchesBegan(mouseTouches);

                }
                else
                {
                    if (mouseTouch.fingerId == figerId)
                    {
                        if (mouseTouch.phase == TouchPhase.Moved)
                        {
                            touchesMoved(mouseTouches);
                        }
                        else if (mouseTouch.phase == TouchPhase.Ended)
                        {
                            touchesEnded(mouseTouches);
                            figerId = -1;
                        }
                        else if (mouseTouch.phase == TouchPhase.Canceled)
                        {
                            touchesCancelled(mouseTouches);
                            figerId = -1;
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Returns one MouseTouch per Touch, with the same length and order.
    /// </summary>
    public MouseTouch[] touches2MouseTouches(Touch[] touches)
    {
        MouseTouch[] mtouches = new MouseTouch[touches.Length];

        for (int i = 0; i < mtouches.Length; i++)
        {
            mtouches[i] = touch2MouseTouch(touches[i]);
        }

        return mtouches;
    }

    /// <summary>
    /// Field-for-field copy of a Unity Touch into a new MouseTouch.
    /// </summary>
    public MouseTouch touch2MouseTouch(Touch touch)
    {
        MouseTouch mouseTouch = new MouseTouch()
        {
            deltaPosition = touch.deltaPosition,
            deltaTime = touch.deltaTime,
            fingerId = touch.fingerId,
            phase = touch.phase,
            position = touch.position,
            rawPosition = touch.rawPosition,
            tapCount = touch.tapCount
        };
        return mouseTouch;
    }

    /// <summary>
    /// Builds a touch from mouse input with a fixed fingerId of 10. The phase is Began on the frame
    /// the left button goes down. Otherwise it is Moved when the pointer moved more than one pixel
    /// (squared distance over 1), else Stationary; this method never yields Ended.
    /// lastMousePosition is updated on each call, so deltaPosition is measured from the previous
    /// call.
    /// </summary>
    public MouseTouch mouse2MouseTouch()
    {
        var mouseTouch = new MouseTouch();
        mouseTouch.fingerId = 10;
        mouseTouch.position = Input.mousePosition;
        mouseTouch.deltaTime = Time.deltaTime;
        mouseTouch.deltaPosition = Input.mousePosition - lastMousePosition;
        mouseTouch.phase = Input.GetMouseButtonDown(0) ? TouchPhase.Began : mouseTouch.deltaPosition.sqrMagnitude > 1 ? TouchPhase.Moved : TouchPhase.Stationary;
        mouseTouch.tapCount = 1;
        lastMousePosition = mouseTouch.position;
        return mouseTouch;
    }
}
