/*
 * Holds floating damage-number elements in a list preallocated for ten entries.
 */
using System.Collections.Generic;

public struct BattleMapEntities
{
    public IList<FloatingElement> damageFloatNumbers;

    public BattleMapEntities(byte unused)
    {
        damageFloatNumbers = new List<FloatingElement>(10);
    }
}
