using System.Collections.Generic;
using UnityEngine;
public class GUIBeastDialog : GUIUnitsDialog
{
	protected override void init()
	{
		base.init();
	}

	protected override void PrepareBottomSlots()
	{
		UnitModel[] allExcelRowsFirstLevel = BaseModel<UnitModel>.getAllExcelRowsFirstLevel();
	    List<UnitModel> list = new List<UnitModel>();
		for (int i = 0; i < allExcelRowsFirstLevel.Length; i++)
		{
			if (allExcelRowsFirstLevel[i].Level == 1 && allExcelRowsFirstLevel[i].UnitType == "Monster")
			{
				list.Add(allExcelRowsFirstLevel[i]);
			}
		}
		Transform transform = base.transform.Find("Bot/List");
		while (transform.childCount > list.Count)
		{
			Object.DestroyImmediate(transform.GetChild(transform.childCount - 1).gameObject);
		}
		for (int j = 0; j < transform.childCount; j++)
		{
			GUIBarrackAvailableUnitElement component = transform.GetChild(j).GetComponent<GUIBarrackAvailableUnitElement>();
			component.init(this, list[j]);
            GUIBarrackAvailableUnitDragabble component2 = component.GetComponent<GUIBarrackAvailableUnitDragabble>();
			if ((bool)component2)
			{
				component2.init(this);
			}
			_botElements.Add(component);
		}
	}

	protected override void updateData()
	{
		base.updateData();
		refreshButtonsState();
	}

	public override void finishDragging()
	{
		base.finishDragging();
		refreshButtonsState();
	}

	private void refreshButtonsState()
	{
		int num = 0;
		int count = _armyCampElements.Count;
		for (int i = 0; i < count; i++)
		{
			UnitModel unitModel = _armyCampElements[i].getArmyCamp().getUnitModel();
			if (unitModel.UnitType == "Monster")
			{
				num++;
			}
		}
		int beastiaryLvl = Singleton<DataPersistent>.Instance.getMainPlayer().getBeastiaryLvl();
		int numUnits = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_BEASTIARY, beastiaryLvl).NumUnits;
		bool flag = num == numUnits;
		Color beastBgColor = ColorExtensions.BeastBgColor;
		beastBgColor *= 0.65f;
		beastBgColor.a = 1f;
		Color color = (flag ? beastBgColor : ColorExtensions.BeastBgColor);
		for (int j = 0; j < count; j++)
		{
			UnitModel unitModel2 = _armyCampElements[j].getArmyCamp().getUnitModel();
			if (unitModel2.UnitType != "Monster")
			{
				_armyCampElements[j].enabled = !flag;
				_armyCampElements[j].GetComponent<GUIBarrackArmyCampSlot>().enabled = !flag;
			}
		}
	}
}
