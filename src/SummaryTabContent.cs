/*
 * Tab page of the attack summary dialog. Parent must be assigned before the equip tabs use it,
 * since they read DraggingId from it.
 */
using UnityEngine;

public abstract class SummaryTabContent : GUITabContent
{
    public GUIAttackSummaryDialog Parent
    {
        get;
        set;
    }

    public abstract GUIAttackSummaryDialog.SummaryTab SummaryTab
    {
        get;
    }
}
