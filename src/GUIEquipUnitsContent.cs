/*
 * Troop tab of the equip screen. Its choices are unit models of type "Attack", tagged with the
 * barrack's building id. Equipped slots and Equip come unchanged from the troop base class.
 */
using UnityEngine;

public class GUIEquipUnitsContent : GUIEquipTroopsContent
{
    public const GUIAttackSummaryDialog.SummaryTab SummaryTabID = GUIAttackSummaryDialog.SummaryTab.Troops;

    public override GUIAttackSummaryDialog.SummaryTab SummaryTab
    {
        get { return GUIAttackSummaryDialog.SummaryTab.Troops; }
    }

    protected override void LoadChoices()
    {
        Building barrack = p.getEntitties().getBuildingByTID(TID.TID_BUILDING_BARRACK);
        LoadChoices("Attack", barrack.getID());
    }

    protected override int ChoicesCount
    {
        get
        {
            return ChoicesCountByType("Attack");
        }
    }
}
