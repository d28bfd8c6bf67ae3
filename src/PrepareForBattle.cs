/*
 * Prepares the attacker's side of a battle and the data for tactical points. The constructor runs
 * in a fixed order. It builds attack items, from the attacker's camps, equipped heroes and spells
 * in an attack or from the replay log otherwise. It primes mana on ManaSys and on those items and
 * initialises the TPS query library. It then gathers unit and building models from unit data,
 * defender traps, ability spawns, every player's buildings and spell items, and generateTacPoints
 * consumes both lists. getAttackItems exposes the built items afterwards.
 */
using System.Collections.Generic;
using Prot2D.Ai.TPS;
using Prot2D.Replay;
using EvtaDor.Production;
using UnityEngine;

public class PrepareForBattle
{
    /// <summary>
    /// Filled across the three fill methods and handed to generateTacPoints together with
    /// buildingModels.
    /// </summary>
    private List<UnitModel> unitModels;
    private List<BuildingModel> buildingModels;
    /// <summary>
    /// Set by loadAttackItems; prepareMana and fillUnitModelsFromAtkItemSpells both read it, so
    /// loading must come before them.
    /// </summary>
    private AttackItems attackItems;

    private Player attackerPlayer;

    /// <summary>
    /// true for a live attack, false for replay playback; it picks where attack items and mana
    /// values come from.
    /// </summary>
    bool isAttack;

    public PrepareForBattle(BattleMap battleMap, bool isAttack)
    {
        this.unitModels = new List<UnitModel>();
        this.buildingModels = new List<BuildingModel>();

        // Read before loadAttackItems and prepareMana, which both go through the attacker player.
        attackerPlayer = Singleton<DataPersistent>.Instance.getAttacker();

        this.isAttack = isAttack;
        // Must precede prepareMana, which writes current and total mana into the attack items.
        loadAttackItems();
        prepareMana();

        // Initialised before generateTPSPoints, which works on the same TPS object.
        battleMap.getTPS().initQueryLibrary();

        generateTPSPoints(battleMap);

        battleMap.getSpawnProcArea().colorLerp(0, 1, SpawnProtectionArea.red);
    }

    private void orderAttackItems()
    {
        attackItems.sort();
    }

    private void generateTPSPoints(BattleMap battleMap)
    {
        // fillUnitModelsFromAtkUnitsAndTraps scans abilities only of units collected during its
        // own run, so models added after it by buildings or spell items do not have their
        // abilities followed.
        fillUnitModelsFromAtkUnitsAndTraps(battleMap);
        fillBothModelsFromBuildings(battleMap);
        fillUnitModelsFromAtkItemSpells(battleMap);

        battleMap.getTPS().generateTacPoints(unitModels, buildingModels);
    }

    #region Debug Methods for Debug Mode
    /// <summary>
    /// Builds test attack items from the DebugSquads scene object instead of the player's base. It
    /// creates one unit item per listed army camp level, fills them with squads in turn, and sets
    /// research, barrack, beastiary, hero altar and spell house levels on the main player. It adds
    /// one paladin per hero altar slot and one earthquake spell per spell house slot. Army camp ids
    /// run from 1 across all of these items.
    /// </summary>
    private void loadDebugAttackItems()
    {
        int armyCampId = 1;

        if (isAttack)
        {
            attackItems = new AttackItems();
            DebugSquads debugSquads = GameObject.Find("DebugSquads").GetComponent<DebugSquads>();

            List<int> armyCampLevels = debugSquads.armyCampLevels;

            for (int i = 0; i < armyCampLevels.Count; i++)
            {
                BuildingModel buildingModel = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_ARMY_CAMP, armyCampLevels[i]);

                AttackItem attackItemGO = new UnitItem(buildingModel.Level, buildingModel.HousingSpace);
                attackItems.addItem(attackItemGO);

                attackItemGO.setArmyCampId(armyCampId++);
            }

            List<AttackItem> attackItemsSorted = attackItems.getItems();

            for (int i = 0; i < attackItemsSorted.Count; i++)
            {
                // The modulo cycles squads when camps outnumber them, e.g. 5 camps with 2 squads
                // get squads 0, 1, 0, 1, 0.
                DebugSquadsInfo squadInfo = debugSquads.squads[i % debugSquads.squads.Count];
                UnitModel unitModel = BaseModel<UnitModel>.getByTID(squadInfo.unitType, squadInfo.unitsLevel);
                attackItemsSorted[i].setItem(unitModel, false);
            }


            Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
            //BARRACK LEVEL BLOCKER SYSTEM
            player.getResearchInfo().clear();
            // The highest BuildingUnlockLevel among Attack squads becomes the barrack level and
            // among Monster squads the beastiary level; both start at 0.
            int maxAttackUnitBuildingUnlockLvl = 0;
            int maxMonsterBuildingUnlockLvl = 0;

            for (int i = 0; i < debugSquads.squads.Count; i++)
            {
                UnitModel unitModel = BaseModel<UnitModel>.getByTID(debugSquads.squads[i].unitType, debugSquads.squads[i].unitsLevel);
                if (unitModel.UnitType == "Attack")
                {
                    if (maxAttackUnitBuildingUnlockLvl < unitModel.BuildingUnlockLevel)
                    {
                        maxAttackUnitBuildingUnlockLvl = unitModel.BuildingUnlockLevel;
                    }
                }
                else if (unitModel.UnitType == "Monster")
                {
                    if (maxMonsterBuildingUnlockLvl < unitModel.BuildingUnlockLevel)
                    {
                        maxMonsterBuildingUnlockLvl = unitModel.BuildingUnlockLevel;
                    }
                }

                player.getResearchInfo().setLevel(debugSquads.squads[i].unitType, debugSquads.squads[i].unitsLevel);
            }
            player.setBarrackLvl(maxAttackUnitBuildingUnlockLvl);
            player.setBeastiaryLvl(maxMonsterBuildingUnlockLvl);

            BuildingModel altarModel = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_HERO_ALTAR, debugSquads.heroAltarLevel);
            int nHeroMax = altarModel.NumUnits;
            player.setHeroAltarLevel(altarModel.Level);

            for (int i = 0; i < nHeroMax; i++)
            {
                AttackItem attackItemGO = new UnitItem(altarModel.Level, 1);
                attackItems.addItem(attackItemGO);

                attackItemGO.setArmyCampId(armyCampId++);
                attackItemGO.setHeroSlotPos(i);
                // Uses the level research info holds for TID_PALADIN after the clear above, which
                // only the squad loop can have set.
                attackItemGO.setItem(BaseModel<UnitModel>.getByTID(TID.TID_PALADIN, (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(TID.TID_PALADIN)), false);
            }


            BuildingModel spellHouseModel = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_SPELL_HOUSE, debugSquads.spellHouseLevel);

            // Slot count comes from the configured spell house level, before the loop below may
            // raise the level stored on the player.
            int nSpellsMax = spellHouseModel.NumSpells;

            int spellHouseLevel = debugSquads.spellHouseLevel;
            for (int i = 0; i < debugSquads.spells.Count; i++)
            {
                SpellModel spellModel = BaseModel<SpellModel>.getByTID(debugSquads.spells[i].unitType, debugSquads.spells[i].unitsLevel);
                Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().setLevel(debugSquads.spells[i].unitType, debugSquads.spells[i].unitsLevel);
                // Raises the spell house level to the highest usage level any configured spell
                // needs.
                if (spellHouseLevel < spellModel.getUsageLevel())
                {
                    spellHouseLevel = spellModel.getUsageLevel();
                }

            }
            Singleton<DataPersistent>.Instance.getMainPlayer().setSpellHouseLvl(spellHouseLevel);

            for (int i = 0; i < nSpellsMax; i++)
            {
                AttackItem attackItemGO = new SpellItem(i);
                attackItems.addItem(attackItemGO);

                attackItemGO.setArmyCampId(armyCampId++);

                SpellModel spellModel = BaseModel<SpellModel>.getByTID(TID.TID_SPELL_EARTH_QUAKE, (int)Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(TID.TID_SPELL_EARTH_QUAKE));
                attackItemGO.setItem(spellModel, false);
            }
        }
    }
    #endregion

    #region Loaders
    /// <summary>
    /// In an attack, each army camp gives one unit item sized by its HousingSpace and keyed by the
    /// camp's id. Each non-null equipped hero or spell gives one item at its researched level,
    /// keyed by its slot index, but only when the hero altar or spell house level is above 0.
    /// Otherwise the items come from the replay log and are made non-interactive.
    /// </summary>
    private void loadAttackItems()
    {
        if (isAttack)
        {
            this.attackItems = new AttackItems();

            List<DefenseArmy> armyCampList = attackerPlayer.getArmyCampList();

            for (int i = 0; i < armyCampList.Count; i++) // Load Units from the User's Base
            {
                BuildingModel buildingModel = armyCampList[i].buildingModel;

                AttackItem attackItemGO = new UnitItem(buildingModel.Level, buildingModel.HousingSpace);
                attackItemGO.setItem(armyCampList[i].getUnitModel(), false);
                this.attackItems.addItem(attackItemGO);

                attackItemGO.setArmyCampId(armyCampList [i].getID());
            }

            List<TID> heroList = attackerPlayer.getHerosEquipped().getHeroes();
            ResearchInfo researchInfo = attackerPlayer.getResearchInfo();
            int heroAltarLvl = attackerPlayer.getHeroAltarLvl();

            // With no hero altar, equipped heroes are skipped entirely.
            if (heroAltarLvl > 0)
            {
                for (int i = 0; i < heroList.Count; i++) // Load Heroes from the User's Base
                {
                    TID heroTid = heroList[i];
                    // TID_NULL marks an empty slot; i still serves as the slot position, so heroes
                    // [A, NULL, B] get positions 0 and 2.
                    if (heroTid != TID.TID_NULL)
                    {
                        int heroLvl = (int)researchInfo.getLevel(heroTid);

                        AttackItem attackItem = new UnitItem(heroAltarLvl, 1);
                        attackItem.setHeroSlotPos(i);
                        attackItem.setItem(BaseModel<UnitModel>.getByTID(heroTid, heroLvl), false);
                        this.attackItems.addItem(attackItem);

                        attackItem.setArmyCampId(i);
                    }
                }
            }

            List<TID> spellList = attackerPlayer.getSpellEquipped().getSpells();
            int spellHouseLvl = attackerPlayer.getSpellHouseLvl();

            if (spellHouseLvl > 0)
            {
                for (int i = 0; i < spellList.Count; i++) // Load Spells from the User's Base
                {
                    TID spellTID = spellList[i];
                    if (spellTID != TID.TID_NULL)
                    {
                        int spellLvl = (int)researchInfo.getLevel(spellTID);

                        AttackItem attackItem = new SpellItem(i);
                        attackItem.setItem(BaseModel<SpellModel>.getByTID(spellTID, spellLvl), false);

                        this.attackItems.addItem(attackItem);

                        attackItem.setArmyCampId(i);
                    }
                }
            }
        }
        else
        {
            ReplaySys replaySys = this.attackerPlayer.getReplaySys();
            this.attackItems = replaySys.getMediaReplay().getReplayLog().getAttackItems();
            // Replay items are switched off for interaction during playback.
            this.attackItems.setAttackItemsInteractuable(false);
        }
    }
    #endregion

    #region Take Units and Buildings necessary to Tac Points
    /// <summary>
    /// Seeds unitModels with the level-1 row of every Attack, Monster, Hero and Spell unit. It then
    /// adds the unit named by each defender trap and follows each collected unit's ability hooks to
    /// add the units those abilities spawn.
    /// </summary>
    private void fillUnitModelsFromAtkUnitsAndTraps(BattleMap battleMap)
    {
        // Get all units
        // If Unit Type is [ ATTACK | MONSTER | HERO | SPELL ] and unit level == 1
        //  => Append to unitModels
        UnitModel[] unitModels               = BaseModel<UnitModel>.getAllExcelRows();
        for (int i = 0; i < unitModels.Length; i++)
        {
            // Only level-1 rows are taken, so other levels of the same unit are not added here.
            if (unitModels[i].Level == 1)
            {
                if (unitModels[i].UnitType == "Attack" ||
                    unitModels[i].UnitType == "Monster" ||
                    unitModels[i].UnitType == "Hero" ||
                    unitModels[i].UnitType == "Spell")
                {
                    this.unitModels.Add(unitModels[i]);
                }
            }
        }

        IList<Trap> traps = Singleton<DataPersistent>.Instance.getDefender().getEntitties().getTraps();
        for (int i = 0; i < traps.Count; i++)
        {
            if (!string.IsNullOrEmpty(traps[i].trapModel.Unit))
            {
                // Looked up by name; the Contains check keeps one entry when several traps share a
                // unit.
                UnitModel trapUnitModel = BaseModel<UnitModel>.FindByName(traps[i].trapModel.Unit);
                if (!this.unitModels.Contains(trapUnitModel))
                {
                    this.unitModels.Add(trapUnitModel);
                }
            }
        }

        // For all attackUnits and trapUnits, look at their ability values
        // In case they spawn a unit, push it in unitModels
        int size = this.unitModels.Count;
        // size is fixed before the loop and walked backwards, so units appended by
        // unitModelFromAbility are not themselves scanned. E.g. with 3 units, indices 2, 1, 0 are
        // scanned even if a spawn makes the list 4 long.
        while (size-- > 0)
        {
            this.unitModelFromAbility(this.unitModels[size].OnSpawn);
            this.unitModelFromAbility(this.unitModels[size].OnDeath);
            this.unitModelFromAbility(this.unitModels[size].OnTargetDeath);
            this.unitModelFromAbility(this.unitModels[size].OnTargetKill);
            this.unitModelFromAbility(this.unitModels[size].OnClick);
            this.unitModelFromAbility(this.unitModels[size].OnHit);
            this.unitModelFromAbility(this.unitModels[size].OnAfterHit);
            this.unitModelFromAbility(this.unitModels[size].OnHitFirst);
            this.unitModelFromAbility(this.unitModels[size].OnGetHit);
            this.unitModelFromAbility(this.unitModels[size].OnHitFirstEver);
        }
    }

    /// <summary>
    /// This function takes an AbilityName and, if the ability spawns a unit, pushes that unit's UnitModel
    /// into unitModels
    /// </summary>
    /// <param name="abilityName">The name of the ability to look up</param>
    private void unitModelFromAbility(string abilityName)
    {
        // If the ability name is filled then search for the ability template
        // if the template has a Spawn then get its definition to an UnitModel
        // push in this.unitModels
        if (!string.IsNullOrEmpty(abilityName))
        {
            AbilityModel model = BaseModel<AbilityModel>.FindByName(abilityName);
            if (model == null)
            {
                // A missing ability aborts the constructor and with it the whole battle
                // preparation.
                throw new System.NullReferenceException("cannot find ability: " + abilityName);
            }
            // Abilities without SpawnUnit add nothing; a spawned unit is added once thanks to the
            // Contains check.
            if (!string.IsNullOrEmpty(model.SpawnUnit))
            {
                UnitModel spawnUnitModel = BaseModel<UnitModel>.FindByName(model.SpawnUnit);
                if (!this.unitModels.Contains(spawnUnitModel))
                {
                    this.unitModels.Add(spawnUnitModel);
                }
            }
        }
    }

    /// <summary>
    /// Counts every building of every player into the map's buildingClassesCounter and collects
    /// each distinct BuildingModel. It also adds the unit models garrisoned in army camps, PVE
    /// defense armies and support armies.
    /// </summary>
    private void fillBothModelsFromBuildings(BattleMap battleMap)
    {
        BuildingClassesCounter buildingClassesCounter = battleMap.buildingClassesCounter;
        // Cleared first so counts from an earlier preparation on the same map do not pile up.
        buildingClassesCounter.clear();

        // Get all buildings from both attacker and defender players and count them on the BattleMap
        Player[] players = Singleton<DataPersistent>.Instance.getPlayers();
        for (int i = 0; i < players.Length; i++)
        {
            IList<Building> buildings = players[i].getEntitties().getBuildings();
            for (int j = 0; j < buildings.Count; j++)
            {
                BuildingModel buildingModel = buildings[j].buildingModel;
                TID buildingTid = buildingModel.TID;

                // Each building adds 1 to the counter, duplicates included, while buildingModels
                // keeps one entry per model.
                battleMap.buildingClassesCounter.Add(buildings[j], 1);

                if(!this.buildingModels.Contains(buildingModel))
                {
                    this.buildingModels.Add(buildings[j].buildingModel);
                }

                // The TID chooses the cast; a building with one of these TIDs that is not the
                // matching class throws InvalidCastException. Any other TID adds no units.
                switch (buildingTid)
                {
                    // If the Building holds units, push their UnitModels
                    case TID.TID_BUILDING_ARMY_CAMP:
                    case TID.TID_BUILDING_PVE_DEFENSE_ARMY:
                        DefenseArmy defenseArmy = (DefenseArmy)buildings[j];
                        UnitModel model = defenseArmy.getUnitModel();
                        if (!this.unitModels.Contains(model))
                        {
                            this.unitModels.Add(model);
                        }
                        break;
                    case TID.TID_BUILDING_SUPPORT_ARMY:
                        // A support army can hold several unit models, each added once.
                        SupportArmy supportArmy = (SupportArmy)buildings[j];
                        IList<UnitModel> models = supportArmy.getUnitModels();
                        for (int k = 0; k < models.Count; k++)
                        {
                            if (!this.unitModels.Contains(models[k]))
                            {
                                this.unitModels.Add(models[k]);
                            }
                        }
                        break;
                    default:
                        break;
                }
            }
        }
    }

    /// <summary>
    /// For each spell item whose SpellModel names a Unit, adds that unit at the spell's UnitLevel.
    /// </summary>
    private void fillUnitModelsFromAtkItemSpells(BattleMap battleMap)
    {
        List<AttackItem> attackItemsSorted = attackItems.getItems();
        for (int i = 0; i < attackItemsSorted.Count; i++)
        {
            if (attackItemsSorted[i].getTID().isSpellTid())
            {
                // The level comes from the item itself, so replay items use the logged spell
                // level.
                SpellModel model = BaseModel<SpellModel>.getByTID(attackItemsSorted[i].getTID(), attackItemsSorted[i].getLevel());
                if (!string.IsNullOrEmpty(model.Unit))
                {
                    UnitModel unitModelSpawn = BaseModel<UnitModel>.FindByName(model.Unit, model.UnitLevel);
                    this.unitModels.Add(unitModelSpawn);
                }
            }
        }
    }

    #endregion

    /// <summary>
    /// Fills attack range data in the TPS hierarchy helper, once per player's building list.
    /// </summary>
    private void initHrchAttackRangePoints(BattleMap battleMap)
    {
        HrchyAttackRangeHelper hrchyAttkRangeHelper = battleMap.getTPS().getHrchAttackRangeHelper();

        Player[] players = Singleton<DataPersistent>.Instance.getPlayers();
        for (int i = 0; i < players.Length; i++)
        {
            List<Building> buildings = players[i].getEntitties().getBuildings();
            hrchyAttkRangeHelper.fillRange(buildings, battleMap.getTPS());
        }
    }

    #region Prepare Mana
    /// <summary>
    /// In an attack, current and max mana come from the attacker's resource manager, and unfinished
    /// ResourceProductions report queued units to ManaSys. In a replay, both equal the logged
    /// attacker mana, e.g. a log of 120 gives 120 of 120. The current value then goes to ManaSys
    /// and both values to the attack items, so attackItems must already exist.
    /// </summary>
    private void prepareMana()
    {
        ManaSys manaSys = attackerPlayer.getManaSys();
        int previousManaAmount = 0;
        int maxManaCapacity = 0;

        if (isAttack)
        {
            previousManaAmount = attackerPlayer.getResourceManager().getCurrentValue(EResource.MANA);
            maxManaCapacity = attackerPlayer.getResourceManager().getMaxValue(EResource.MANA);

            IList<EvtaDor.Production.Production> productions = SingletonMono<UnitProductionManager>.Instance.getAllProductions();
            // One setManaUnitsInQueueBeforeBattle call per unfinished ResourceProduction, walking
            // backwards so the lowest index calls last.
            for (int i = productions.Count - 1; i >= 0; i--)
            {
                if (!productions[i].isCompleted() && productions[i] is ResourceProduction)
                {
                    ResourceProduction resourceProduction = productions[i] as ResourceProduction;

                    manaSys.setManaUnitsInQueueBeforeBattle((int)resourceProduction.nResourceUnits);
                }
            }
        }
        else
        {
            ReplaySys replaySys = attackerPlayer.getReplaySys();
            int attackerMana = replaySys.getMediaReplay().getReplayLog().getAttackerMana();
            previousManaAmount = attackerMana;
            maxManaCapacity = attackerMana;
        }


        manaSys.setManaBeforeBattle(previousManaAmount);

        this.attackItems.setCurrentMana(previousManaAmount);
        this.attackItems.setTotalMana(maxManaCapacity);
    }

    /// <summary>
    /// Debug counterpart, acting only in an attack: current and max mana come from DebugSpells when
    /// debugMana is set, and stay 0 otherwise.
    /// </summary>
    private void prepareDebugMana()
    {

        if (isAttack)
        {
            ManaSys manaSys = attackerPlayer.getManaSys();
            int previousManaAmount = 0;
            int maxManaCapacity = 0;

            if (SingletonMono<DebugConstants>.Instance.debugMana)
            {
                previousManaAmount = SingletonMono<DebugSpells>.Instance.currentMana;
                maxManaCapacity = SingletonMono<DebugSpells>.Instance.maxMana;
            }

            manaSys.setManaBeforeBattle(previousManaAmount);

            this.attackItems.setCurrentMana(previousManaAmount);
            this.attackItems.setTotalMana(maxManaCapacity);
        }


    }
    #endregion

    #region Accessors
    /// <summary>
    /// Returns the items built, or taken from the replay log, during the constructor.
    /// </summary>
    public AttackItems getAttackItems()
    {
        return this.attackItems;
    }
    #endregion
}
