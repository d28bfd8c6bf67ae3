/*
 * Lets the player equip heroes on the hero altar by dragging. The bottom list is built once in
 * init from level-1 Hero rows. On every refresh, the top list is resized to the altar's NumUnits
 * and filled from HerosEquipped by position. A drag runs startDragging, then setSpellHouseElement
 * over a top slot, then finishDragging, which equips the hero at that slot's index;
 * unselectArmyCamp clears the target. The two public fields carry the dragged element and the
 * target slot between these calls and are cleared at the end.
 */
using System.Collections.Generic;
using UnityEngine;

public class GUIHeroAltarDialog : GUIDialogContent
{
	[Header("prefab")]
	public GUIBarrackArmyCampElement _prefab;

	[Header("draggable fake elements")]
	public GUIBarrackArmyCampElement _dragabbleBarrackElement;

	public GUIBarrackAvailableUnitElement _dragabbleAvailableUnitElement;

	private List<GUIBarrackArmyCampElement> topListSlots;

	private List<GUIBarrackAvailableUnitElement> botListSlots;

	public GUIBarrackAvailableUnitElement _availableElementBeingDragged;

	public GUIBarrackArmyCampElement _heroElementSelected;

	protected override void init()
	{
		base.init();
		Transform topList = base.transform.Find("Top/List");
		Transform botList = base.transform.Find("Bot/List");
		topListSlots = new List<GUIBarrackArmyCampElement>(topList.childCount);
		botListSlots = new List<GUIBarrackAvailableUnitElement>(botList.childCount);
		foreach (Transform slot in topList)
		{
			topListSlots.Add(slot.GetComponent<GUIBarrackArmyCampElement>());
		}
		foreach (Transform slot in botList)
		{
			botListSlots.Add(slot.GetComponent<GUIBarrackAvailableUnitElement>());
		}
		UnitModel[] allExcelRowsFirstLevel = BaseModel<UnitModel>.getAllExcelRowsFirstLevel();
		int heroCount = 0;
		for (int i = 0; i < allExcelRowsFirstLevel.Length; i++)
		{
			if (allExcelRowsFirstLevel[i].UnitType == "Hero")
			{
				// heroCount doubles as the slot index, so the n-th Hero row fills the n-th bottom
				// child and its draggable component.
				botListSlots[heroCount].init(this, allExcelRowsFirstLevel[i]);
                GUIBarrackAvailableUnitDragabble draggable = botList.GetChild(heroCount).GetComponent<GUIBarrackAvailableUnitDragabble>();
				if (draggable != null)
				{
					draggable.init(this);
				}
				heroCount++;
			}
		}
		// Slots beyond the hero count are destroyed from the end and removed from the list,
		// keeping it equal to the remaining children. With 5 slots and 3 heroes, indices 4 and 3
		// are removed.
		int extra = botListSlots.Count - heroCount;
		while (extra-- > 0)
		{
			int index = botListSlots.Count - 1;
			Object.Destroy(botListSlots[index].gameObject);
			botListSlots.RemoveAt(index);
		}
	}

	protected override void updateData()
	{
		updateTopList();
		updateBottomList();
	}

	public override void hide()
	{
		base.hide();
		finishDragging();
	}

	private void updateTopList()
	{
		HeroAltar heroAltar = SingletonMono<BattleMap>.Instance.getBuildingByTID(TID.TID_BUILDING_HERO_ALTAR) as HeroAltar;
		Transform topList = base.transform.Find("Top/List");
		int numUnits = heroAltar.buildingModel.NumUnits;
		int count = topListSlots.Count;
		// The top list follows the altar's capacity. With NumUnits 3 and 2 slots, one prefab copy
		// is added; with NumUnits 1 and 2 slots, the last slot is destroyed.
		if (numUnits != count)
		{
			while (numUnits < count)
			{
				int index = topListSlots.Count - 1;
				Object.Destroy(topListSlots[index].gameObject);
				topListSlots.RemoveAt(index);
				count--;
			}
			while (numUnits > count)
			{
                GUIBarrackArmyCampElement element = Object.Instantiate(_prefab, topList) ;
				element.transform.localScale = Vector3.one;
				topListSlots.Add(element);
				count++;
			}
		}
        HerosEquipped herosEquipped = Singleton<DataPersistent>.Instance.getMainPlayer().getHerosEquipped();
		for (int i = 0; i < topListSlots.Count; i++)
		{
			TID heroByPos = herosEquipped.getHeroByPos(i);
			// Every slot gets this dialog as its drop target on each refresh. Only positions whose
			// equipped TID is non-zero are bound to a level-1 hero model and redrawn.
			topListSlots[i].GetComponent<GUIBarrackArmyCampSlot>().init(this);
			if (heroByPos != 0)
			{
				topListSlots[i].init(heroAltar, BaseModel<UnitModel>.getByTID(heroByPos, 1));
				topListSlots[i].updateData();
			}
		}
	}

	private void updateBottomList()
	{
		for (int i = 0; i < botListSlots.Count; i++)
		{
			botListSlots[i].updateData(topListSlots);
		}
	}

	public void clickInInfo(ICommonModel elem)
	{
		SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.InfoDataDialog, elem);
	}

	public void startDragging(GUIBarrackAvailableUnitElement draggingElement)
	{
		_availableElementBeingDragged = draggingElement;
		_dragabbleAvailableUnitElement.init(this, _availableElementBeingDragged.getUnitModel());
		// The fake copy is refreshed against the top slots in the same way as the bottom elements.
		_dragabbleAvailableUnitElement.updateData(topListSlots);
		_dragabbleAvailableUnitElement.GetComponent<GUIBarrackAvailableUnitDrag>().startDragging(Input.mousePosition);
		// The fake copy follows the pointer from its current position, while the original only
		// shows its selected area.
		_availableElementBeingDragged.setVisibleSelectedArea(isActive: true);
	}

	public void finishDragging()
	{
		if (_dragabbleAvailableUnitElement != null)
		{
			_dragabbleAvailableUnitElement.GetComponent<GUIBarrackAvailableUnitDrag>().finishDragging();
		}
		if (_availableElementBeingDragged != null)
		{
			_availableElementBeingDragged.setVisibleSelectedArea(isActive: false);
		}
		// _heroElementSelected is set only by setSpellHouseElement, and only while a dragged
		// element with a unit model exists; the equip step below relies on that.
		if (_heroElementSelected != null)
		{
			int i;
			// A linear search finds the target's index in the top list, and that index is the
			// position passed to equipHero.
			for (i = 0; i < topListSlots.Count && !(topListSlots[i] == _heroElementSelected); i++)
			{
			}
            HerosEquipped herosEquipped = Singleton<DataPersistent>.Instance.getMainPlayer().getHerosEquipped();
			herosEquipped.equipHero(_availableElementBeingDragged.getUnitModel().TID, i, true);
			HeroAltar heroAltar = SingletonMono<BattleMap>.Instance.getBuildingByTID(TID.TID_BUILDING_HERO_ALTAR) as HeroAltar;
			// The slot is redrawn at once with the altar's level and the new hero, without waiting
			// for the next updateData.
			_heroElementSelected.updateData(heroAltar.buildingModel.Level, _availableElementBeingDragged.getUnitModel(), 1);
			Locator.getEffectSys().playEffect("GUIButtonEffect");
		}
		// Every bottom element is refreshed against the top slots, whether or not anything was
		// equipped.
		for (int j = 0; j < botListSlots.Count; j++)
		{
			botListSlots[j].updateData(topListSlots);
		}
		// Clearing both fields ends the drag, so a later call, such as the one from hide, only
		// stops the fake copy and refreshes.
		_heroElementSelected = null;
		_availableElementBeingDragged = null;
	}

	public void setSpellHouseElement(GUIBarrackArmyCampElement heroSelected)
	{
		// Hovering a slot while nothing is being dragged is ignored.
		if (!(_availableElementBeingDragged == null) && _availableElementBeingDragged.getUnitModel() != null)
		{
			_heroElementSelected = heroSelected;
			int level = (SingletonMono<BattleMap>.Instance.getBuildingByTID(TID.TID_BUILDING_HERO_ALTAR) as HeroAltar).buildingModel.Level;
			UnitModel unitModel = _availableElementBeingDragged.getUnitModel();
			_dragabbleBarrackElement.gameObject.SetActive(value: true);
			_dragabbleBarrackElement.updateData(level, unitModel, 1);
			_dragabbleBarrackElement.setVisibleSelectedArea(isActive: true);
			// The fake top element is placed over the target slot as a preview of the hero at the
			// altar's level.
			_dragabbleBarrackElement.transform.position = _heroElementSelected.transform.position;
		}
	}

	public void unselectArmyCamp()
	{
		_heroElementSelected = null;
		// Clears the target and hides the preview while the dragged element stays set, so a drop
		// after this equips nothing.
		_dragabbleBarrackElement.gameObject.SetActive(value: false);
	}
}
