/*
 * A tappable unit tile in the donate dialog. init resolves the UnitModel from the counter's TID
 * and level, then shows its icon, its level and the counter's maximum number. A hold element is
 * wired so that a tap calls the dialog's clickInUnit. The tile is tinted grey when the unit's
 * first-level model cannot be donated.
 */
using UnityEngine;
using System.Collections.Generic;
using TMPro;
using UnityEngine.UI;

public class GUIDonateDialogElemnt : MonoBehaviour {

	private GUIDonateTroopDialog _donateDialog;
	private UnitModel _info;
	private Image _background;
	private Image _graphic;
    private TextMeshProUGUI _level;
    private TextMeshProUGUI _numberUnits;

	public void init(GUIDonateTroopDialog donateDialog,GUIDonateTroopDialog.UnitCounter unitCounter) {
        _background = GetComponent<Image>();
        _graphic = transform.Find ("Graphic").GetComponent<Image> ();
        _level = transform.Find ("LevelText").GetComponent<TextMeshProUGUI> ();
        _numberUnits = transform.Find ("Number").GetComponent<TextMeshProUGUI> ();
        UnitModel t = UnitModel.getByTID (unitCounter.tid, unitCounter.level);
		this._donateDialog = donateDialog;
		Sprite tempSprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite (t.IconExportName);
        var playeLevelKeyPair = new KeyValuePair<string, string> ("<level>", t.Level.ToString());
		this._level.text = TextModel.findByNameAndReplaceLbs (TID.TID_UNIT_LEVEL_GUI,playeLevelKeyPair);
		this._level.text = TextModel.findByNameAndReplaceLbs (TID.TID_UNIT_LEVEL_GUI,playeLevelKeyPair);
        // Shows maxNumber, so 4 becomes "X4"; updateNumberUnits can replace it later.
        this.updateNumberUnits(unitCounter.maxNumber);
		_graphic.sprite = tempSprite;
		gameObject.name = "Unit " + t.Name;
		this._info = t;
		// GUIHoldElement must sit on this same GameObject; the second callback is left null.
		this.GetComponent<GUIHoldElement> ().init (clickInElement, null);
		if (!_info.getBMFirstLevel (_info.getTID ()).CanDonate) {
            _background.color = Color.gray;
		} else {
            _background.color = Color.white;
		}
	}

    public void updateNumberUnits(int newNumber) {
        this._numberUnits.text = "X" + newNumber;
    }

	public void clickInElement() {
		_donateDialog.clickInUnit (_info);
	}
}
