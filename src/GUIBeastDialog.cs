/*
 * Shows level-1 Monster units in the bottom list and limits how many army camps may hold monsters.
 * The bottom children are trimmed to the monster count and bound in order. After each data refresh
 * or drop, the camps holding a Monster are counted and compared with the player's beastiary
 * capacity, and non-monster camp elements are disabled while that capacity is met.
 */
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
	    List<UnitModel> monsters = new List<UnitModel>();
		for (int i = 0; i < allExcelRowsFirstLevel.Length; i++)
		{
			if (allExcelRowsFirstLevel[i].Level == 1 && allExcelRowsFirstLevel[i].UnitType == "Monster")
			{
				monsters.Add(allExcelRowsFirstLevel[i]);
			}
		}
		Transform botList = base.transform.Find("Bot/List");
		while (botList.childCount > monsters.Count)
		{
			// DestroyImmediate lets childCount drop inside the loop, and the condition re-reads it
			// on each pass. With 6 children and 4 monsters, the last two children are removed.
			Object.DestroyImmediate(botList.GetChild(botList.childCount - 1).gameObject);
		}
		for (int j = 0; j < botList.childCount; j++)
		{
			GUIBarrackAvailableUnitElement element = botList.GetChild(j).GetComponent<GUIBarrackAvailableUnitElement>();
			element.init(this, monsters[j]);
            GUIBarrackAvailableUnitDragabble draggable = element.GetComponent<GUIBarrackAvailableUnitDragabble>();
			if ((bool)draggable)
			{
				draggable.init(this);
			}
			_botElements.Add(element);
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
		// The base call applies the dropped unit to its camp first, so the count below already
		// includes it.
		refreshButtonsState();
	}

	private void refreshButtonsState()
	{
		int monsterCount = 0;
		int count = _armyCampElements.Count;
		for (int i = 0; i < count; i++)
		{
			UnitModel unitModel = _armyCampElements[i].getArmyCamp().getUnitModel();
			if (unitModel.UnitType == "Monster")
			{
				monsterCount++;
			}
		}
		int beastiaryLvl = Singleton<DataPersistent>.Instance.getMainPlayer().getBeastiaryLvl();
		int numUnits = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_BEASTIARY, beastiaryLvl).NumUnits;
		// Full only when the monster count equals NumUnits at the player's beastiary level, for
		// example 2 monster camps with a capacity of 2.
		bool full = monsterCount == numUnits;
		Color beastBgColor = ColorExtensions.BeastBgColor;
		// Scaling the whole Color also scales alpha, so alpha is set back to 1. For example, (1,
		// 0.5, 0.2, 1) becomes (0.65, 0.325, 0.13, 1).
		beastBgColor *= 0.65f;
		beastBgColor.a = 1f;
		Color color = (full ? beastBgColor : ColorExtensions.BeastBgColor);
		for (int j = 0; j < count; j++)
		{
			UnitModel unitModel = _armyCampElements[j].getArmyCamp().getUnitModel();
			if (unitModel.UnitType != "Monster")
			{
				// Both the element and its slot component are switched together: off while
				// monsters fill the capacity, on otherwise.
				_armyCampElements[j].enabled = !full;
				_armyCampElements[j].GetComponent<GUIBarrackArmyCampSlot>().enabled = !full;
			}
		}
	}
}
