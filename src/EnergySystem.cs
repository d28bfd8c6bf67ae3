/*
 * Tracks a player's energy, which refills one unit at a time up to a capacity, and mirrors it into
 * the player's resource manager. Init derives the current amount from the time energy will be full
 * and the seconds per unit. It then schedules a delayed message to this entity for the next unit.
 * handleMessage routes that message to TimmerFinish, which calls Init again, so each callback
 * schedules the next one until energy is full. FinishNow and refill move the full time to now and
 * reinitialize. At most one pending message is kept in telegramHandler, and Init deletes any old
 * one before scheduling.
 */
using EvtaDor.Messages;
using UnityEngine;
using C5;
using SimpleJSON;
using Prot2D.Game;

public class EnergySystem: Entity
{
    /// <summary>
    /// Times in seconds on the GlobalTimePlanner clock: _fullct is when energy becomes full,
    /// _nextct is when the next unit arrives.
    /// </summary>
    private int _fullct, _nextct;
    /// <summary>
    /// Seconds per energy unit, used as a divisor; zero makes Init treat energy as full, so the
    /// divisions in Init and CalculateNextCt never run with it.
    /// </summary>
    private int lastEnergyTime;

    /// <summary>
    /// Sum of seconds passed to AddEnergyTime, read back only by GetEnergySessionTime.
    /// </summary>
    private int accEnergyTimeOnSession;

    //session stats
    private int totalTimeSeconds;

    private IPriorityQueueHandle<Telegram> telegramHandler;
    private Player player;
    /// <summary>
    /// Set by the first Init so OnDataReceived fires once; spentEnergy clears it again.
    /// </summary>
    public bool bDataReceived;
    public delegate void DataReceived();
    public event DataReceived OnDataReceived;


    public EnergySystem(Player player, JSONNode node): base(AdminID.getNextValidID())
    {
        // Registering with EntityManager lets the delayed callback addressed to this id reach
        // handleMessage.
        Singleton<EntityManager>.Instance.registerEntity(this);
        this.player = player;
        int fullct = node["ct"].AsInt;
        // The "s" value becomes Init's per-unit interval.
        int accEnergySession  = node["s"].AsInt;
        int capacity = node["c"].AsInt;
        int volume = node["v"].AsInt;
        Init(volume, capacity, fullct, accEnergySession);
    }


    public void Init(int volume, int capacity, int ct, int lastEnergyT)
    {
        if (telegramHandler != null)
        {
            SingletonMono<MessageDispatcher>.Instance.DeleteMsg(telegramHandler, false);
            telegramHandler = null;
        }

        this._fullct = ct;
        this.lastEnergyTime = lastEnergyT;

        int nowsec = SingletonMono<GlobalTimePlanner>.Instance.nowSecAsInt();
        // A past full time or a zero interval lifts volume to capacity; a volume already above
        // capacity is left unchanged.
        if (_fullct - nowsec <= 0 || lastEnergyT == 0)
        {
            //ha pasado el tiempo  -> estara al maximo siempre!
            if (volume < capacity)
            {
                volume = capacity;
            }
        }

        if (volume < capacity)
        {
            // The incoming volume only decides whether this block runs; inside it, volume is
            // recomputed from time.
            _nextct = CalculateNextCt(nowsec, _fullct, lastEnergyT);

            // When at most one interval remains, the next unit is the last one, so exactly one
            // unit is missing.
            if (_nextct == _fullct)
            {
                //si es pq solo falta 1 envio directo el maximo-1
                volume = capacity - 1;
            }
            else
            {
                // Example: capacity 5, now 1000, full at 1250, interval 100 gives ceil(2.5) = 3
                // missing units, so volume 2.
                int unitsRemaining = Mathf.CeilToInt((_fullct - nowsec) / (float)lastEnergyT);
                volume = capacity - unitsRemaining;
            }

            bool scheduled = scheduleColdDownCallback(_nextct);

            //ups..  la siguiente cuenta hay q moverla!! ya paso el tiempo
            if (!scheduled)
            {
                _nextct += 1;
                scheduleColdDownCallback(_nextct);
            }
        }

        var resMgr = player.getResourceManager();
        resMgr.setMaxValue(EResource.ENERGY, capacity);
        resMgr.setCurrentValue(EResource.ENERGY, volume);

        if(!bDataReceived)
        {
            bDataReceived = true;
            if(OnDataReceived != null)
            {
                OnDataReceived();
            }
        }
    }

    public void AddEnergyTime(int energySec)
    {
        accEnergyTimeOnSession += energySec;
    }

    /// <summary>
    /// Returns when the next unit arrives: the full time if that is within one interval, otherwise
    /// now plus the fractional part of the remaining time past one interval. Example: now 1000,
    /// full 1250, interval 100 gives remaining 250, recalculated 150, fraction 0.5, offset 50, so
    /// 1050. An exact multiple such as remaining 300 gives a fraction of 0, which is treated as 1,
    /// so the result is 1100.
    /// </summary>
    private int CalculateNextCt(int now, int fullct, int lastBuildingEnergyTime)
    {
        int nextCt = 0;
        int remaining = fullct - now;

        if (remaining <= lastBuildingEnergyTime)
        {
            nextCt = fullct;
        }else
        {
            int remainingRecalculated = remaining - lastBuildingEnergyTime;
            int remainingRecalculatedInt = remainingRecalculated / lastBuildingEnergyTime;

            float remainingRecalculatedF = remainingRecalculated / (float)(lastBuildingEnergyTime);

            float remainingRecalculatedDiff = remainingRecalculatedF - remainingRecalculatedInt;

            if (remainingRecalculatedDiff == 0)
            {
                remainingRecalculatedDiff = 1;
            }

            int remainingRecalculatedDiffInt = Mathf.FloorToInt(remainingRecalculatedDiff * lastBuildingEnergyTime);

            // This reads the field _fullct rather than the fullct argument; Init sets the field
            // first, so both are equal there.
            int serverDifToNextCTger = _fullct - remaining + remainingRecalculatedDiffInt;

            nextCt = serverDifToNextCTger;
        }

        return nextCt;
    }

    #region schedule[TIMMER]

    private bool scheduleColdDownCallback(int nextUnitCt)
    {
        int time = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(nextUnitCt);
        if (time > 0)
        {
            // The delay is in seconds, sent to this entity's own id as Msg_CallBack.
            this.telegramHandler = SingletonMono<MessageDispatcher>.Instance.DispatchMsg(time, 0, this.id, MessageType.Msg_CallBack, null, false, false);
            return true;
        }
        return false;
    }


    #endregion


    #region message

    // Handle messages
    public override bool handleMessage(Telegram telegram)
    {
        // Only messages the base class leaves unhandled are checked here; any other type returns
        // false.
        if (!base.handleMessage(telegram))
        {
            switch (telegram.msg)
            {
                case MessageType.Msg_CallBack:
                    {
                        this.telegramHandler = null;  //It has remove from timerHandlers. Can't handle it manually
                        this.TimmerFinish();
                        return true;
                    }
                default:
                    break;
            }
        }

        return false;
    }

    void TimmerFinish()
    {
        var resMgr = player.getResourceManager();
        int max = player.getResourceManager().getMaxValue(EResource.ENERGY);
        int current = player.getResourceManager().getCurrentValue(EResource.ENERGY);
        // Adds one unit, then Init recomputes the amount from time and schedules the next
        // callback; once max is reached, nothing more is scheduled.
        current++;
        Init(current, max, this._fullct, lastEnergyTime);
    }

    public void FinishNow()
    {
        if (telegramHandler != null)
        {
            SingletonMono<MessageDispatcher>.Instance.DeleteMsg(telegramHandler, false);
            telegramHandler = null;
        }

        // Read before _fullct moves to now, so the server receives the seconds that were skipped.
        int timelost = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(this._fullct);

        int max = player.getResourceManager().getMaxValue(EResource.ENERGY);
        int current = player.getResourceManager().getCurrentValue(EResource.ENERGY);

        int jumpUnit = max - current;
        // When already full, only the pending callback is dropped and no command is sent.
        if (jumpUnit > 0)
        {
            this._fullct = SingletonMono<GlobalTimePlanner>.Instance.nowSecAsInt();
            Init(current, max, this._fullct, lastEnergyTime);
            Client.sendCmd(CMD.FinishNowEnergy, this, timelost + "");
        }
    }

    /// <summary>
    /// The energy paid for in gems (GUIRechargeEnergyDialog, which sends RefillEnergy): full now, no recharge pending.
    /// </summary>
    public void refill()
    {
        int max = player.getResourceManager().getMaxValue(EResource.ENERGY);
        // With the full time set to now, Init keeps volume at max and schedules nothing.
        this._fullct = SingletonMono<GlobalTimePlanner>.Instance.nowSecAsInt();
        Init(max, max, this._fullct, lastEnergyTime);
    }
    #endregion

    #region public

    public void spentEnergy()
    {
        // Clearing the flag makes the next Init raise OnDataReceived again.
        this.bDataReceived = false;

        Client.sendCmd(CMD.DeductEnergy);
    }

    public void increaseCapacity(int amount = 1)
    {
        var resMgr = player.getResourceManager();
        // Changes only the maximum; _fullct and any pending callback are left as they are.
        resMgr.modifyMaxValue(EResource.ENERGY, amount);
    }

    public bool canIncreaseCapacity()
    {
        var resMgr = player.getResourceManager();
        int iMaxBattleUnits = player.getResourceManager().getMaxValue(EResource.ENERGY);
        // The cap is the global MAX_ATTACK_ENERGY value.
        int iMaxBattleUnitsAllowed = BaseModel<GlobalsModel>.FindByName("MAX_ATTACK_ENERGY", 1).NumberValue;
        return iMaxBattleUnits < iMaxBattleUnitsAllowed;
    }
    //debug
    public double getRemainingTime()
    {
        return SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_nextct);
    }

    /// <summary>
    ///    1f =100%    0.5f=50%  , 0.0f=0%
    /// </summary>
    /// <returns></returns>
    public float NextEnergyRemainingPC()
    {
        // Fraction of one interval left before the next unit; next at 1050, now 1000, interval 100
        // gives 0.5.
        return (_nextct - SingletonMono<GlobalTimePlanner>.Instance.nowSecAsInt()) / (float)lastEnergyTime;
    }

    public int FullEnergyRemainingPC()
    {
        // Despite the name this is seconds until full, and it goes negative once that time has
        // passed.
        return _fullct - SingletonMono<GlobalTimePlanner>.Instance.nowSecAsInt();
    }

    public bool isFull()
    {
        // These three read the main player from DataPersistent, not the player passed to the
        // constructor.
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().isFull(EResource.ENERGY);
    }

    public int getCurrent()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.ENERGY);
    }

    public int getMax()
    {
        return Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(EResource.ENERGY);
    }

    public void dispose()
    {
        Singleton<EntityManager>.Instance.removeEntity(this);
        if (telegramHandler != null)
        {
            SingletonMono<MessageDispatcher>.Instance.DeleteMsg(telegramHandler, false);
            telegramHandler = null;
        }
    }

    public int getCostToFinishNow()
    {
        // The gem price depends on the seconds left until energy is full.
        int time = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_fullct);
        int gemsCost = GlobalsModel.GemsForEnergyTime(time);
        return gemsCost;
    }


    public int GetEnergySessionTime()
    {
        return accEnergyTimeOnSession;
    }

    public SimpleJSON.JSONNode AsJson()
    {
        SimpleJSON.JSONNode data = new SimpleJSON.JSONClass();
        // Every key is written as "0" whatever the current state; constructing from this node
        // gives capacity 0 and volume 0.
        data["ct"] = "0";
        data["s"] = "0";
        data["c"] = "0";
        data["v"] = "0";
        return data;
    }
    #endregion
}
