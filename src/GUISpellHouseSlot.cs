/*
 * Makes an equip slot a drop target for spell drags: pointer enter tells the dialog to select this
 * slot, and pointer exit clears the selection. The spell is equipped when the drag is released
 * through the dialog's finishDragging, not in OnDrop. init must run first so that the dialog and
 * the element are set.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GUISpellHouseSlot : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDropHandler {

    GUISpellHouseDialog _spellHouseDialog;
    GUISpellHouseElement _spellHElement;

    public void init(GUISpellHouseDialog spellHDIalog)
    {
        _spellHouseDialog = spellHDIalog;
        _spellHElement = GetComponent<GUISpellHouseElement>();
    }

    public void OnPointerEnter(PointerEventData eventData)
    {
        _spellHouseDialog.setSpellHouseElement(_spellHElement);
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        _spellHouseDialog.unselectArmyCamp();
    }

    public void OnDrop(PointerEventData eventData)
    {
    }
}
