using System.Collections.Generic;

using CodeStage.AntiCheat.ObscuredTypes;


using UnityEngine;

/// <summary>
/// Fills a list of UnitModels from the unit prototypes held by a UnitProfiles
/// </summary>
public static class UnitProfilesEx
{
    public static void fillUnitsModels(UnitProfiles fromUPS, List<UnitModel> filler)
    {
        List<UnitProfiles.UnitPrototypeData> unitPrototypes = fromUPS.getUnitPrototypes();
        for (int i = 0; i < unitPrototypes.Count; i++)
        {
            UnitProfiles.UnitPrototypeData unitPrototypeData = unitPrototypes[i];
            TID tid = unitPrototypeData.tid;
            int level = unitPrototypeData.level;

            UnitModel unitModel = BaseModel<UnitModel>.getByTID(tid, level);

            filler.Add(unitModel);
        }
    }
}
