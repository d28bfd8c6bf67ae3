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

        List<Transform> list = new List<Transform>();
		foreach (Transform item in base.transform.Find("Bot/List"))
		{
			GUIBarrackAvailableUnitElement component = item.GetComponent<GUIBarrackAvailableUnitElement>();
			UnitModel unitModel = null;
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
				component.init(this, unitModel);
                GUIBarrackAvailableUnitDragabble component2 = component.GetComponent<GUIBarrackAvailableUnitDragabble>();
				if ((bool)component2)
				{
					component2.init(this);
				}
				_botElements.Add(component);
			}
			else
			{
                list.Add(item);
			}
		}
        
        for (int k = list.Count - 1; k >= 0; k--)
		{
			Object.Destroy(list[k].gameObject);
		}
	}
}
