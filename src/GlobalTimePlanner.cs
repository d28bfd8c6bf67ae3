/*
 * Keeps a Unix-seconds clock and uses it to drive a list of TimePlanner countdowns. The clock is
 * an offset plus Time.realtimeSinceStartup. init seeds it from the device's UTC clock, and
 * startWithServerTimeSec can set it again from a given time. Each Update refreshes the clock,
 * ticks every planner by its updateFrequency interval, and removes planners flagged
 * removeNextFrame. Unregistering only sets that flag, and resuming from an app pause moves the
 * clock forward by the paused seconds.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using System;
using GenericDelegates;

public class GlobalTimePlanner : SingletonMono<GlobalTimePlanner> {

    public delegate void TimeSetup(double serverTime);
    public event TimeSetup OnTimeSetup;

    IList<TimePlanner> timePlanners;

    /// <summary>
    /// Current Unix time in seconds, recomputed each Update as serverTimeOnStart plus
    /// realtimeSinceStartup.
    /// </summary>
    double serverTimeSec; //server time sync
    /// <summary>
    /// The Unix time at which realtimeSinceStartup was zero.
    /// </summary>
    double serverTimeOnStart;
    /// <summary>
    /// Starts at 0, so the first Update's step is the whole time since startup.
    /// </summary>
    float prevTime;

    public override void Awake() {

        base.Awake();
        SingletonMono<GameApplication>.Instance.OnAppPauseEvent += handleOnAppPauseEvent;

        init();
    }

    public void init() {

        // Seconds since the Unix epoch from the device clock, used until a server time is
        // supplied.
        double unixNowSec = DateTime.UtcNow.ToUniversalTime().Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;


        startWithServerTimeSec(unixNowSec);

        // Replaces the planner list, so calling init again, as onGameClose does, drops every
        // registered planner.
        timePlanners = new List<TimePlanner>();

    }

    public void startWithServerTimeSec(double serverTimeSec) {

        float localTime = Time.realtimeSinceStartup;

        // Example: server time 1,000,000 at realtime 30 gives offset 999,970, and 10 s later
        // nowSec reads 1,000,010.
        serverTimeOnStart = serverTimeSec - localTime;


        this.serverTimeSec = serverTimeOnStart + localTime;

        if (null != OnTimeSetup)
            OnTimeSetup(serverTimeSec);
    }

    public TimePlanner createAndRegisterTimePlanner(int id, double totalTimeSec, double completeTimeSec, TimePlanner.ITimePlannerComplete timePlannerComplete = null, float oneSecElapsedSec = 1, float updateFrequency = 1) {
        // TimePlanner's constructor takes completeTimeSec before totalTimeSec, the reverse of this
        // method's order.
        TimePlanner planner = new TimePlanner(id, completeTimeSec, totalTimeSec, timePlannerComplete, oneSecElapsedSec, updateFrequency);
        timePlanners.Add(planner);
        return planner;
    }

    public TimePlanner createAndRegisterTimePlanerNow(int id, double totalTimeSec, TimePlanner.ITimePlannerComplete timePlannerComplete, float oneSecElapsedSec = 1, float updateFrequency = 1) {
        return createAndRegisterTimePlanner(id, totalTimeSec, nowSec() + totalTimeSec, timePlannerComplete, oneSecElapsedSec, updateFrequency);
    }

    public TimePlanner createAndRegisterTimePlanerNow(int id, double totalTimeSec, Battle timePlannerComplete, float oneSecElapsedSec = 1, float updateFrequency = 1) {
        // Wraps the Battle delegate in InvokeTimeFinish so it runs when the countdown completes.
        return createAndRegisterTimePlanerNow(id, totalTimeSec, new InvokeTimeFinish(timePlannerComplete), oneSecElapsedSec, updateFrequency);
    }

    public TimePlanner findTimePlanner(int id) {
        TimePlanner result = null;
        for (int i = 0; i < timePlanners.Count; i++) {
            if (timePlanners[i].id == id) {
                result = timePlanners[i];
                break;
            }
        }
        return result;
    }


    public bool unRegisterPlanner(TimePlanner planner) {
        // Removal is deferred: updateTimePlanner skips a flagged planner, and Update removes it
        // from the list.
        planner.removeNextFrame = true;
        return true;
    }

    /// <summary>
    /// Returns false only when no planner has the ID; a null list counts as success.
    /// </summary>
    public bool unRegisterPlanner(int id) {
        if (timePlanners == null)
            return true;

        for (int i = 0; i < timePlanners.Count; i++) {
            if (timePlanners[i].id == id) {
                timePlanners[i].removeNextFrame = true;
                return true;
            }
        }
        return false;
    }



    // Update is called once per frame
    public void Update() {

        float realtimeSinceStartup = Time.realtimeSinceStartup;
        float updateTime = realtimeSinceStartup - prevTime;
        prevTime = realtimeSinceStartup;

        serverTimeSec = serverTimeOnStart + (double)realtimeSinceStartup;

        // Iterates backwards so RemoveAt(i) does not shift planners still to be visited. A planner
        // that completes here is removed in the same pass.
        for (int i = timePlanners.Count - 1; i >= 0; i--) {
            TimePlanner planner = timePlanners[i];
            updateTimePlanner(planner, updateTime);
            if (planner.removeNextFrame)
                timePlanners.RemoveAt(i);
        }

    }

    public void updateTimePlanner(TimePlanner planner, float deltaTime) {
        if (!planner.removeNextFrame) {
            planner.oneSecElapsedSec -= deltaTime;

            if (planner.oneSecElapsedSec <= 0) {

                // A tick subtracts the interval plus the overshoot. Example: with updateFrequency
                // 1, a 0.4 s step taking the counter from 0.1 to -0.3 subtracts 1.3 from the
                // remaining time.
                float updateTime = planner.updateFrequency - planner.oneSecElapsedSec;

                planner.remainingTotalTimeSec -= updateTime;

                planner.oneSecElapsedSec = planner.updateFrequency;

                // Called on every tick with the remaining time, which can be zero or negative on
                // the last tick.
                if (null != planner.onTimeChanged)
                    planner.onTimeChanged(planner.remainingTotalTimeSec);


                // On completion the completion object runs first, then onTimeCompleted, and the
                // flag makes sure neither fires again.
                if (planner.remainingTotalTimeSec <= 0) {
                    if (planner.timePlannerComplete != null)
                        planner.timePlannerComplete.onTimeComplete();

                    if (null != planner.onTimeCompleted)
                        planner.onTimeCompleted(planner.remainingTotalTimeSec);

                    planner.removeNextFrame = true;

                }
            }
        }
    }

    ///<summary>
    /// Caso especifico: cuando tienes q darle la recompensa solo con esta info, sin barra de tiempo
    ///</summary>
    public Coroutine callInXSeconds(VoidDelegate callWhenFinish, float callInTime) {
        // WaitForSeconds follows scaled game time, not this clock, and stopping this component's
        // coroutines cancels the call.
        return StartCoroutine(callInXSecondsCo(callWhenFinish, callInTime));
    }

    IEnumerator callInXSecondsCo(VoidDelegate callWhenFinish, float callInTime) {
        yield return new WaitForSeconds(callInTime);
        callWhenFinish();
    }

    public bool isComplete(double completeTimeSec) {
        // Strictly later: at exactly the complete time this still returns false.
        return nowSec() > completeTimeSec;
    }

    public int remainingTimeSec(int completeTimeSec) { // in seconds
        return completeTimeSec - nowSecAsInt();
    }

    public double remainingTimeSec(double completeTimeSec) { // in seconds
        return completeTimeSec - nowSec();
    }

    public double nowSec() { // unix time
        return serverTimeSec;
    }

    public int nowSecAsInt() {
        // Convert.ToInt32 rounds to the nearest integer, sending halves to the even value, rather
        // than truncating.
        return Convert.ToInt32(serverTimeSec);
    }

    public void onGameClose() {
        init();
    }

    void handleOnAppPauseEvent(object sender, GameApplication.GameAppEventArgs e) {

        // Acts only on resume, moving the clock forward by the reported paused seconds.
        if (e.pause == false)
            startWithServerTimeSec(nowSec() + e.pausedSec);

    }

    void OnDestroy() {
        OnTimeSetup = null;
    }
}
