/*
 * Holds tuning values for dynamically generated PvE nodes and draws random values from the
 * inclusive ranges stored in the row.
 */
using System;

[Serializable]
public class DynamicPVEModel : BaseModel<DynamicPVEModel>
{
    public string Name;
    public int NumPlayers;
    public int MaxEasyNodes;
    public int MaxMediumNodes;
    public int MaxHardNodes;
    public int MaxSpecialSingleNodes;
    public int MaxSpecialMultipleNodes;
    public int MinDistance;
    public int MinEasyRange;
    public int MaxEasyRange;
    public int MinMediumRange;
    public int MaxMediumRange;
    public int MinHardRange;
    public int MaxHardRange;
    public int MinSpecialSingleRange;
    public int MaxSpecialSingleRange;
    public int MinSpecialMultipleRange;
    public int MaxSpecialMultipleRange;
    public int MaxRangeRepetitions;
    public int MaxMapCycle;
    public int DestroyedTimeInSec;
    public int RespawnTimeInSec;

    /// <summary>
    /// Unity's integer Random.Range excludes its upper bound, so the +1 makes MaxMapCycle
    /// reachable: a MaxMapCycle of 3 yields 1, 2 or 3. With 0, Range(1, 1) returns 1.
    /// </summary>
    public int getRndMaxCycle()
    {
        return UnityEngine.Random.Range(1, MaxMapCycle+1);
    }

    /// <summary>
    /// The difficulty TID picks which min/max pair to draw from, both ends inclusive (easy 2..4
    /// yields 2, 3 or 4). Any other TID returns defaultDifficulty with no random draw.
    /// </summary>
    public int getDifficultyLevel(TID difficulty, int defaultDifficulty = 0)
    {
        switch (difficulty)
        {
            case TID.TID_DIFFICULTY_EASY:
                return UnityEngine.Random.Range(MinEasyRange, MaxEasyRange+1);
            case TID.TID_DIFFICULTY_MEDIUM:
                return UnityEngine.Random.Range(MinMediumRange, MaxMediumRange+1);
            case TID.TID_DIFFICULTY_HARD:
                return UnityEngine.Random.Range(MinHardRange, MaxHardRange+1);
            default:
                return defaultDifficulty;
        }
    }
}
