/*
 * Tracks one SpellInfo per spell TID. A spell is unlocked when its SpellHouseLevel is at most the
 * town level, either through the town-level-change event hooked at construction or through an
 * explicit checkNewSpells call. Adding never overwrites an existing entry, and level changes
 * ignore unknown TIDs.
 */
using System.Collections.Generic;

public class SpellSys
{
    Dictionary<TID, SpellInfo> _spells;

    public SpellSys()
    {
        _spells = new Dictionary<TID, SpellInfo>();

        // Without a BuildingManager at construction, no subscription is made and unlocking happens
        // only through checkNewSpells.
        if (Singleton<BuildingManager>.Instance != null)
        {
            Singleton<BuildingManager>.Instance.OnTownLevelChange += checkNewSpellsWithLevel;
        }
    }

    public void checkNewSpells()
    {
        int tlevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();
        checkNewSpellsWithLevel(tlevel);
    }

    private void checkNewSpellsWithLevel(int townHallLevel)
    {
        foreach (SpellModel sm in BaseModel<SpellModel>.getAllExcelRows())
        {
            // At town level 5, a spell with SpellHouseLevel 5 is added at level 0, and one with
            // level 6 waits.
            if (!_spells.ContainsKey(sm.TID) && sm.SpellHouseLevel <= townHallLevel)
            {
                addSpell(sm.TID);
            }
        }
    }

    public void addSpell(TID newSpell, int level=0)
    {
        if (!_spells.ContainsKey(newSpell))
            _spells.Add(newSpell, new SpellInfo(newSpell, level));
    }

    public void spellLevelUp(TID tid)
    {
        SpellInfo spell;
        if (_spells.TryGetValue(tid, out spell))
        {
            spell.levelUp();
        }
    }

    public void setSpellLevel(TID tid, int level)
    {
        SpellInfo spell;
        if (_spells.TryGetValue(tid, out spell))
        {
            spell.setLevel(level);
        }
    }

    public void setSpells(Dictionary<TID, SpellInfo> spells)
    {
        // Adopts the caller's dictionary itself, so later adds and level changes also alter that
        // object.
        _spells = spells;
    }

    public List<SpellInfo> getAllSpellsInfo()
    {
        // Each call builds a new list, but it holds the same SpellInfo objects, so level changes
        // made through it affect this system.
        List<SpellInfo> spells = new List<SpellInfo>();
        foreach (SpellInfo si in _spells.Values)
        {
            spells.Add(si);
        }
        return spells;
    }
}
