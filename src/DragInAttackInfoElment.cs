/*
 * Drop target for equip slots. While the tracked drag pointer hovers, it previews the dragged item
 * in this slot and restores the old item on exit. A drop that passes the block checks equips the
 * item at this slot's sibling index through the parent equip content and plays a press animation.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Cocos2D;

public class DragInAttackInfoElment : MonoBehaviour, IPointerEnterHandler, IPointerExitHandler, IDropHandler {

	private AttackInfoElement AttackInfo;
	private GUIEquipContent parent;
	private GameObject instance;

	/// <summary>
	/// Model and building of the slot before the hover preview, restored by OnPointerExit.
	/// </summary>
	private ICommonModel copy;
	private int buildingIdCopy;

	/// <summary>
	/// Set after a successful drop, so the following OnPointerExit keeps the new item instead of
	/// reverting.
	/// </summary>
	private bool dropInside;

	/// <summary>
	/// prevColor is the background before hover; prevColor2 is the preview's own background after
	/// the re-Init, applied after a drop.
	/// </summary>
	private Color prevColor;
	private Color prevColor2;

	public void Awake() {
		AttackInfo = GetComponent<AttackInfoElement>();
	}

	public void Init(GUIEquipContent parent) {
		this.parent = parent;
	}

	public void OnPointerEnter(PointerEventData data) {
		// Events from any pointer other than the one dragging are ignored.
		if(parent.Parent.DraggingId != data.pointerId) {
			return;
		}
		prevColor = AttackInfo.Layout.BgImage.color;
		prevColor2 = AttackInfo.Layout.BgImage.color;
		if(InteractuateWith(data)) {
			dropInside = false;

			DragOutAttackInfoElment dragIn = data.pointerDrag.GetComponent<DragOutAttackInfoElment>();
			copy = AttackInfo.Model;
			buildingIdCopy = AttackInfo.BuildingID;

			// Re-initialises this tile with the dragged model as a preview, keeping this slot's
			// building ID.
			AttackInfo.Init(dragIn.AttackInfo.Model, AttackInfo.BuildingID, parent);
			prevColor2 = AttackInfo.Layout.BgImage.color;
		}
		if(!DragOutIsBlock(data)) {
			SetOver();
		}
	}

	public void OnDrop(PointerEventData data) {
		if(parent.Parent.DraggingId != data.pointerId) {
			return;
		}
		if(InteractuateWith(data)) {
			dropInside = true;
			parent.Equip(AttackInfo.Model, transform.GetSiblingIndex());
			AttackInfo.Layout.BgImage.color = prevColor2;
			SetDrop();
			executeEffect();
		}
		else if(!DragOutIsBlock(data)) {
			SetDrop();
			// Reached when the dragged tile is not blocked but this slot is.
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_MAX_BEAST_EQUIP_FAIL, Color.red);
		}
	}

	private bool DragOutIsBlock(PointerEventData data) {
		bool byFrame = data.pointerDrag!=null;
		if(byFrame) {
			DragOutAttackInfoElment dragColIn = data.pointerDrag.GetComponent<DragOutAttackInfoElment>();
			return dragColIn.AttackInfo.IsBlock;
		}
		// With nothing being dragged, the source counts as blocked.
		return true;
	}
	
	public void OnPointerExit(PointerEventData data) {
		if(parent.Parent.DraggingId != data.pointerId) {
			return;
		}
		if(dropInside) {
			return;
		}
		if(InteractuateWith(data)) {
			AttackInfo.Init(copy, buildingIdCopy, AttackInfo.Parent);
		}
		if(!DragOutIsBlock(data)) {
			SetUnOver();
		}
	}

	private bool InteractuateWith(PointerEventData data) {
		if(parent.Parent.DraggingId != data.pointerId) {
			return false;
		}
		// Interaction needs both this slot and the dragged tile to be unblocked.
		if(!AttackInfo.IsBlock) {
			return !DragOutIsBlock(data);
		}
		return false;
	}

	private void SetOver() {
		AttackInfo.Layout.SelectedImage.enabled = true;
		if(!AttackInfo.IsBlock) {
			Color kk = AttackInfo.Layout.BgImage.color;
			kk = kk * 0.6f;
			kk.a = 1.0f;
			AttackInfo.Layout.BgImage.color = kk;
		}
	}

	private void SetUnOver() {
		AttackInfo.Layout.BgImage.color = prevColor;
		AttackInfo.Layout.SelectedImage.enabled = false;
	}

	private void SetDrop() {
		AttackInfo.Layout.BgImage.color = prevColor2;
		AttackInfo.Layout.SelectedImage.enabled = false;
	}

	public void Unselect() {
		AttackInfo.Layout.SelectedImage.enabled = false;
	}

	public void executeEffect() {
		Locator.getEffectSys().playEffect ("GUIButtonEffect");
		// Shrinks to 90% of the current scale over 0.05 seconds, then returns to the scale
		// captured here.
		CCScaleTo scaleA = new CCScaleTo(0.05f,transform.localScale.x*0.9f,transform.localScale.y*0.9f);
		CCScaleTo scaleB = new CCScaleTo(0.05f,transform.localScale.x * 1.0f,transform.localScale.y * 1.0f);
		CCSequence seq = new CCSequence(scaleA,scaleB);
		Singleton<CCActionManager>.Instance.AddAction (seq, transform, false);
	}
}
