/*
 * Base for dialogs where units are dragged from a bottom list onto army camp elements in a top
 * list. init collects the existing top children and lets the subclass fill _botElements through
 * PrepareBottomSlots. updateData resizes the top list to the army camp buildings, binds element i
 * to building i, and refreshes each bottom element against the camps. A drag runs startDragging,
 * setArmyCamp over a camp, and finishDragging, which changes the selected camp's unit model; the
 * two public fields carry that state between calls.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class GUIUnitsDialog : GUIDialogContent
{
	[Header("prefab")]
	public GUIBarrackArmyCampElement _prefab;

	[Header("draggable fake elements")]
	public GUIBarrackArmyCampElement _dragabbleArmyCampElement;

	public GUIBarrackAvailableUnitElement _dragabbleAvailableUnitElement;

	protected List<GUIBarrackArmyCampElement> _armyCampElements;

	protected List<GUIBarrackAvailableUnitElement> _botElements;

	public GUIBarrackAvailableUnitElement _availableElementBeingDragged;

	public GUIBarrackArmyCampElement _armyCampElementSelected;

	protected override void init()
	{
		base.init();
		_armyCampElements = new List<GUIBarrackArmyCampElement>();
		foreach (Transform item in base.transform.Find("Top/List"))
		{
			_armyCampElements.Add(item.GetComponent<GUIBarrackArmyCampElement>());
		}
		// Created before PrepareBottomSlots, which adds the subclass's bottom elements to it.
		_botElements = new List<GUIBarrackAvailableUnitElement>();
		PrepareBottomSlots();
	}

	protected abstract void PrepareBottomSlots();

	protected override void updateData()
	{
		generateOrUpdateArmyCampUnits();
		generateOrUpdateUnits();
	}

	public override void hide()
	{
		base.hide();
		// Closing mid-drag runs the same drop logic, so a camp that is already selected still
		// receives the dragged unit.
		finishDragging();
	}

	protected virtual void generateOrUpdateArmyCampUnits()
	{
		List<DefenseArmy> allBuildingsByType = SingletonMono<BattleMap>.Instance.getAllBuildingsByType<DefenseArmy>(TID.TID_BUILDING_ARMY_CAMP);
		// With 3 camps and 1 element, the loop below adds two prefab copies; with 1 camp and 3
		// elements, the last two are destroyed. Removing from the end keeps each index matched to
		// its building.
		if (allBuildingsByType.Count != _armyCampElements.Count)
		{
			Transform parent = base.transform.Find("Top/List");
			for (int i = 0; i < allBuildingsByType.Count; i++)
			{
				if (i >= _armyCampElements.Count)
				{
                    GUIBarrackArmyCampElement element = Object.Instantiate(_prefab, parent) ;
					element.transform.localScale = Vector3.one;
					_armyCampElements.Add(element);
				}
			}
			while (_armyCampElements.Count > allBuildingsByType.Count)
			{
				Object.Destroy(_armyCampElements[_armyCampElements.Count - 1].gameObject);
				_armyCampElements.RemoveAt(_armyCampElements.Count - 1);
			}
		}
		for (int i = _armyCampElements.Count - 1; i >= 0; i--)
		{
			// Element i is bound to building i in list order and reattached to this dialog as its
			// drop target on every refresh.
			_armyCampElements[i].init(allBuildingsByType[i]);
			_armyCampElements[i].GetComponent<GUIBarrackArmyCampSlot>().init(this);
			_armyCampElements[i].updateData();
		}
	}

	private void generateOrUpdateUnits()
	{
		for (int i = _botElements.Count - 1; i >= 0; i--)
		{
			// Each bottom element receives the current camp elements, so it sees the camps as just
			// rebuilt above.
			_botElements[i].updateData(_armyCampElements);
		}
	}

	public void clickInInfo(ICommonModel unitInfo)
	{
		SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.InfoDataDialog, unitInfo);
	}

	public void startDragging(GUIBarrackAvailableUnitElement draggingElement)
	{
		_availableElementBeingDragged = draggingElement;
		_dragabbleAvailableUnitElement.init(this, _availableElementBeingDragged.getUnitModel());
		// The fake copy is refreshed against the camps in the same way as the bottom elements.
		_dragabbleAvailableUnitElement.updateData(_armyCampElements);
		_dragabbleAvailableUnitElement.GetComponent<GUIBarrackAvailableUnitDrag>().startDragging(Input.mousePosition);
		_availableElementBeingDragged.setVisibleSelectedArea(isActive: true);
	}

	public virtual void finishDragging()
	{
		if (_dragabbleAvailableUnitElement != null)
		{
			_dragabbleAvailableUnitElement.GetComponent<GUIBarrackAvailableUnitDrag>().finishDragging();
		}
		if (_availableElementBeingDragged != null)
		{
			_availableElementBeingDragged.setVisibleSelectedArea(isActive: false);
		}
		if (_armyCampElementSelected != null)
		{
			// Reached only after setArmyCamp, which sets the target only while a dragged element
			// with a unit model exists.
			_armyCampElementSelected.getArmyCamp().changeUnitModel(_availableElementBeingDragged.getUnitModel());
			_armyCampElementSelected.updateData();
			Locator.getEffectSys().playEffect("GUIButtonEffect");
		}
		// Clearing both fields ends the drag, so a second call only stops the fake copy.
		_armyCampElementSelected = null;
		_availableElementBeingDragged = null;
	}

	public void setArmyCamp(GUIBarrackArmyCampElement armyCampElementSelected)
	{
		if (!(_availableElementBeingDragged == null) && _availableElementBeingDragged.getUnitModel() != null)
		{
			_armyCampElementSelected = armyCampElementSelected;
			// The preview shows the dragged unit at the camp's own level and maximum HS, greyed
			// out and placed over the camp.
			int level = _armyCampElementSelected.getArmyCamp().getCommonModel().getLevel();
			UnitModel unitModel = _availableElementBeingDragged.getUnitModel();
			_dragabbleArmyCampElement.gameObject.SetActive(value: true);
			_dragabbleArmyCampElement.updateData(level, unitModel, _armyCampElementSelected.getArmyCamp().getMaxHS());
			_dragabbleArmyCampElement.setVisibleSelectedArea(isActive: true);
			_dragabbleArmyCampElement.setColorToAllElements(Color.gray);
			_dragabbleArmyCampElement.transform.position = _armyCampElementSelected.transform.position;
		}
	}

	public void unselectArmyCamp()
	{
		_armyCampElementSelected = null;
		// Clears the target and hides the preview, so a drop after this changes no camp.
		_dragabbleArmyCampElement.gameObject.SetActive(value: false);
	}
}
