/*
 * A unit entry in an info dialog with units. updateData stores the TID, level and count, then
 * shows the unit's sprite, level text and "X" count. It wires the Remove child so that a tap calls
 * the dialog's removeUnit with this TID and level.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class GUIItemAtInfo : MonoBehaviour {

	private IInfoDialogWithUnits _infoDialogWithUnits;
	private TID _tid;
	/// <summary>
	/// Level and amount are ObscuredInt values from the anti-cheat library, converted implicitly to
	/// and from int.
	/// </summary>
	private ObscuredInt _level;
	private ObscuredInt _amount;

	public void updateData (IInfoDialogWithUnits armyCampDialog, TID TID, int amount, int level) {
		_infoDialogWithUnits = armyCampDialog;
		_tid = TID;
		_level = level;
		_amount = amount;
		transform.Find ("Remove").GetComponent<GUIHoldElement> ().init (removeUnit, null);
		setText ("X" + amount);
		Sprite unitSprite = null;
        ICommonModel model = UnitModel.getByTID(TID, level);
		unitSprite = model.getUISprite();
		transform.Find ("Image").GetComponent<UnityEngine.UI.Image> ().sprite = unitSprite;
		var playeLevelKeyPair = new KeyValuePair<string, string>("<level>",model.getLevel().ToString());
		var levels = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, playeLevelKeyPair);
		transform.Find ("LevelText").GetComponent<TextMeshProUGUI> ().text = levels;
	}

	public void modifyAmount(int modification) {
		// Adds a signed delta with no clamp, so 5 and -2 give "X3". Only the local count changes;
		// the dialog is not notified.
		this._amount += modification;
		setText ("X" + this._amount);
	}

	public void setText(string text){
		transform.Find ("AmountText").GetComponent<TextMeshProUGUI> ().text = text;
	}

	public void setTextColor(Color color){
		transform.Find ("AmountText").GetComponent<TextMeshProUGUI>().color = color;
	}

	public void removeUnit() {
		_infoDialogWithUnits.removeUnit (_tid, _level);
	}

	public int getAmount() {
		return _amount;
	}

	public TID getTID() {
		return _tid;
	}
}
