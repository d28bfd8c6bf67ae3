/*
 * Collector fills a Storage with whole resource units at a per-second rate derived from an hourly
 * rate. After start registers it with the scheduler, Execute runs repeatedly, checks global time
 * against the next collection timestamp, adds every unit owed, carries the leftover into the next
 * timestamp and raises OnCollect. stop records its time and unregisters, and updateNextCollectCT
 * later rebuilds the timestamp from that time. calculateResourcePerSecond must run before any
 * timing method, because they all divide by the rate.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System;
using UnityEngine;
using EvtaDor.Framework.Scheduler;

[Serializable()]
public class Collector : ITask {
	public delegate void Collect(int amount);

	public event Collect OnCollect;
	private Storage	storage;

    private int _scheduleId;
    private double _nextCollectTimeStamp;
    private double _startUpgradeTimeStamp;
    private float _resourcePerSec;

    private StolenLoot stolenLoot;

    public Collector (int maxCapacity) {
		storage = new Storage (maxCapacity);
	}

	public Collector (Storage other) {
        storage = other;
    }

    void ITask.Execute(int id, long time, object arg) {
        // While storage is full nothing is added and the timestamp is not advanced.
        if (!isFull()) {
            double diffSec = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_nextCollectTimeStamp);
            if (diffSec <= 0) {
                // Counts units owed since the due time; an overdue of 2.5 units' worth gives 1 +
                // floor(1.5) = 2.
                int collectAmount = 1 + Mathf.Max(0, Mathf.FloorToInt((float)-diffSec * _resourcePerSec - 1));
                // Non-positive carry that the next timestamp below absorbs.
                double remainingTS = diffSec + (collectAmount - 1) / _resourcePerSec;
                add(collectAmount);

                _nextCollectTimeStamp = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + 1f / _resourcePerSec + remainingTS;

                if (OnCollect != null) {
                    OnCollect(collectAmount);
                }
            }
        }
    }

    public int getAmount() {
        return storage.get();
    }

    public int getRemaining() {
        return storage.getRemaining();
    }

    public void setAmount(int newAmount) {
        storage.set(newAmount);
    }

    /// <summary>
    /// Clear storage.
    /// </summary>
    public void clear() {
        storage.set(0);
    }

    public int getMaxCapacity() {
        return storage.getMax();
    }

    public void setMaxCapacity(int newMaxCapacity) {
        storage.setMax(newMaxCapacity);
    }

    public bool isFull() {
        if (storage.full()) {
            return true;
        }
        return false;
    }

    public bool canTake(int amount) {
        return storage.cantake(amount);
    }

    public bool canAdd(int amount) {
        return storage.overflow(amount);
    }

    public void take(int amount) {
        storage.take(amount);
    }

    public int takeAll() {
        // Reads the amount before zeroing so the caller receives what was stored.
        int currentAmount = storage.get();
        storage.set(0);
        return currentAmount;
    }

	public void add(int amount) {
        storage.add (amount);
    }

    protected void scheduleUpdate() {
        // A nonzero id blocks double registration; Schedule writes the id back through ref, and
        // unScheduleUpdate terminates by that id.
        if (_scheduleId == 0) {
            SingletonMono<SchedulerMono>.Instance.getScheduler().Schedule(TaskType.TASK_TIME, -1, 16, 0, this, null, ref this._scheduleId);
        }
    }

    protected void unScheduleUpdate() {
        if (_scheduleId != 0) {
            SingletonMono<SchedulerMono>.Instance.getScheduler().Terminate(_scheduleId);
            _scheduleId = 0;
        }
    }

    public void start() {
        scheduleUpdate();
    }

    public void stop() {
        // Marks when collecting paused; updateNextCollectCT measures from this value.
        _startUpgradeTimeStamp = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
        unScheduleUpdate();
    }

    public void startWithVolume(float volume) {
        int amount = Mathf.FloorToInt(volume);
        setAmount(amount);
        // The fractional part becomes seconds already accrued: volume 3.5 at 0.5/s stores 3, diff
        // = 1, so the next unit comes in 2 - 1 = 1 second.
        float diff = ((volume - amount) * 1f) / _resourcePerSec;
        _nextCollectTimeStamp = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + 1f /  _resourcePerSec - diff; 
    }

    public void calculateResourcePerSecond(int resPerHour) {
        // 1800 per hour gives 0.5 per second.
        _resourcePerSec = resPerHour / 3600f;
    }

    public void updateNextCollectCT(int totalUpgradeInSec, bool finishNow) {
        double now = SingletonMono<GlobalTimePlanner>.Instance.nowSec();
        // If the due time fell before the pause, a full interval restarts from now; otherwise the
        // wait left at pause, capped at one interval, restarts from now.
        bool startOfCollecting = _nextCollectTimeStamp < _startUpgradeTimeStamp;
        if (startOfCollecting) {
            _nextCollectTimeStamp = now + 1f / _resourcePerSec;
        } else {
            _nextCollectTimeStamp = now + Mathf.Min((float)(_nextCollectTimeStamp - _startUpgradeTimeStamp) , 1f / _resourcePerSec);
        }

        if (finishNow) {
            // Time past the upgrade length counts as collecting: stopped at 100, 60-second
            // upgrade, now 190, so the timestamp moves 30 seconds earlier.
            double diffSec = now - _startUpgradeTimeStamp - totalUpgradeInSec;
            if (diffSec > 0) {
                _nextCollectTimeStamp -= diffSec; 
            }
        } else {
        }
    }

    public void setStartUpgradeTS(double v) {
        _startUpgradeTimeStamp = v;
    }

    public void setNextCollectTimeStamp(double nextCollectTimeStamp) {
        _nextCollectTimeStamp = nextCollectTimeStamp;
    }

    public double getStartUpgradeTS() {
        return _startUpgradeTimeStamp;
    }
    
    public void dispose() {
        OnCollect = null;
    }
}
