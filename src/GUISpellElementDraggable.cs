/*
 * Makes a spell card of the spell selection (a GUIAttackStationItem) draggable: dragging it starts
 * the selection's drag with this card, and releasing it anywhere ends the drag (a release over a
 * slot is handled by the slot's drop first). Cards of spells that are still locked do not drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GUISpellElementDraggable : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler
{
	private GUISpellSelection _spellSelection;
	private GUIAttackStationItem _item;

	public void init(GUISpellSelection spellSelection)
	{
		_spellSelection = spellSelection;
		_item = GetComponent<GUIAttackStationItem>();
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		if (_spellSelection == null || _spellSelection.isDragging())
		{
			return;
		}
		if (_item != null && (_item.isBlock() || !_item.hasLevel()))
		{
			return;
		}
		_spellSelection.startDragging(gameObject);
	}

	public void OnDrag(PointerEventData eventData)
	{
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		if (_spellSelection != null && _spellSelection.isDragging())
		{
			_spellSelection.finishDragging();
		}
	}
}
