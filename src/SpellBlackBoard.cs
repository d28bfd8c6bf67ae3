/*
 * Maps an entity id to the ids of the spells currently covering it, with an initial capacity of
 * 30.
 */
using System.Collections.Generic;
using UnityEngine;

public class SpellBlackBoard
{
    public IDictionary<int, List<int>> entiesSpellsCount;

    public SpellBlackBoard()
    {
        this.entiesSpellsCount = new Dictionary<int, List<int>>(30);
    }
}
