/*
 * Beast tab of the equip screen. Its choices are unit models of type "Monster", each tagged with
 * the beastiary's building id. Equipped slots come from the troop base class's army camps, and
 * after each Equip those slots are rebuilt so the changed camp shows its new unit.
 */
using UnityEngine;

public class GUIEquipBeastContent : GUIEquipTroopsContent
{
    public const GUIAttackSummaryDialog.SummaryTab SummaryTabID = GUIAttackSummaryDialog.SummaryTab.Beasts;

    public override GUIAttackSummaryDialog.SummaryTab SummaryTab
    {
        get { return GUIAttackSummaryDialog.SummaryTab.Beasts; }
    }

    protected override void LoadChoices()
    {
        Building beastiary = p.getEntitties().getBuildingByTID(TID.TID_BUILDING_BEASTIARY);
        LoadChoices("Monster", beastiary.getID());
    }

    protected override int ChoicesCount
    {
        get
        {
            return ChoicesCountByType("Monster");
        }
    }

    public override void Equip(ICommonModel model, int position)
    {
        base.Equip(model, position);
        LoadEquippedItems();
    }
}
