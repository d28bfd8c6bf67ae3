/*
 * Marks a UI element as a drop target, either the spell book or an indexed equip slot, for the
 * GUISpellSelection above it in the hierarchy. During a drag, pointer enter and exit set and clear
 * the selected target, and a drop finishes the drag. Events outside a drag are ignored.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using TMPro;
using UnityEngine.UI;

public class GUISpellSlot : MonoBehaviour,
    IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler, IDropHandler
{
    public enum SlotType
    {
        SPELL_BOOK,
        SLOT,
    }
    /// <summary>
    /// For SLOT targets this is the equip position, checked against NumSpells.
    /// </summary>
    public int _indexSlot;
    public SlotType _slotType;
    GUISpellSelection _selectionSpell;

	// Use this for initialization
	void Awake ()
    {
        _selectionSpell = GetComponentInParent<GUISpellSelection>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_selectionSpell.isDragging())
        {
            _selectionSpell.setSelectedSlot(this);
        }
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_selectionSpell.isDragging())
        {
            // Leaving clears the target, so a drop elsewhere finds no selection.
            _selectionSpell.setSelectedSlot(null);
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        if (_selectionSpell.isDragging())
        {
            _selectionSpell.finishDragging();
        }
    }

    public int getIndex()
    {
        return _indexSlot;
    }

    public SlotType getSlot()
    {
        return _slotType;
    }
}
