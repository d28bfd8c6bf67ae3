/*
 * Turns a press on an available-spell element into a drag that is handed to the spell-house
 * dialog. A drag starts once the pointer has moved at least MIN_DIFF_BEFORE_DRAGGABBLE from where
 * it went down, which Update checks each frame. It also starts as soon as the pointer leaves the
 * element while still pressed. Releasing ends the drag through the dialog, which equips the spell
 * if a slot is hovered. init must run first so that the dialog, the element and the cached
 * transform are set.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class GUISpellHouseAvailableSpellDragabble : MonoBehaviour, IDragHandler, IPointerDownHandler, IPointerExitHandler, IPointerUpHandler {
    /// <summary>
    /// Compared against the change in Input.mousePosition, which is in screen pixels, so any move
    /// of one pixel or more starts the drag.
    /// </summary>
    private const float MIN_DIFF_BEFORE_DRAGGABBLE = 1f;

    private Transform _transform;

    private Vector3 _tempPosition;
    private float _timeStand;
    private bool _dragging;
    private bool _checkIfDragging;

    private GUISpellHouseDialog shDialog;
    private GUISpellHouseAvailableSpellElement avElement;

    public void init(GUISpellHouseDialog shDialog)
    {
        this.shDialog = shDialog;
        avElement = GetComponent<GUISpellHouseAvailableSpellElement>();
        _transform = transform;
    }


    /// <summary>
    /// Blocked elements (locked by level or already equipped) never start a drag. Clearing
    /// _checkIfDragging stops Update from starting the same drag a second time.
    /// </summary>
    public void startDragging()
    {
        if (avElement.isBlock())
        {
            return;
        }

        shDialog.startDragging(avElement);
        _dragging = true;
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
        _tempPosition = Input.mousePosition;
    }

    public void OnPointerExit(PointerEventData eventData)
    {
        if (_checkIfDragging && !_dragging)
        {
            startDragging();
        }
    }

    /// <summary>
    /// Only a drag that actually started calls the dialog, so a plain tap neither equips nor
    /// refreshes anything.
    /// </summary>
    public void OnPointerUp(PointerEventData eventData)
    {
        _checkIfDragging = false;

        if (_dragging)
        {
            _dragging = false;
            _checkIfDragging = false;
            shDialog.finishDragging();
        }
    }

    void Update()
    {
        if (!_checkIfDragging || _dragging)
        {
            return;
        }

        Vector3 dif = Input.mousePosition - _tempPosition;
        if (dif.magnitude >= MIN_DIFF_BEFORE_DRAGGABBLE)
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
