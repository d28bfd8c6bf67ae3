/*
 * Per-entity registry of spells affecting an entity, matched by spellModel.TID rather than by
 * instance. Spell holds one static instance: it looks up, overrides and applies entries on init,
 * and removes them on destroy. Every lookup scans a list from its end, so the most recently added
 * matching spell is the one found, replaced or removed.
 */
using System.Collections.Generic;
using UnityEngine;

public class SharedSpells
{
    /// <summary>
    /// Keys are entity ids. An entity's list stays in the dictionary even after its last spell is
    /// removed, until clear.
    /// </summary>
    private IDictionary<int, List<Spell>> affectingSellsOnEntity;

    public SharedSpells()
    {
        this.affectingSellsOnEntity = new Dictionary<int, List<Spell>>();
    }

    /// <summary>
    /// Returns the last-added spell with the same TID on that entity, or null when the entity or
    /// TID is absent.
    /// </summary>
    public Spell findSpellEqualAffectOnEntity(Spell spell, int entityID)
    {
        List<Spell> spellList;
        var entryExist = this.affectingSellsOnEntity.TryGetValue(entityID, out spellList);
        if (entryExist)
        {
            int it = spellList.Count;
            while (it-- > 0)  // find spell
            {
                if (spellList[it].spellModel.TID == spell.spellModel.TID)
                {
                    return spellList[it];
                }
            }
        }
        return null;
    }

    /// <summary>
    /// With skipSearch false, a spell whose TID is already listed is refused with false. Otherwise
    /// it is appended, and a new one-element list is created for an unseen entity.
    /// </summary>
    private bool tryToApplyEffectOnEntity(Spell spell, int entityID, bool skipSearch = false)
    {
        List<Spell> spellList;
        var entryExist = this.affectingSellsOnEntity.TryGetValue(entityID, out spellList);
        if (entryExist)
        {
            if (!skipSearch)
            {
                int it = spellList.Count;
                while (it-- > 0)  // find spell
                {
                    if (spellList[it].spellModel.TID == spell.spellModel.TID)
                    {
                        return false; // can't apply equal effect (previous from same spell)
                    }
                }
            }
            spellList.Add(spell);
        }
        else
        {
            spellList = new List<Spell>(1) { spell };
            this.affectingSellsOnEntity.Add(entityID, spellList);
        }
        return true;
    }

    /// <summary>
    /// Passes skipSearch true, so the spell is appended even when the same TID is already listed,
    /// and the result is discarded.
    /// </summary>
    public void applyEffectOnEntity(Spell spell, int entityID)
    {
        this.tryToApplyEffectOnEntity(spell, entityID, true);
    }

    /// <summary>
    /// Removes only the last entry with a matching TID, which can be a different instance than the
    /// spell passed.
    /// </summary>
    public bool removeEffectFromEntity(Spell spell, int entityID)
    {
        List<Spell> spellList;
        var entryExist = this.affectingSellsOnEntity.TryGetValue(entityID, out spellList);
        if (entryExist)
        {
            int it = spellList.Count;
            while (it-- > 0)  // find spell
            {
                if (spellList[it].spellModel.TID == spell.spellModel.TID)
                {
                    spellList.RemoveAt(it);
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// Replaces the last matching entry in place. It returns false and adds nothing when the entity
    /// or TID is not present.
    /// </summary>
    public bool overrideEffectFromEntity(Spell newSpell, int entityID)
    {
        List<Spell> spellList;
        var entryExist = this.affectingSellsOnEntity.TryGetValue(entityID, out spellList);
        if (entryExist)
        {
            int it = spellList.Count;
            while (it-- > 0)  // find spell
            {
                if (spellList[it].spellModel.TID == newSpell.spellModel.TID)
                {
                    spellList[it] = newSpell;  // replace
                    return true;
                }
            }
        }
        return false;
    }

    public void clear()
    {
        this.affectingSellsOnEntity.Clear();
    }
}
