/*
 * Stores research levels per TID in ObscuredInt values, plus the single TID currently being
 * researched, with TID_NONE meaning none.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using System.Collections.Generic;
using UnityEngine;

public class ResearchInfo
{
    private Dictionary<TID, ObscuredInt> tidLevel;
    private TID _researching;

    public ResearchInfo() {

        tidLevel = new Dictionary<TID, ObscuredInt>(10);
        _researching = TID.TID_NONE;
    }

    /// <summary>
    /// Expects an array of objects with "t" and "l"; a repeated TID keeps the later level.
    /// </summary>
    public ResearchInfo(SimpleJSON.JSONNode node): this() {
        var entries = node.AsArray;
        for (int i = 0; i < entries.Count; ++i) {
            var jsonObj = entries[i];
            setLevel((TID)jsonObj["t"].AsInt, jsonObj["l"].AsInt);
        }
    }

    public Dictionary<TID, ObscuredInt> getAllResearch() {
        return tidLevel;
    }

    /// <summary>
    /// A missing TID or a stored level of 0 or less reads as 1, so a stored 0 returns 1.
    /// </summary>
    public ObscuredInt getLevel(TID tid) {
        ObscuredInt defaultLevel = 1;
        ObscuredInt level;
        tidLevel.TryGetValue(tid, out level);
        return level > 0 ? level : defaultLevel;
    }

    public void setLevel(TID tid, ObscuredInt level) {
        tidLevel[tid] = level;
    }

    public void clear()
    {
        tidLevel.Clear();
    }

    public bool hasAnySpellUnlock() {
        foreach (var research in getAllResearch()) {
            if (research.Key.isSpellTid()) {
                return true;
            }
        }
        return false;
    }

    // A card can be researched once it is unlocked, that is once it has an entry (the unlocking
    // building sets its level, see SpellHouse and HeroAltar).
    public bool isResearchAvailable(TID tid) {
        // True for any TID with an entry, including one stored at level 0.
        return tidLevel.ContainsKey(tid);
    }

    public bool isResearching() {
        return _researching != TID.TID_NONE;
    }

    public TID getResearchingTID() {
        return _researching;
    }
   
    /// <summary>
    /// Passing true without a TID logs a warning and still stores TID_NONE, so isResearching stays
    /// false.
    /// </summary>
    public void setResearching(bool isResearching, TID TIDResearching = TID.TID_NONE) {
        if(isResearching && TIDResearching == TID.TID_NONE) {
            Debug.LogWarning("Setting as researching but no researching TID");
        }

        if (isResearching) {
            _researching = TIDResearching;
        } else {
            _researching = TID.TID_NONE;
        }
    }

}
