/*
 * Rolls genNextDeterministicRandNum(100) plus one against criticalHitProb. When the roll does not
 * exceed it, adds damage times the multiplier, truncated, and returns true.
 */
using UnityEngine;

public class CriticalHitHelper
{
    #region critical Hits
    public static bool tryCriticalHit(int criticalHitProb, float criticalHitMult, ref int damage)
    {
        bool criticalHit = false;
        if (Utils.genNextDeterministicRandNum(100) + 1 <= criticalHitProb)
        {
            damage += (int)(damage * criticalHitMult);
            criticalHit = true;
        }
        return criticalHit;
    }
    #endregion
}
