/*
 * Turns press-and-move on an available unit into a drag for its owning dialog. Pointer down arms a
 * check and records the mouse position, and the drag starts once the mouse has moved at least one
 * pixel, checked in Update, or the pointer leaves the element while it is still held. Pointer up
 * ends the drag and notifies the dialog. Blocked units never start a drag.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class GUIBarrackAvailableUnitDragabble : MonoBehaviour, IEventSystemHandler, IDragHandler, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler
{
    private Transform _transform;
    private Vector3 _tempPosition;
    private float _timeStand;

    private bool _dragging;
    private bool _checkIfDragging;
    
    private GUIUnitsDialog _barrackDialog;
    private GUIHeroAltarDialog _heroAltarDialog;
    private GUIBarrackAvailableUnitElement _unitElement;

    public void init(GUIUnitsDialog barrackDialog)
    {
        _barrackDialog = barrackDialog;
        _unitElement = GetComponent<GUIBarrackAvailableUnitElement>();
        _transform = transform;
    }

    public void init(GUIHeroAltarDialog heroAltarDialog)
    {
        _heroAltarDialog = heroAltarDialog;
        _unitElement = GetComponent<GUIBarrackAvailableUnitElement>();
        _transform = transform;
    }

    public void startDragging()
    {
        // A blocked unit does not start a drag and does not set _dragging.
        if (_unitElement.isBlock())
        {
            return;
        }
        if (_barrackDialog != null)
        {
            _barrackDialog.startDragging(_unitElement);
        }
        if (_heroAltarDialog != null)
        {
            _heroAltarDialog.startDragging(_unitElement);
        }
        _dragging = true;
        // Clearing the check stops Update and OnPointerExit from starting the same drag again.
        _checkIfDragging = false;
    }

    public void finishDragging()
    {
        _transform.position = Vector3.zero;  
    }

    public void cancelDragging()
    {

    }

    public void OnPointerDown(PointerEventData eventData)
    {
        _checkIfDragging = true;
        // Update compares Input.mousePosition against this value rather than using the event data.
        _tempPosition = Input.mousePosition;
    }
        
    public void OnPointerExit(PointerEventData eventData)
    {
        if (_checkIfDragging && !_dragging)
        {
            startDragging();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        // Cleared even when no drag began, so a plain tap cannot start a drag later.
        _checkIfDragging = false;
        if (_dragging)
        {
            _dragging = false;
            _checkIfDragging = false;
            if (_barrackDialog != null)
            {
                _barrackDialog.finishDragging();
            }
            if (_heroAltarDialog != null)
            {
                _heroAltarDialog.finishDragging();
            }            
        }
    }

    void Update()
    {
        if (!_checkIfDragging || _dragging)
        {
            return;
        }
        // Movement below one pixel keeps the check armed. For example, a move of 0.6 px does not
        // start a drag, while 1.0 px does.
        if ((Input.mousePosition - _tempPosition).magnitude >= 1f)
        {
            startDragging();
        }
    }

    public void OnDrag(PointerEventData eventData)
    {
    }

    public void OnEndDrag(PointerEventData eventData)
    {
        Debug.Log("ending outside");
        if (_dragging)
        {
            Debug.Log("ending inside");
        }
    }
}
