/*
 * Pointer target around a camp element. Each init ties the slot to either the units dialog or the
 * hero altar dialog and to the GUIBarrackArmyCampElement on the same GameObject. Pointer enter
 * hands that element to whichever dialog is set, and pointer exit tells that dialog to unselect.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GUIBarrackArmyCampSlot : MonoBehaviour, IEventSystemHandler, IPointerEnterHandler, IPointerExitHandler, IDropHandler
{
    private GUIUnitsDialog _barrackDialog;
    private GUIHeroAltarDialog heroDialog;

    private GUIBarrackArmyCampElement _barrackArmyCampElement;

    public void init(GUIUnitsDialog barrackDialog)
    {
        _barrackDialog = barrackDialog;
        // The element must sit on the same GameObject as this slot.
        _barrackArmyCampElement = GetComponent<GUIBarrackArmyCampElement>();
    }

    public void init(GUIHeroAltarDialog heroDialog)
    {
        this.heroDialog = heroDialog;
        _barrackArmyCampElement = GetComponent<GUIBarrackArmyCampElement>();
    }
        
    public void OnPointerEnter(PointerEventData eventData)
    {
        if (_barrackDialog != null)
        {
            _barrackDialog.setArmyCamp(_barrackArmyCampElement);
        }
        if (heroDialog != null)
        {
            // For the hero altar dialog the element goes through setSpellHouseElement.
            heroDialog.setSpellHouseElement(_barrackArmyCampElement);
        }

    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_barrackDialog != null)
        {
            _barrackDialog.unselectArmyCamp();
        }
        if (heroDialog != null)
        {
            heroDialog.unselectArmyCamp();
        }
    }

    public void OnDrop(PointerEventData eventData)
    {
        
    }
}
