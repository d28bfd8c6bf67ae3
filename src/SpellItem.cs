/*
 * Attack bar item for a spell, which always counts as a single use. canSpawn reports invalid drops
 * by throwing exceptions that carry localized text. For building-targeted and single-unit spells,
 * canSpawn also picks the target building that spawn later uses. spawn starts the battle if
 * needed, creates the spell and adds it to the map, and advances PvP deploy-spell quests. It then
 * lets the base record the replay command and raise the Spawn event.
 */
using System.Collections.Generic;
using Daldevo.CompactVersion;
using EvtaDor.Messages;
using Prot2D.Replay;

public class SpellItem : AttackItem
{
    private static bool CAPTAIN_AS_EXTRA_UNIT = true;
    private int slot;
    private Building target;

    public SpellItem(int slot)
    {
        this.slot = slot;
    }

    public override int getBuildingLevel()
    {
        return 0;
    }

    public override bool canSpawn(UnityEngine.Vector3 pos)
    {
        // Returns false only when the battle has ended; every other rejection is an exception.
        if (SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().isBattleEnded())
        {
            return false;
        }
        Point commonCell = ((UnityEngine.Vector2)pos).worldSpaceToGridSpace(Constants.BATTLE_MAP_GRID_SPACE);
        Point hrchyCell = ((UnityEngine.Vector2)pos).worldSpaceToGridSpace(Constants.BATTLE_MAP_HRCHY_GRID_SPACE);
        int count = getCount();
        // Before setItem the count is still 0, so this throws; afterwards calculateItemCount keeps
        // the count at 1.
        if (count == 0)
        {
            throw new System.ArgumentOutOfRangeException(null, TextModel.findByNameAndReplaceLbs(TID.TID_OTHER_TROOP_LEFT, new KeyValuePair<string, string>[0]));
        }
        if (!GridExtensions.validSpawnCell(commonCell.x, commonCell.y, Constants.BATTLE_MAP_GRID_SPACE.numCols, Constants.BATTLE_MAP_GRID_SPACE.numRows))
        {
            throw new System.InvalidOperationException(TextModel.findByNameAndReplaceLbs(TID.TID_INVALID_PLACEMENT, new KeyValuePair<string, string>[0]));
        }
        if (getModel().getTID() == TID.TID_SPELL_ATTACK_BUILDING)
        {
            // Stores the building under the drop point in target for spawn; a missing building or
            // a wall rejects the drop.
            target = SingletonMono<BattleMap>.Instance.getBuildingAt(pos, 1);
            if (target != null)
            {
                if (target.buildingModel.BuildingClass == "Wall")
                {
                    throw new System.InvalidOperationException(TextModel.findByNameAndReplaceLbs(TID.TID_INVALID_PLACEMENT, new KeyValuePair<string, string>[0]));
                }
            }
            else
            {
                throw new System.InvalidOperationException(TextModel.findByNameAndReplaceLbs(TID.TID_INVALID_PLACEMENT, new KeyValuePair<string, string>[0]));
            }
        }
        if (getModel().getTID() == TID.TID_SPELL_SINGLE_UNIT)
        {
            // Here a building under the point rejects the drop, so target ends up null. Other
            // spells leave target as it was.
            target = SingletonMono<BattleMap>.Instance.getBuildingAt(pos, 1);
            if (target != null)
            {
                throw new System.InvalidOperationException(TextModel.findByNameAndReplaceLbs(TID.TID_INVALID_PLACEMENT, new KeyValuePair<string, string>[0]));
            }
        }
        return true;
    }

    public override void spawn(Point cell, bool isReplay = false)
    {
        // The first deploy starts the battle before anything is created.
        if (!BattleController.BATTLE_STARTED)
            SingletonMono<BattleMap>.Instance.getAttackManager().getBattleController().startTheBattle();
        SpellModel model = BaseModel<SpellModel>.getByTID(getTID(), getLevel());
        Spell spell = BattleMap.Instance.create(model,
            Singleton<DataPersistent>.Instance.getMainPlayer(), cell, target);
        BattleMap.Instance.add(spell);

        // Quests advance only for live PvP deploys, not replays, and only the first active
        // matching quest gains 1.
        if (!isReplay && Singleton<DataPersistent>.Instance.getOtherPlayer().getPlayerInfo().getTID().isPVP())
        {
            foreach (QuestRegister register in Singleton<DataPersistent>.Instance.getMainPlayer().DailyQuests.QuestRegisters)
            {
                if (!register.Active)
                    continue;
                if (register.Data.QuestTID == TID.TID_QUEST_DEPLOY_SPELLS && register.Data.Data == model.Name)
                {
                    register.AddCurrentValue(1);
                    break;
                }
            }
        }
        // Called last, so the Spawn event and the replay record follow the spell's creation.
        base.spawn(cell, isReplay);
    }

    public override ICommonModel getModel()
    {
        return BaseModel<SpellModel>.getByTID(getTID(), getLevel());
    }

    public override void setItem(ICommonModel commonModel, bool fromBox = false)
    {
        base.setItem(commonModel, fromBox);
        // Only items placed from the box update the spell equipped in this slot.
        if (fromBox)
            Singleton<DataPersistent>.Instance.getMainPlayer().getSpellEquipped().equipSpell(commonModel.getTID(), slot, true);
    }

    public override bool IsUnitItem()
    {
        return false;
    }

    public override int calculateItemCount(int itemHousing)
    {
        return 1;
    }
}
