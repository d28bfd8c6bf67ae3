/*
 * Shows the main player's remaining shield time as a live countdown. When the main player loads,
 * the current shield end time is applied and OnShieldTimeChanged is subscribed. Each shield change
 * unregisters any previous TimePlanner and, if time remains, registers a new one whose ticks
 * update the label. At zero, the label switches to the no-shield text and the planner is released.
 */
using TMPro;
using UnityEngine;

public class GUIShieldCounter : MonoBehaviour
{
    private TextMeshProUGUI _text;

    /// <summary>
    /// At most one planner is held; its id is what unregisterPlanner receives.
    /// </summary>
    TimePlanner timePlanner;

    private void Awake()
    {
        _text = GetComponentInChildren<TextMeshProUGUI>();
        Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += handlePlayerLoaded;
    }

    private void handlePlayerLoaded(Player p, bool isMainPlayer)
    {
        if (isMainPlayer)
        {
            // Applies the current shield value before subscribing, so the label is right
            // immediately; remove-then-add prevents duplicate handlers across reloads.
            handleOnShieldTimeChanged(p.getPlayerInfo().getShieldCT());
            p.getPlayerInfo().OnShieldTimeChanged -= handleOnShieldTimeChanged;
            p.getPlayerInfo().OnShieldTimeChanged += handleOnShieldTimeChanged;
        }

    }

    private void handleOnShieldTimeChanged(double cTime)
    {
        // GlobalTimePlanner turns the shield time value into the seconds still remaining; zero or
        // less means no active shield.
        double remaining = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(cTime);
        // ohne diese timePlanner Checks gibt es für immer countdown timer im team fight
        if (timePlanner != null)
        {
            SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(timePlanner.id);
            timePlanner = null;
        }
        if (remaining > 0)
        {
            // The planner id is this component's hash code, so every replacement reuses the same
            // id. Assigning with = replaces any earlier delegate on the planner.
            timePlanner = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanner(this.GetHashCode(), remaining, cTime);
            timePlanner.onTimeChanged = onTimeChanged;
        }
        // Called directly, so the label updates even when no planner was created, such as when
        // remaining is 0.
        onTimeChanged(remaining);
    }



    private void onTimeChanged(double remaining)
    {
        if (remaining > 0)
        {
            _text.text = TimeUtils.getTimeString(remaining, false, 2);
        }
        else
        {
            // The planner is also released when its own countdown reaches zero, not only on shield
            // changes.
            _text.text = TextModel.findByNameAndReplaceLbs(TID.TID_NO_SHIELD_TEXT);
            if (timePlanner != null)
            {
                SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(timePlanner.id);
                timePlanner = null;
            }
        }
        
    }

    void OnDestroy() {
        // During reload or quit, the planner and event cleanup is skipped.
        if (GameApplication.reLoading || GameApplication.quitting)
        {
            return;
        }
        if (timePlanner != null)
        {
            SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(timePlanner.id);
            timePlanner = null;
        }
        if (Singleton<DataPersistent>.Instance != null && Singleton<DataPersistent>.Instance.getMainPlayer() != null)
        {
            Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo().OnShieldTimeChanged -= handleOnShieldTimeChanged;
            Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= handlePlayerLoaded;
        }
    }
}
