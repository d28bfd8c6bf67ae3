/*
 * Picks the next daily quest for a player and returns it through three out values: the quest TID,
 * a data string naming the unit, spell, building or resource involved (or "-1"), and a target
 * count. GetNextQuest builds a weighted, shuffled pool from all QuestModel rows. It then walks
 * that pool and takes the first quest the player can do and does not already have open, as judged
 * by Exists against the player's DailyQuests registers. GetUnitData and GetSpellData supply the
 * random unit or spell for the deploy quests, limited by the level of the building that unlocks
 * them. Counts scale a MinCount..MaxCount roll by the player's buildings or town hall level.
 */
using System;
using System.Collections.Generic;
using System.Linq;

/// <summary>
/// This class factories the quests of the game mission panel menu.
/// </summary>
public class QuestFactory
{
    #region PublicMethods
    /// <summary>
    /// Outputs start as TID_NONE, "-1" and 0 and are overwritten together only when a quest is
    /// chosen; if nothing is chosen within 100 passes the method throws instead of returning these
    /// defaults.
    /// </summary>
    public static void GetNextQuest(Player player, out TID questTid, out string data, out int count)
    {
        questTid = TID.TID_NONE;
        data = "-1";
        count = 0;

        // Seeding from a fresh Guid hash gives each call a different sequence; this one Random
        // instance then feeds the shuffle and every roll below.
        var seed = Guid.NewGuid().GetHashCode();
        var rand = new System.Random(seed);

        // Copying into a new list lets the weighted duplicates be appended without altering the
        // source rows.
        var quests = new List<QuestModel>(BaseModel<QuestModel>.getAllExcelRows());
        
        var listCount = quests.Count;
        // Walks the original rows from the end and appends SelectionWeight - 1 extra references to
        // each, so weight 3 yields three entries in all, while weight 1, 0 or negative leaves one.
        // Appended copies lie past the original count, so this loop never revisits them.
        while (listCount-- > 0)
        {
            var quest = quests[listCount];

            var addCount = quest.SelectionWeight - 1;
            while (addCount-- > 0)
            {
                quests.Add(quest);
            }
        }
        // listCount now includes the duplicates. The shuffle gives each entry one random key and
        // sorts by it, so heavier quests are more likely to sit early and be tried first.
        listCount = quests.Count;
        quests = quests.OrderBy(x => rand.Next()).ToList();

        DailyQuests dailyQuests = player.DailyQuests;
        var questRegisters = dailyQuests.QuestRegisters;

        var buildings = player.getEntitties().getBuildings();

        // Used by the DestroyBuildings branch to keep one model per building TID; that branch
        // clears it on every visit.
        var visited = new HashSet<TID>();

        // Up to 100 full passes over the pool. Each branch rerolls its unit, spell or building on
        // every visit, so a quest skipped as a duplicate in one pass may succeed in a later one.
        // The first branch that passes its checks sets all three outputs and returns, and entries
        // whose TID matches no branch are skipped.
        int iteration = 100;
        while (iteration-- > 0)
        {
            for (int i = 0; i < listCount; i++)
            {
                var quest = quests[i];
                // DeployTroops
                if (quest.TID == TID.TID_QUEST_DEPLOY_TROOPS)
                {
                    // Requires a barrack; the unit comes from level-1 "Attack" units whose unlock
                    // level does not exceed the barrack's level.
                    Building barrack = player.getEntitties().getBuildingByTID(TID.TID_BUILDING_BARRACK);
                    if (barrack == null) continue;

                    var unitData = GetUnitData("Attack", barrack.buildingModel.Level, rand);
                    var isExists = Exists(questRegisters, unitData.Name, quest);

                    if (isExists)
                    {
                        continue;
                    }
                    var campCount = 0;
                    for (int bi = 0; bi < buildings.Count; bi++)
                    {
                        if (buildings[bi].buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP)
                        {
                            campCount++;
                        }
                    }

                    questTid = quest.TID;
                    data = unitData.Name;
                    // Next excludes its upper bound, hence MaxCount + 1. Example: 3 army camps and
                    // a roll of 5 give 0.34 * 3 * 5 = 5.1, rounded up to 6; with no camps the
                    // count is 0.
                    count = (int)Math.Ceiling(0.34f * campCount * rand.Next(quest.MinCount, quest.MaxCount + 1));

                    return;
                }
                // DeployBeasts
                else if (quest.TID == TID.TID_QUEST_DEPLOY_BEASTS)
                {
                    // Same pattern as the troop quest, but it uses "Monster" units gated by this
                    // building's level and the plain roll as the count.
                    Building beastiary = player.getEntitties().getBuildingByTID(TID.TID_BUILDING_BEASTIARY);
                    if (beastiary == null) continue;

                    var unitData = GetUnitData("Monster", beastiary.buildingModel.Level, rand);
                    var isExists = Exists(questRegisters, unitData.Name, quest);

                    if (isExists)
                    {
                        continue;
                    }

                    questTid = quest.TID;
                    data = unitData.Name;
                    count = rand.Next(quest.MinCount, quest.MaxCount + 1);

                    return;
                }
                // DeployHeroes
                else if (quest.TID == TID.TID_QUEST_DEPLOY_HEROES)
                {
                    // Uses "Hero" units gated by the hero altar level, with the plain roll as the
                    // count.
                    Building heroAltarLobby = player.getEntitties().getBuildingByTID(TID.TID_BUILDING_HERO_ALTAR);
                    if (heroAltarLobby == null) continue;

                    var unitData = GetUnitData("Hero", heroAltarLobby.buildingModel.Level, rand);
                    var isExists = Exists(questRegisters, unitData.Name, quest);

                    if (isExists)
                    {
                        continue;
                    }

                    questTid = quest.TID;
                    data = unitData.Name;
                    count = rand.Next(quest.MinCount, quest.MaxCount + 1);

                    return;
                }
                // DeploySpells
                else if (quest.TID == TID.TID_QUEST_DEPLOY_SPELLS)
                {
                    // The spell is drawn by GetSpellData using the spell house level, with the
                    // plain roll as the count.
                    Building spellHouseLevelLobby = player.getEntitties().getBuildingByTID(TID.TID_BUILDING_SPELL_HOUSE);
                    if (spellHouseLevelLobby == null) continue;

                    var spellData = GetSpellData(spellHouseLevelLobby.buildingModel.Level, rand);
                    var isExists = Exists(questRegisters, spellData.Name, quest);

                    if (isExists)
                    {
                        continue;
                    }

                    questTid = quest.TID;
                    data = spellData.Name;
                    count = rand.Next(quest.MinCount, quest.MaxCount + 1);

                    return;
                }
                // DestroyBuildings
                else if (quest.TID == TID.TID_QUEST_DESTROY_BUILDINGS)
                {
                    // Keeps the first model seen for each distinct building TID, so a type owned
                    // many times is no more likely to be picked than a type owned once.
                    visited.Clear();
                    var visitList = new List<BuildingModel>(buildings.Count);
                    for (int bi = 0; bi < buildings.Count; bi++)
                    {
                        if (!visited.Add(buildings[bi].buildingModel.TID)) continue;
                        visitList.Add(buildings[bi].buildingModel);
                    }

                    var rndIndex = 0;
                    BuildingModel randomBuilding = null;
                    // Redraws until the picked model's BuildingClass is not "Wall", so walls are
                    // never the target.
                    do
                    {
                        rndIndex = rand.Next(visitList.Count);
                        randomBuilding = visitList[rndIndex];
                    }
                    while (randomBuilding.BuildingClass == "Wall");

                    var isExists = Exists(questRegisters, randomBuilding.Name, quest);

                    if (isExists)
                    {
                        continue;
                    }

                    // The target scales with how many buildings of the chosen type the player
                    // owns; example: 4 of that type and a roll of 2 give 8.
                    var number = 0;
                    for (int bi = 0; bi < buildings.Count; bi++)
                    {
                        if (buildings[bi].buildingModel.TID == randomBuilding.TID)
                        {
                            number++;
                        }
                    }

                    questTid = quest.TID;
                    data = randomBuilding.Name;
                    count = number * rand.Next(quest.MinCount, quest.MaxCount + 1);

                    return;
                }
                // StealGold
                else if (quest.TID == TID.TID_QUEST_STEAL_GOLD)
                {
                    // Checks for an open gold quest first, then requires a gold mine.
                    var isExists = Exists(questRegisters, "Gold", quest);

                    if (isExists)
                    {
                        continue;
                    }

                    Building goldMine = player.getEntitties().getBuildingByTID(TID.TID_BUILDING_GOLD_MINE);
                    if (goldMine == null) continue;

                    // Sums the hourly output of every building instance producing "Gold"; rows
                    // with zero or negative output are left out.
                    int totalBSGold = 0;
                    for (int bi = 0; bi < buildings.Count; bi++)
                    {
                        if (buildings[bi].buildingModel.ResourcePerHour > 0 && buildings[bi].buildingModel.ProducesResource == "Gold")
                        {
                            totalBSGold += buildings[bi].buildingModel.ResourcePerHour;
                        }
                    }

                    // Level of the first town hall found; it stays 0 when there is none. That
                    // level, as text, is the key passed to FindByName.
                    var lightsout = 0;
                    for (int bi = 0; bi < buildings.Count; bi++)
                    {
                        if (buildings[bi].buildingModel.TID == TID.TID_BUILDING_TOWN_HALL)
                        {
                            lightsout = buildings[bi].buildingModel.Level;
                            break;
                        }
                    }

                    var townHallModel = TownHallLevelModel.FindByName(lightsout.ToString(), 1);
                    var GoldFoodCollectorStealPC = townHallModel.GoldFoodCollectorStealPC;

                    // Example: 730 per hour, a steal percent of 10 and a roll of 3 give 730 * 10 /
                    // 100 * 3 * 5 = 1095.
                    var stealGoldCount = (int)Math.Floor(totalBSGold * GoldFoodCollectorStealPC / 100.0f * rand.Next(quest.MinCount, quest.MaxCount + 1) * 5);

                    // Integer division followed by multiplication rounds down to a multiple of
                    // 100, so 1095 becomes 1000 and anything under 100 becomes 0.
                    var stealRemainder = stealGoldCount / 100 * 100;

                    questTid = quest.TID;
                    data = "Gold";
                    count = stealRemainder;

                    return;
                }
                // StealStones
                else if (quest.TID == TID.TID_QUEST_STEAL_STONES)
                {
                    // Requires both a stone storage and a stone collector before checking for an
                    // open duplicate.
                    Building stoneStorage = player.getEntitties().getBuildingByTID(TID.TID_BUILDING_STONE_STORAGE);
                    if (stoneStorage == null) continue;

                    Building stoneCollector = player.getEntitties().getBuildingByTID(TID.TID_BUILDING_STONE_COLLECTOR);
                    if (stoneCollector == null) continue;

                    var isExists = Exists(questRegisters, "Stones", quest);

                    if (isExists)
                    {
                        continue;
                    }

                    int totalBSStone = 0;
                    for (int bi = 0; bi < buildings.Count; bi++)
                    {
                        if (buildings[bi].buildingModel.ResourcePerHour > 0 && buildings[bi].buildingModel.ProducesResource == "Stones")
                        {
                            totalBSStone += buildings[bi].buildingModel.ResourcePerHour;
                        }
                    }

                    var lightsout = 0;
                    for (int bi = 0; bi < buildings.Count; bi++)
                    {
                        if (buildings[bi].buildingModel.TID == TID.TID_BUILDING_TOWN_HALL)
                        {
                            lightsout = buildings[bi].buildingModel.Level;
                            break;
                        }
                    }

                    var townHallModel = TownHallLevelModel.FindByName(lightsout.ToString(), 1);
                    var StonesCollectorStealPC = townHallModel.StonesCollectorStealPC;

                    // Uses the same formula as gold, with the town hall level's stone steal
                    // percent.
                    var stealGoldCount = (int)Math.Floor(totalBSStone * StonesCollectorStealPC / 100.0f * rand.Next(quest.MinCount, quest.MaxCount + 1) * 5);

                    // Rounds down to a multiple of 10, so 1095 becomes 1090.
                    var stealRemainder = stealGoldCount / 10 * 10;

                    questTid = quest.TID;
                    data = "Stones";
                    count = stealRemainder;

                    return;
                }
                // WinStars
                else if (quest.TID == TID.TID_QUEST_WIN_STARS)
                {
                    // Star and crown quests have no target, so "-1" is both the data written and
                    // the value compared against open registers, which allows only one open quest
                    // of each kind.
                    var isExists = Exists(questRegisters, "-1", quest);

                    if (isExists)
                    {
                        continue;
                    }

                    var lightsout = 0;
                    for (int bi = 0; bi < buildings.Count; bi++)
                    {
                        if (buildings[bi].buildingModel.TID == TID.TID_BUILDING_TOWN_HALL)
                        {
                            lightsout = buildings[bi].buildingModel.Level;
                            break;
                        }
                    }

                    var townHallModel = TownHallLevelModel.FindByName(lightsout.ToString(), 1);

                    questTid = quest.TID;
                    data = "-1";
                    // The count is three times the roll; a roll of 4 asks for 12 stars.
                    count = 3 * rand.Next(quest.MinCount, quest.MaxCount + 1);

                    return;
                }
                // WinCrowns
                else if (quest.TID == TID.TID_QUEST_WIN_CROWNS)
                {
                    var isExists = Exists(questRegisters, "-1", quest);

                    if (isExists)
                    {
                        continue;
                    }

                    var lightsout = 0;
                    for (int bi = 0; bi < buildings.Count; bi++)
                    {
                        if (buildings[bi].buildingModel.TID == TID.TID_BUILDING_TOWN_HALL)
                        {
                            lightsout = buildings[bi].buildingModel.Level;
                            break;
                        }
                    }

                    var townHallModel = TownHallLevelModel.FindByName(lightsout.ToString(), 1);

                    questTid = quest.TID;
                    data = "-1";
                    // The crown target is the town hall level's BattleCrowns value times the roll.
                    count = townHallModel.BattleCrowns * rand.Next(quest.MinCount, quest.MaxCount + 1);

                    return;
                }
            }
        }

        // The loop condition leaves iteration at -1 only after all 100 passes end without a
        // return. This covers an empty quest table and a pool where no quest fits the player.
        if (iteration == -1)
        {
            throw new Exception("Excels are wrong.");
        }
    }
    #endregion

    #region PrivateMethods
    /// <summary>
    /// Reports whether the player already has an open register (one whose NextInCt is 0) for this
    /// quest TID with exactly this data string. Registers with a nonzero NextInCt are ignored, the
    /// string comparison is ordinal, and an empty array gives false.
    /// </summary>
    private static bool Exists(QuestRegister[] questRegisters, string dataName, QuestModel questModel)
    {
        bool exists = Array.Exists(questRegisters, obj =>
        {
            if (obj.Data.NextInCt == 0)
            {
                var questTid = obj.Data.QuestTID;
                if (questTid == questModel.TID)
                {
                    var data = obj.Data.Data;
                    if (dataName == data)
                    {
                        return true;
                    }
                }
            }
            return false;
        });
        return exists;
    }

    /// <summary>
    /// Picks uniformly among level-1 rows of the given UnitType whose BuildingUnlockLevel is at
    /// most buildingLevel. Example: with a level 2 building, units unlocking at 1 and 2 qualify,
    /// but one unlocking at 3 does not. At least one row must qualify, because indexing an empty
    /// list throws.
    /// </summary>
    private static UnitModel GetUnitData(string unitType, int buildingLevel, System.Random random)
    {
        var unitModels = UnitModel.getAllExcelRows();

        var randomUnitModels = new List<UnitModel>();
        for (int i = 0; i < unitModels.Length; i++)
        {
            var unitModel = unitModels[i];
            if (unitModel.Level == 1)
            {
                if (unitModel.UnitType == unitType)
                {
                    var unitClassIsBigger = unitModel.BuildingUnlockLevel > buildingLevel;
                    if (!unitClassIsBigger)
                    {
                        randomUnitModels.Add(unitModel);
                    }
                }
            }
        }

        return randomUnitModels[random.Next(randomUnitModels.Count)];
    }

    /// <summary>
    /// Works like GetUnitData without a type filter: it picks uniformly among level-1 spells whose
    /// SpellHouseLevel is at most buildingLevel, and at least one spell must qualify.
    /// </summary>
    private static SpellModel GetSpellData(int buildingLevel, System.Random random)
    {
        var spellModels = SpellModel.getAllExcelRows();

        var randomSpellModels = new List<SpellModel>();
        for (int i = 0; i < spellModels.Length; i++)
        {
            var SpellModel = spellModels[i];
            if (SpellModel.Level == 1)
            {
                var spellClassIsBigger = SpellModel.SpellHouseLevel > buildingLevel;
                if (!spellClassIsBigger)
                {
                    randomSpellModels.Add(SpellModel);
                }
            }
        }

        return randomSpellModels[random.Next(randomSpellModels.Count)];
    }
    #endregion
}
