/*
 * The tile for a unit already picked for donation. init shows the counter's current number rather
 * than its maximum. The child "Remove" hold element calls the dialog's clickInRemoveUnit with this
 * tile's UnitModel.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class GUIDonateDialogElemntSelected : MonoBehaviour {

	private GUIDonateTroopDialog _donateDialog;
	private UnitModel _info;
	private Image _graphic;
	private TextMeshProUGUI _level;
	private TextMeshProUGUI _numberUnits;

	public void init(GUIDonateTroopDialog donateDialog, GUIDonateTroopDialog.UnitCounter unitCounter){
        this._graphic = transform.Find("Graphic").GetComponent<Image>();
		this._level = transform.Find ("LevelText").GetComponent<TextMeshProUGUI>();
		this._numberUnits = transform.Find ("Number").GetComponent<TextMeshProUGUI> ();
		UnitModel t = UnitModel.getByTID (unitCounter.tid, unitCounter.level);
		this._donateDialog = donateDialog;
		Sprite tempSprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite (t.IconExportName);
        var playeLevelKeyPair = new KeyValuePair<string, string> ("<level>", t.Level.ToString());
        this._level.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI,playeLevelKeyPair);
        this.updateNumberUnit(unitCounter.number);
		_graphic.sprite = tempSprite;
		gameObject.name = "Unit " + t.Name;
		this._info = t;
        transform.Find("Remove").GetComponent<GUIHoldElement>().init(clickInRemove,null);
	}

	/// <summary>
	/// Replaces only the count text, so 2 shows "X2"; the icon and level stay as init set them.
	/// </summary>
	public void updateNumberUnit(int newNumber){
        this._numberUnits.text = "X" + newNumber.ToString();
	}

	private void clickInRemove(){
        _donateDialog.clickInRemoveUnit(_info);
	}
}
