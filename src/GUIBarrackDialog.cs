/*
 * Fills the barrack's bottom slots with first-level units whose UnitType is "Attack", one unit per
 * slot in row order. Each filled slot is made draggable and added to the shared bottom list, and
 * leftover slots are destroyed.
 */
using System.Collections.Generic;
using UnityEngine;
public class GUIBarrackDialog : GUIUnitsDialog
{
	protected override void init()
	{
		base.init();
	}

	protected override void PrepareBottomSlots()
	{
		int i = 0;
		UnitModel[] allExcelRowsFirstLevel = BaseModel<UnitModel>.getAllExcelRowsFirstLevel();

        List<Transform> unusedSlots = new List<Transform>();
		foreach (Transform slot in base.transform.Find("Bot/List"))
		{
			GUIBarrackAvailableUnitElement element = slot.GetComponent<GUIBarrackAvailableUnitElement>();
			UnitModel unitModel = null;
			// The scan resumes at i, just past the last unit used, so each Attack row fills at
			// most one slot. For example, with rows Attack A, Monster M, Attack B and three slots,
			// the slots get A and B and the third stays empty.
			for (int j = i; unitModel == null && j < allExcelRowsFirstLevel.Length; j++)
			{
				if (allExcelRowsFirstLevel[j].UnitType == "Attack")
				{
					i = j + 1;
					unitModel = allExcelRowsFirstLevel[j];
				}
			}
			if (unitModel != null)
			{
				element.init(this, unitModel);
                GUIBarrackAvailableUnitDragabble draggable = element.GetComponent<GUIBarrackAvailableUnitDragabble>();
				if ((bool)draggable)
				{
					draggable.init(this);
				}
				_botElements.Add(element);
			}
			else
			{
                unusedSlots.Add(slot);
			}
		}
        
        // Empty slots are gathered during the walk and destroyed only after every child has been
        // visited.
        for (int k = unusedSlots.Count - 1; k >= 0; k--)
		{
			Object.Destroy(unusedSlots[k].gameObject);
		}
	}
}
