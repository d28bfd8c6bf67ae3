using System;
using System.Reflection;
using UnityEngine;

/// <summary>
/// One row of the "townhall_levels" table; Name is the town hall level ("1", "2", ...).
/// Besides the battle and loot columns, the row has one column per building and trap type, named
/// after its TID member, holding how many of that type the town hall level allows.
/// </summary>
[Serializable]
public class TownHallLevelModel : BaseModel<TownHallLevelModel>
{
    public string Name;
    // player level needed to upgrade the town hall to this level
    public int LevelReq;

    // crowns at stake in a battle against a town hall of this level
    public int BattleCrowns;
    // match making
    public int MatchMakingBase;
    public int MinMatchMaking;
    // percentage of the stored resources an attacker can steal from a town hall of this level
    public int GoldFoodCollectorStealPC;
    public int StonesCollectorStealPC;
    public int GoldFoodStorageStealPC;
    public int StonesStorageStealPC;

    // maximum number of buildings and traps of each type
    public int TID_BUILDING_TOWN_HALL;
    public int TID_BUILDING_FOOD_COLLECTOR;
    public int TID_BUILDING_FOOD_STORAGE;
    public int TID_BUILDING_GOLD_MINE;
    public int TID_BUILDING_GOLD_STORAGE;
    public int TID_BUILDING_BARRACK;
    public int TID_BUILDING_LABORATORY;
    public int TID_BUILDING_CANNON;
    public int TID_BUILDING_ARCHER_TOWER;
    public int TID_BUILDING_WALL;
    public int TID_BUILDING_WIZARD_TOWER;
    public int TID_BUILDING_AIR_DEFENSE;
    public int TID_BUILDING_AIR_BALLISTA_TOWER;
    public int TID_BUILDING_ALLIANCE_CASTLE;
    public int TID_BUILDING_WORKER;
    public int TID_BUILDING_ARMY_CAMP;
    public int TID_BUILDING_FLAG_CAMP;
    public int TID_BUILDING_CONE_TOWER;
    public int TID_BUILDING_HERO_ALTAR;
    public int TID_BUILDING_MANA_STORAGE;
    public int TID_BUILDING_SPELL_HOUSE;
    public int TID_BUILDING_PVE_DEFENSE_ARMY;
    public int TID_BUILDING_RESEARCH_LAB;
    public int TID_BUILDING_ANTI_AIR_TOWER;
    public int TID_BUILDING_SHORT_RANGE_TOWER;
    public int TID_BUILDING_FROM_ITEM;
    public int TID_BUILDING_MONSTER;
    public int TID_BUILDING_HEALING_TOTEM;
    public int TID_BUILDING_SUPPORT_ARMY;
    public int TID_BUILDING_STONE_STORAGE;
    public int TID_BUILDING_MANA_CHARGE_TOWER;
    public int TID_BUILDING_BOOSTER_TOWER;
    public int TID_BUILDING_GEM_COLLECTOR;
    public int TID_BUILDING_STONE_COLLECTOR;
    public int TID_BUILDING_ATTACK_STATION;
    public int TID_BUILDING_MORTAR;
    public int TID_BUILDING_AIR_WAVE_TOWER;
    public int TID_BUILDING_ICE_BEAM_TOWER;
    public int TID_BUILDING_AIR_FLARE_TOWER;
    public int TID_BUILDING_BEASTIARY;
    public int TID_BUILDING_BOMB_TOWER;
    public int TID_BUILDING_SPECIAL_RESEARCH_LAB;
    public int TID_BUILDING_STONE_WALL;
    public int TID_BUILDING_DOOM_TOWER;
    public int TID_TRAP_CHICKEN;
    public int TID_TRAP_EJECTOR;
    public int TID_TRAP_SUPERBOMB;
    public int TID_TRAP_HALLOWEENBOMB;
    public int TID_TRAP_AIR;
    public int TID_TRAP_AIR_MEGA;
    public int TID_TRAP_BOMB;
    public int TID_TRAP_AIR_BOMB;
    public int TID_TRAP_AIR_CHICKEN;

    //------------------------------------------------------------------------
    /// <summary>
    /// How many buildings (or traps) of the model's type a town hall of the given level allows.
    /// 0 when the level or the type has no entry.
    /// </summary>
    public static int getMaxBuildingPerTHLevel(ICommonModel commonModel, int townHallLevel)
    {
        TownHallLevelModel row = FindByName(Mathf.Max(1, townHallLevel).ToString(), 1);
        if (row == null)
        {
            return 0;
        }

        FieldInfo field = typeof(TownHallLevelModel).GetField(commonModel.getTID().ToString());
        if (field == null || field.FieldType != typeof(int))
        {
            return 0;
        }

        return (int)field.GetValue(row);
    }

    //------------------------------------------------------------------------
    /// <summary>
    /// Part of a resource that an attacker can steal from a defender whose town hall has the
    /// given level: stolenPercent is the fraction (0..1) and the result the amount of
    /// resourceAmount that it gives. Collectors and storages have their own percentages, stones
    /// theirs. The attacker's and defender's levels are what the callers know of the battle;
    /// the town hall level alone picks the row.
    /// </summary>
    public static int getStealResourceMax(EResource resource, int resourceAmount, bool collector,
                                          int attackerLevel, int defenderTownHallLevel, int defenderLevel,
                                          out float stolenPercent)
    {
        TownHallLevelModel row = FindByName(Mathf.Max(1, defenderTownHallLevel).ToString(), 1);
        if (row == null)
        {
            stolenPercent = 1f;
            return resourceAmount;
        }

        int percent;
        if (resource == EResource.STONES)
        {
            percent = collector ? row.StonesCollectorStealPC : row.StonesStorageStealPC;
        }
        else
        {
            percent = collector ? row.GoldFoodCollectorStealPC : row.GoldFoodStorageStealPC;
        }

        stolenPercent = Mathf.Clamp01(percent / 100f);
        return Mathf.FloorToInt(resourceAmount * stolenPercent);
    }
}
