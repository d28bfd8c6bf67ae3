/*
 * Attack bar item for a troop or hero, deployed as a formation around the drop cell. setItem
 * decides hero status before the base computes the count. Heroes therefore always count as one,
 * while other units count as many as the camp's housing space fits. canSpawn rejects a drop by
 * throwing when the count is empty, the spawn cell is invalid, the navigation cell is blocked or
 * the cell is in a spawn protection area. spawn creates the units, plus one captain while
 * CAPTAIN_AS_EXTRA_UNIT is set, and keeps the hero unit for ApplyAbility. It then advances PvP
 * deploy quests and lets the base record the replay command.
 */
using System;
using System.Collections.Generic;
using EvtaDor.Messages;
using EvtaDor.Abilities;
using UnityEngine;
using Daldevo.CompactVersion;
using Prot2D.Replay;
using Prot2D.Game;

public class UnitItem : AttackItem
{
    private static bool CAPTAIN_AS_EXTRA_UNIT = true;
    private int buildingLevel;
    /// <summary>
    /// Housing space of the source building; divided by the unit's housing space, it gives the
    /// count.
    /// </summary>
    private int buildingHS;
    private bool isHero;
    private Unit hero;
    public bool abilityAplied;

    public UnitItem(int buildingLevel, int buildingHS) : base()
    {
        this.buildingLevel = buildingLevel;
        this.buildingHS = buildingHS;
    }

    public override int getBuildingLevel()
    {
        return buildingLevel;
    }

    public override bool canSpawn(UnityEngine.Vector3 pos)
    {
        // The drop point is converted twice: to the common battle grid for the bounds and
        // protection checks, and to the hierarchical grid for the navigation check.
        Point commonCell = ((UnityEngine.Vector2)pos).worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
        Point hrchyCell = ((UnityEngine.Vector2)pos).worldSpaceToGridSpace(Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        int count = getCount();
        if (count == 0)
        {
            throw new System.ArgumentOutOfRangeException(null, TextModel.findByNameAndReplaceLbs(TID.TID_OTHER_TROOP_LEFT, new KeyValuePair<string, string>[0]));
        }
        if (!GridExtensions.validSpawnCell(commonCell.x, commonCell.y, Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows))
        {
            throw new System.InvalidOperationException(TextModel.findByNameAndReplaceLbs(TID.TID_INVALID_PLACEMENT, new KeyValuePair<string, string>[0]));
        }

        // The navigation grid value is read as a TID and compared with the blocked marker.
        TID value = (TID)SingletonMono<BattleMap>.Instance.map.hrchyNavGrid.getValue(hrchyCell.x, hrchyCell.y);
        if (value == TID.TID_BLOCKED)
        {
            throw new System.InvalidOperationException(TextModel.findByNameAndReplaceLbs(TID.TID_INVALID_PLACEMENT, new KeyValuePair<string, string>[0]));
        }
        // The protection test uses the common cell converted into hierarchical grid space.
        if (SingletonMono<BattleMap>.Instance.map.isSpawnProtectionArea(commonCell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE)))
        {
            throw new System.InvalidOperationException(TextModel.findByNameAndReplaceLbs(TID.TID_INVALID_PLACEMENT, new KeyValuePair<string, string>[0]));
        }

        return true;
    }

    public override void spawn(Point cell, bool isReplay = false)
    {
        if (!BattleController.BATTLE_STARTED)
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().startTheBattle();

        Point[] points;
        if (CAPTAIN_AS_EXTRA_UNIT)
        {
            // The first two entries are both the origin, so the captain and the first unit land on
            // the drop cell and the rest fan out around it.
            points = new Point[]{ new Point(), new Point(),
                new Point(-1, 0), new Point(1, 0), new Point(0, 1), new Point(0, -1),
                new Point(-1, -1), new Point(1, -1), new Point(1, 1), new Point(-1, 1), new Point(-2, 0)
            };
        }
        else
        {
            points = new Point[]{ new Point(),
                new Point(-1, 0), new Point(1, 0), new Point(0, 1), new Point(0, -1),
                new Point(-1, -1), new Point(1, -1), new Point(1, 1), new Point(-1, 1), new Point(-2, 0)
            };
        }
        UnitModel model = BaseModel<UnitModel>.getByTID(getTID(), getLevel());
        // Example: itemCount 3 with the captain gives n = 4, with offsets origin, origin, (-1, 0)
        // and (1, 0), and each unit is told n - 1 = 3.
        int n = CAPTAIN_AS_EXTRA_UNIT ? itemCount + 1 : itemCount;
        for (int i = 0; i < n; i++)
        {
            // Index 0 is always the captain, whatever the flag.
            bool isCaptain = (i == 0);
            Unit unit = BattleMap.Instance.create(model,
                Singleton<DataPersistent>.Instance.getMainPlayer(), AdminID.getNextValidUnitBattleID(), true, true, true);
            unit.setFormationProps(armyCampId, isCaptain, n - 1);
            // Offsets wrap after the 11 entries (10 without the captain), so the twelfth unit
            // reuses the origin.
            Point gridIntervalCell = cell + points[i % points.Length];
            Point hrchyCell = gridIntervalCell.gridSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE, Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
            // Falls back to the drop cell when the offset cell lies off either grid or the
            // navigation grid holds the value 1 there.
            if (!GridExtensions.validCell(gridIntervalCell.x, gridIntervalCell.y, Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows)
                   ||
                !GridExtensions.validCell(hrchyCell.x, hrchyCell.y, unit.battleMap.map.hrchyNavGrid.nCols, unit.battleMap.map.hrchyNavGrid.nRows)
                || unit.battleMap.map.hrchyNavGrid.isValue(hrchyCell.x, hrchyCell.y, 1))
            {
                gridIntervalCell = cell;
            }
            unit.spawn(gridIntervalCell);
            // With the captain, a hero item gives n = 2, so the unit at index 1 is the hero that
            // ApplyAbility uses.
            if (i > 0 && isHero)
            {
                hero = unit;
            }
            if (i == 0)
            {
                // The deploy effect plays once per drop, not once per unit.
                Locator.getEffectSys().playEffect(model.DeployEffect);
            }
        }
        
        if (!isReplay && Singleton<DataPersistent>.Instance.getOtherPlayer().getPlayerInfo().getTID().isPVP())
        {
            foreach (QuestRegister register in Singleton<DataPersistent>.Instance.getMainPlayer().DailyQuests.QuestRegisters)
            {
                if (!register.Active)
                    continue;
                // Troop, beast and hero deploy quests all match on the model name; only the first
                // active match gains 1 per drop, however many units were spawned.
                if ((register.Data.QuestTID == TID.TID_QUEST_DEPLOY_TROOPS ||
                    register.Data.QuestTID == TID.TID_QUEST_DEPLOY_BEASTS ||
                    register.Data.QuestTID == TID.TID_QUEST_DEPLOY_HEROES) && register.Data.Data == model.Name)
                {
                    register.AddCurrentValue(1);
                    break;
                }
            }
        }
        base.spawn(cell, isReplay);
    }

    public override ICommonModel getModel()
    {
        return BaseModel<UnitModel>.getByTID(getTID(), getLevel());
    }

    public bool IsHero { get { return isHero; } }
    public Unit Hero { get { return hero; } set { hero = value; } }
    public void ApplyAbility()
    {
        if (isHero)
        {
            // Requires hero to have been set by spawn or by the Hero setter.
            abilityAplied = true;
            hero.AbilitySys.abilityEvent(AbilityEvent.OnClick);
            if (SingletonMono<SceneManager>.Instance.isAttack())
            {
                MediaRecorder mediaRecorder = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getMediaRecorder();
                BattleCMD cmd = new BattleCMD();
                // Recorded only in an attack scene, with cmdId 2 and an empty cell; the other
                // fields match those that spawn records.
                cmd.cmdId = 2;
                cmd.tid = (int)commonModel.getTID();
                cmd.lvl = commonModel.getLevel();
                cmd.cell = new Point();
                cmd.armyCampLevel = getBuildingLevel();
                cmd.battleFrame = SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().getBattleFrame();
                mediaRecorder.enqueueCMD(cmd);
            }
        }
    }

    public override void setItem(ICommonModel commonModel, bool fromBox = false)
    {
        // Set before base.setItem, because that call runs calculateItemCount, which reads isHero;
        // in the other order a hero would be counted like a troop.
        isHero = ((UnitModel)commonModel).UnitType == "Hero";
        base.setItem(commonModel, fromBox);
        // Heroes placed from the box are equipped into heroSlotPos. Otherwise a camp ID above 0
        // sends the new TID to the server, so box-placed heroes skip that command.
        if (isHero && fromBox)
            Singleton<DataPersistent>.Instance.getMainPlayer().getHerosEquipped().equipHero(commonModel.getTID(), heroSlotPos, true);
        else if (armyCampId > 0)
        {
            Client.sendCmd(CMD.ChangeDefenseArmyTid, new String[] { armyCampId.ToString(), ((int)commonModel.getTID()).ToString() });
        }
        // Any placement from the box, hero or not, also updates the player's army camp entry.
        if (fromBox)
            Singleton<DataPersistent>.Instance.getMainPlayer().updateArmyCampItem(BaseModel<UnitModel>.getByTID(commonModel.getTID(), commonModel.getLevel()), armyCampId);
    }

    public override bool IsUnitItem()
    {
       return true;
    }

    public override int calculateItemCount(int itemHousing)
    {
        // Integer division: buildingHS 20 and itemHousing 6 give 3; an itemHousing of 0 throws
        // DivideByZeroException.
        int c;
        if (isHero)
            c = 1;
        else
            c = buildingHS / itemHousing;
        return c;
    }

    public int BuildingHS { get { return buildingHS; } }
}
