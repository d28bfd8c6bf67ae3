/*
 * Holds the countdown state that GlobalTimePlanner's Update advances: remaining seconds, tick
 * interval and counter, complete time, per-tick and completion callbacks, and a removal flag. The
 * constructor derives the remaining time from the complete time and the global clock.
 */
using UnityEngine;

using System;

[Serializable]
public class TimePlanner  {

    public delegate void TimeChanged(double remaining);

    public interface ITimePlannerComplete  {

        void onTimeComplete();
    }

    public ITimePlannerComplete timePlannerComplete;

    public TimeChanged onTimeChanged;
    public TimeChanged onTimeCompleted;

    public int id;

    public double totalTimeSec;

    public double remainingTotalTimeSec;

    /// <summary>
    /// Seconds until the next tick; GlobalTimePlanner resets it to updateFrequency on each tick.
    /// </summary>
    public float oneSecElapsedSec;

    public double completeTimeSec; // in unix time

    /// <summary>
    /// Once set, the planner stops ticking and is removed at the end of that Update pass.
    /// </summary>
    public bool removeNextFrame;

    public float updateFrequency;

    public TimePlanner(int id, double completeTimeSec, double totalTimeSec, ITimePlannerComplete timePlannerComplete, float oneSecElapsedSec = 1, float updateFrequency = 1) {

        // Taken from the global clock at creation, not from totalTimeSec. Example: a complete time
        // 100 s after now gives 100 whatever totalTimeSec holds.
        this.remainingTotalTimeSec = (float)SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(completeTimeSec);

        this.totalTimeSec = totalTimeSec;
        this.timePlannerComplete = timePlannerComplete;
        this.oneSecElapsedSec = oneSecElapsedSec;
        this.id = id;
        this.completeTimeSec = completeTimeSec;
        this.updateFrequency = updateFrequency;
    }

    public void setId(int newId) {
        id = newId;
    }


}
