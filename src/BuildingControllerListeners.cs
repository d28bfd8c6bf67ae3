/*
 * Keeps one lazily created list of delegates per building event for a single controller and calls
 * them when the controller asks. The can-build, selected and left-in-right-position lists take a
 * priority that is used as an insert index; the other lists append. A list that was never created
 * makes its execute method do nothing, or return true for the boolean chains. Every execute loop
 * except the selected one walks from the last index to the first. The can-build and selected
 * chains stop at the first listener that returns false. The delayed variants schedule a private
 * method on GlobalTimePlanner, which re-reads the state from the controller when it fires. dispose
 * drops the controller and empties every list.
 */
using System.Collections.Generic;

public class BuildingControllerListeners : IListener
{
    #region delegates
    public delegate bool CanBuildListener(bool var);
    public delegate bool SelectedListener(bool var);
    public delegate void StartUpgradeListener();
    public delegate void FinishUpgradeListener(bool finishOk);
    public delegate void FinishLoadListener(bool finishOk);
    public delegate void BuildingLeftInARightPosition();
    public delegate void StartRemoveListener();
    public delegate void FinishRemoveListener();
    public delegate void StartRepairListener();
    public delegate void FinishRepairListener();
    #endregion



    #region Atributtes
    private BattleMapEntityController _battleMapEntityController;

    private List<CanBuildListener> _canBuildListeners;
    private List<BuildingLeftInARightPosition> _buildingLeftInARightPosition;
    private List<SelectedListener> _selectedListeners;

    private List<StartUpgradeListener> _startUpgradeListeners;
    private List<FinishUpgradeListener> _finishUpgradeListeners;

    private List<FinishLoadListener> _finishLoadListener;

    private List<StartRemoveListener> _startRemoveListeners;
    private List<FinishRemoveListener> _finishRemoveListeners;

    private List<StartRepairListener> _startRepairListeners;
    private List<FinishRepairListener> _finishRepairListeners;
    #endregion

    public BuildingControllerListeners(BattleMapEntityController buildingController)
    {
        this._battleMapEntityController = buildingController;
    }

    #region CanBuidlListener

    /// <summary>
    /// priority with value 0 means the first.
    /// With value higher the last.
    /// </summary>
    /// <param name="newListener"></param>
    /// <param name="priority"></param>
    public void addCanBuildListener(CanBuildListener newListener, int priority = 1)
    {
        // A null or empty list is replaced with a new one and the listener is simply added,
        // whatever priority was passed.
        if (this._canBuildListeners == null || (this._canBuildListeners != null && this._canBuildListeners.Count == 0))
        {
            this._canBuildListeners = new List<CanBuildListener>();
            priority = 0;
            this._canBuildListeners.Add(newListener);
            return;
        }

        // Priorities past the end are clamped to an append: with 2 listeners, priority 5 becomes
        // 2. Priority must not be negative, because it goes straight to Insert.
        if (priority > this._canBuildListeners.Count)
        {
            priority = this._canBuildListeners.Count;
        }

        this._canBuildListeners.Insert(priority, newListener);
    }

    public void removeCanBuildListener(CanBuildListener listener)
    {
        if (this._canBuildListeners == null)
        {
            return;
        }

        this._canBuildListeners.Remove(listener);
    }

    public bool executeCanBuildListeners(bool canBuild)
    {
        if (this._canBuildListeners == null)
        {
            return true;
        }

        // Listeners are called from the highest index down, so for [A, B, C] the order is C, B, A.
        // The one inserted at priority 0 is called last, and the first false skips the rest.
        for (int i = this._canBuildListeners.Count - 1; i >= 0; i--)
        {
            if (!this._canBuildListeners[i](canBuild))
            {
                return false;
            }
        }

        return true;
    }

    public void executeCanBuildListenerInXSeconds(bool canBuild, float time)
    {
        // The canBuild argument is not forwarded. The value the listeners see is the controller's
        // canBuild() at the moment the timer fires.
        SingletonMono<GlobalTimePlanner>.Instance.callInXSeconds(this.executeCBL, time);
    }

    private void executeCBL()
    {
        // The controller can be nulled by dispose before the timer fires, so the delayed call then
        // does nothing.
        if (this._battleMapEntityController != null)
            this.executeCanBuildListeners(this._battleMapEntityController.canBuild());
    }

    #endregion

    #region SelectedListener

    /// <summary>
    /// priority with value 0 means the first.
    /// With value higher the last.
    /// </summary>
    /// <param name="newListener"></param>
    /// <param name="priority"></param>
    public void addSelectedListener(SelectedListener newListener, int priority = 1)
    {
        if (this._selectedListeners == null)
        {
            this._selectedListeners = new List<SelectedListener>();
        }

        // Covers a list that exists but was emptied, for example by dispose, so the insert index
        // is 0.
        if (this._selectedListeners.Count == 0)
        {
            priority = 0;
        }

        if (priority > this._selectedListeners.Count)
        {
            priority = this._selectedListeners.Count;
        }

        this._selectedListeners.Insert(priority, newListener);
    }

    public void removeSelectedListener(SelectedListener listener)
    {
        if (this._selectedListeners == null)
        {
            return;
        }

        this._selectedListeners.Remove(listener);
    }

    public bool executeSelectedListeners(bool selected)
    {
        if (this._selectedListeners == null)
        {
            return true;
        }

        // This chain runs from the first index up, unlike the can-build chain. The listener at
        // priority 0 runs first and can veto all later ones.
        for (int i = 0; i < this._selectedListeners.Count; i++)
        {
            if (!this._selectedListeners[i](selected))
            {
                return false;
            }
        }

        return true;
    }

    public void executeSelectedListenerInXSeconds(bool selected, float time)
    {
        // Selection is applied to the controller at once. The listeners run later and read the
        // state back through isSelected().
        this._battleMapEntityController.setSelected(selected, 0);
        SingletonMono<GlobalTimePlanner>.Instance.callInXSeconds(this.executeSL, time);
    }

    private void executeSL()
    {
        if (this._battleMapEntityController != null)
            this.executeSelectedListeners(this._battleMapEntityController.isSelected());
    }

    #endregion

    #region StartUpgradeListener

    public void addStartUpgradeListener(StartUpgradeListener newListener)
    {
        if (this._startUpgradeListeners == null)
        {
            this._startUpgradeListeners = new List<StartUpgradeListener>();
        }

        // Appended in add order, and executed newest first by executeStartUpgradeListener.
        this._startUpgradeListeners.Add(newListener);
    }

    public void removeStartUpgradeListener(StartUpgradeListener listener)
    {
        if (this._startUpgradeListeners == null)
        {
            return;
        }

        this._startUpgradeListeners.Remove(listener);
    }

    public void executeStartUpgradeListener()
    {
        if (this._startUpgradeListeners == null)
        {
            return;
        }

        // Walking backwards means a listener that removes itself only shifts entries that were
        // already called.
        for (int i = this._startUpgradeListeners.Count - 1; i >= 0; i--)
        {
            this._startUpgradeListeners[i]();
        }
    }
    #endregion

    #region FinishUpgradeListener

    public void addFinishUpgradeListener(FinishUpgradeListener newListener)
    {
        if (this._finishUpgradeListeners == null)
        {
            this._finishUpgradeListeners = new List<FinishUpgradeListener>();
        }

        this._finishUpgradeListeners.Add(newListener);
    }

    public void removeFinishUpgradeListener(FinishUpgradeListener listener)
    {
        if (this._finishUpgradeListeners == null)
        {
            return;
        }

        this._finishUpgradeListeners.Remove(listener);
    }

    public void executeFinishUpgradeListener(bool finishOk)
    {
        if (this._finishUpgradeListeners == null)
        {
            return;
        }

        for (int i = this._finishUpgradeListeners.Count - 1; i >= 0; i--)
        {
            // Listeners that remove several entries while they run can leave i past the new Count.
            // This check skips those indices instead of indexing out of range.
            if (i < this._finishUpgradeListeners.Count)
            {
                this._finishUpgradeListeners[i](finishOk);
            }
        }
    }
    #endregion

    public void addFinishLoadListener(FinishLoadListener newListener)
    {
        if (this._finishLoadListener == null)
        {
            this._finishLoadListener = new List<FinishLoadListener>();
        }

        // Appended in add order and executed newest first, with finishOk passed to each listener.
        this._finishLoadListener.Add(newListener);
    }

    public void removeFinishLoadListener(FinishLoadListener listener)
    {
        if (this._finishLoadListener == null)
        {
            return;
        }

        this._finishLoadListener.Remove(listener);
    }

    public void executeFinishLoadListener(bool finishOk)
    {
        if (this._finishLoadListener == null)
        {
            return;
        }

        for (int i = this._finishLoadListener.Count - 1; i >= 0; i--)
        {
            this._finishLoadListener[i](finishOk);
        }
    }

    #region BuildingLeftInARightPositionListener

    /// <summary>
    /// priority with value 0 means the first.
    /// With value higher the last.
    /// </summary>
    /// <param name="newListener"></param>
    /// <param name="priority"></param>
    public void addBuildingLeftInARightPositionListener(BuildingLeftInARightPosition newListener, int priority = 1)
    {
        // A new list forces priority 0, since that is the only valid index in an empty list.
        if (this._buildingLeftInARightPosition == null)
        {
            this._buildingLeftInARightPosition = new List<BuildingLeftInARightPosition>();
            priority = 0;
        }

        if (this._buildingLeftInARightPosition.Count == 0)
        {
            priority = 0;
        }

        // Unlike the other priority lists there is no clamp here, so a non-empty list needs
        // priority between 0 and its current count.
        this._buildingLeftInARightPosition.Insert(priority, newListener);
    }

    public void removeBuildingLeftInARightPositionListener(BuildingLeftInARightPosition listener)
    {
        if (this._buildingLeftInARightPosition == null)
        {
            return;
        }

        this._buildingLeftInARightPosition.Remove(listener);
    }

    public bool executeBuildingLeftInARightPositionListeners()
    {
        if (this._buildingLeftInARightPosition == null)
        {
            return true;
        }

        for (int i = this._buildingLeftInARightPosition.Count - 1; i >= 0; i--)
        {
            this._buildingLeftInARightPosition[i]();
        }

        // The listeners return nothing, so this always returns true after calling each one from
        // last to first.
        return true;
    }
    #endregion

    #region StartRemoveListener
    public void addStartRemoveListener(StartRemoveListener newListener)
    {
        if (this._startRemoveListeners == null)
        {
            this._startRemoveListeners = new List<StartRemoveListener>();
        }

        this._startRemoveListeners.Add(newListener);
    }

    public void addFinishRemoveListener(FinishRemoveListener listener)
    {
        if (this._finishRemoveListeners == null)
        {
            this._finishRemoveListeners = new List<FinishRemoveListener>();
        }

        this._finishRemoveListeners.Add(listener);
    }

    public void executeStartRemoveListener()
    {
        if (this._startRemoveListeners == null)
        {
            return;
        }

        // Called newest first, the same as the other void chains.
        for (int i = this._startRemoveListeners.Count - 1; i >= 0; i--)
        {
            this._startRemoveListeners[i]();
        }
    }

    public void executeFinishRemoveListener()
    {
        if (this._finishRemoveListeners != null)
        {
            // Same reverse order; a missing list is skipped rather than returning early.
            for (int i = this._finishRemoveListeners.Count - 1; i >= 0; i--)
            {
                this._finishRemoveListeners[i]();
            }
        }
    }

    public void removeStartRemoveListener(StartRemoveListener listener)
    {
        if (this._startRemoveListeners != null)
        {
            this._startRemoveListeners.Remove(listener);
        }
    }

    public void removeFinishRemoveListener(FinishRemoveListener listener)
    {
        if (this._finishRemoveListeners != null)
        {
            this._finishRemoveListeners.Remove(listener);
        }
    }
    #endregion

    #region StartRepairListener
    public void addStartRepairListener(StartRepairListener newListener)
    {
        if (this._startRepairListeners == null)
        {
            this._startRepairListeners = new List<StartRepairListener>();
        }

        this._startRepairListeners.Add(newListener);
    }

    public void addFinishRepairListener(FinishRepairListener listener)
    {
        if (this._finishRepairListeners == null)
        {
            this._finishRepairListeners = new List<FinishRepairListener>();
        }

        this._finishRepairListeners.Add(listener);
    }

    public void executeStartRepairListener()
    {
        if (this._startRepairListeners == null)
        {
            return;
        }

        // Called from the last index to the first, so the most recently added repair listener runs
        // first.
        for (int i = this._startRepairListeners.Count - 1; i >= 0; i--)
        {
            this._startRepairListeners[i]();
        }
    }

    public void executeFinishRepairListener()
    {
        if (this._finishRepairListeners != null)
        {
            for (int i = this._finishRepairListeners.Count - 1; i >= 0; i--)
            {
                this._finishRepairListeners[i]();
            }
        }
    }

    public void removeStartRepairListener(StartRepairListener listener)
    {
        if (this._startRepairListeners != null)
        {
            this._startRepairListeners.Remove(listener);
        }
    }

    public void removeFinishRepairListener(FinishRepairListener listener)
    {
        if (this._finishRepairListeners != null)
        {
            this._finishRepairListeners.Remove(listener);
        }
    }

    public void dispose()
    {
        // Nulling the controller turns any pending delayed can-build or selected call into a
        // no-op.
        this._battleMapEntityController = null;

        #region clear
        if (this._canBuildListeners != null)
        {
            // The lists are cleared but kept allocated, so later add calls reuse them. An emptied
            // can-build list goes through the reset path in addCanBuildListener.
            this._canBuildListeners.Clear();
        }

        if (this._buildingLeftInARightPosition != null)
        {
            this._buildingLeftInARightPosition.Clear();
        }

        if (this._selectedListeners != null)
        {
            this._selectedListeners.Clear();
        }

        if (this._startUpgradeListeners != null)
        {
            this._startUpgradeListeners.Clear();
        }

        if (this._finishUpgradeListeners != null)
        {
            this._finishUpgradeListeners.Clear();
        }

        if (this._finishLoadListener != null)
        {
            this._finishLoadListener.Clear();
        }

        if (this._startRemoveListeners != null)
        {
            this._startRemoveListeners.Clear();
        }

        if (this._finishRemoveListeners != null)
        {
            this._finishRemoveListeners.Clear();
        }

        if (this._startRepairListeners != null)
        {
            this._startRepairListeners.Clear();
        }

        if (this._finishRepairListeners != null)
        {
            this._finishRepairListeners.Clear();
        }
        #endregion
    }
    #endregion
}
