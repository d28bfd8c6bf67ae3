/*
 * Holds one quest's progress counters, reward and claim flags; Completed reports whether the
 * current count has reached the maximum.
 */
using UnityEngine;

using SimpleJSON;


public class QuestRegisterData
{
    public TID QuestTID;
    public int Class;
    public string Data;
    public int NextInCt = -1;
    public int DataCurrentCount;
    public int DataMaxCount;
    public bool Claimed;
    public int CrownsAmount;
    public string ResourceRweward;
    public int ResourceAmount;
    public bool Seen;

    public QuestRegisterData()
    {
    }

    public bool Completed
    {
        get
        {
            // With both counts at zero this is true.
            return DataCurrentCount >= DataMaxCount;
        }
    }
}
