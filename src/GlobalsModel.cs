using System;
using UnityEngine;

/// <summary>
/// One row of the "globals" table: a named game constant. Callers read it with
/// FindByName(KEY).NumberValue (or FloatValue for fractional values).
/// The gem prices are curves of points kept in the same table: for each curve a list of
/// (amount, gems) pairs, read from the rows named in the arrays below. Between two points the
/// price is interpolated linearly; past the last point it grows in proportion to the amount.
/// </summary>
[Serializable]
public class GlobalsModel : BaseModel<GlobalsModel>
{
    public string Name;
    public int NumberValue;
    public float FloatValue;

    // gold, food and mana: gems for 100, 1000, ... 10000000 units
    private static readonly int[] RESOURCE_AMOUNTS = { 100, 1000, 10000, 100000, 1000000, 10000000 };
    private static readonly string[] RESOURCE_KEYS =
    {
        "RESOURCE_DIAMOND_COST_100",
        "RESOURCE_DIAMOND_COST_1000",
        "RESOURCE_DIAMOND_COST_10000",
        "RESOURCE_DIAMOND_COST_100000",
        "RESOURCE_DIAMOND_COST_1000000",
        "RESOURCE_DIAMOND_COST_10000000",
    };

    // stones: gems for 1, 10, ... 100000 stones
    private static readonly int[] STONES_AMOUNTS = { 1, 10, 100, 1000, 10000, 100000 };
    private static readonly string[] STONES_KEYS =
    {
        "STONES_DIAMOND_COST_1",
        "STONES_DIAMOND_COST_10",
        "STONES_DIAMOND_COST_100",
        "STONES_DIAMOND_COST_1000",
        "STONES_DIAMOND_COST_10000",
        "STONES_DIAMOND_COST_100000",
    };

    // magic dust: gems for 1, 10, ... 10000 dust
    private static readonly int[] MAGIC_DUST_AMOUNTS = { 1, 10, 100, 1000, 10000 };
    private static readonly string[] MAGIC_DUST_KEYS =
    {
        "MAGIC_DUST_DIAMOND_COST_1",
        "MAGIC_DUST_DIAMOND_COST_10",
        "MAGIC_DUST_DIAMOND_COST_100",
        "MAGIC_DUST_DIAMOND_COST_1000",
        "MAGIC_DUST_DIAMOND_COST_10000",
    };

    // time: gems for 1 minute, 1 hour, 1 day and 1 week (in seconds)
    private static readonly int[] TIME_AMOUNTS = { 60, 3600, 86400, 604800 };
    private static readonly string[] TIME_KEYS =
    {
        "SPEED_UP_DIAMOND_COST_1_MIN",
        "SPEED_UP_DIAMOND_COST_1_HOUR",
        "SPEED_UP_DIAMOND_COST_24_HOURS",
        "SPEED_UP_DIAMOND_COST_1_WEEK",
    };

    //------------------------------------------------------------------------
    /// <summary>
    /// Gems that buy the given amount of a resource. Stones have their own curve.
    /// </summary>
    public static int getGemsForResource(int amount, bool stones)
    {
        if (stones)
        {
            return getGemsFromCurve(amount, STONES_AMOUNTS, STONES_KEYS);
        }

        return getGemsFromCurve(amount, RESOURCE_AMOUNTS, RESOURCE_KEYS);
    }

    //------------------------------------------------------------------------
    public static int getGemsForMagicDust(int amount)
    {
        return getGemsFromCurve(amount, MAGIC_DUST_AMOUNTS, MAGIC_DUST_KEYS);
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Gems that finish now something that still needs the given seconds.
    /// </summary>
    public static int getGemsForTime(float seconds)
    {
        return getGemsFromCurve(Mathf.CeilToInt(seconds), TIME_AMOUNTS, TIME_KEYS);
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Gems that refill the attack energy now, for the seconds the refill still needs. The energy
    /// uses the same time curve as any other wait.
    /// </summary>
    public static int GemsForEnergyTime(int seconds)
    {
        return getGemsForTime(seconds);
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Value of a row, or 0 when the table has no row with that name.
    /// </summary>
    public static int getNumberValue(string name)
    {
        GlobalsModel row = FindByName(name, 1);
        if (row == null)
        {
            Debug.LogError("globals: no row named " + name);
            return 0;
        }

        return row.NumberValue;
    }

    //------------------------------------------------------------------------
    private static int getGemsFromCurve(int amount, int[] amounts, string[] keys)
    {
        if (amount <= 0)
        {
            return 0;
        }

        int prevAmount = 0;
        int prevGems = 0;
        for (int i = 0; i < amounts.Length; i++)
        {
            int gems = getNumberValue(keys[i]);
            if (amount <= amounts[i])
            {
                float t = (amount - prevAmount) / (float)(amounts[i] - prevAmount);
                return Mathf.Max(1, Mathf.RoundToInt(prevGems + (gems - prevGems) * t));
            }

            prevAmount = amounts[i];
            prevGems = gems;
        }

        // beyond the last point: same price per unit as the last point
        return Mathf.Max(1, Mathf.RoundToInt(prevGems * (amount / (float)prevAmount)));
    }
}
