/*
 * Shows an item gained by an upgrade, with its sprite and a label.
 */
using UnityEngine;

public class GUINewItemAtUpgrade : MonoBehaviour {

	public void updateData(ICommonModel model, int amount = 0) {
		// A positive amount shows as "X" plus the number, as in "X2"; zero or a negative amount
		// shows "New".
		if (amount > 0) {
			setText ("X" + amount);
		} else {
			setText ("New");
		}

		Sprite unitSprite = model.getUISprite();
		transform.Find ("Image").GetComponent<UnityEngine.UI.Image> ().sprite = unitSprite;
	}

	public void setText(string text){
		transform.Find ("AmountText").GetComponent<TMPro.TextMeshProUGUI> ().text = text;
	}
}
