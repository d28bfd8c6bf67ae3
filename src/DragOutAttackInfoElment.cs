/*
 * Drag source for a tile. It starts a drag icon only when the tile is not blocked and no other
 * drag is running, and records the pointer in the dialog's DraggingId. int.MaxValue means no drag,
 * and OnEndDrag sets it back to that value.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Cocos2D;

public class DragOutAttackInfoElment : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler {

	private GUIDragTicketIcon dragIcon;
	public AttackInfoElement AttackInfo;
	private int dragPointerId;


	private void Awake() {
		AttackInfo = GetComponent<AttackInfoElement>();
		dragPointerId = int.MaxValue;
	}

	public void OnBeginDrag(PointerEventData data) {
		bool axe = AttackInfo.IsBlock;
		// A drag already owned by another pointer prevents a new one from starting.
		if(axe || AttackInfo.Parent.Parent.DraggingId != int.MaxValue) {
			return;
		}
		dragIcon = GUIDragTicketIcon.GetInstance(this);
		dragIcon.OnBeginDrag(data);

		AttackInfo.Parent.Parent.DraggingId = data.pointerId;
		dragPointerId = data.pointerId;
	}

	public void OnDrag(PointerEventData data) {
		bool axe = AttackInfo.IsBlock;
		if(axe || data.pointerId != AttackInfo.Parent.Parent.DraggingId) {
			return;
		}
		dragIcon.Transform.position = data.position;
		dragIcon.OnDrag(data);
	}
	
	public void OnEndDrag(PointerEventData data) {
		bool axe = AttackInfo.IsBlock;
		if(axe || data.pointerId != AttackInfo.Parent.Parent.DraggingId) {
			return;
		}
		dragIcon.OnEndDrag(data);
		AttackInfo.Parent.Parent.DraggingId = int.MaxValue;
		dragPointerId = int.MaxValue;
	}

	/// <summary>
	/// Ends the icon for this pointer without touching the dialog's DraggingId.
	/// </summary>
	public void StopDrag(int pointerId) {
		if(pointerId == dragPointerId) {
			dragIcon.OnEndDrag(null);
			dragPointerId = int.MaxValue;
		}
	}
}
