/*
 * One entry in the defense army dialog's unit list. init caches the child widgets, the owning
 * dialog, the unit model and the barrack. updateData then decides whether the unit is blocked by
 * level or is the army's current unit, and fills in the count and level labels. Clicks pass this
 * entry's UnitModel to the parent dialog. init must run before any other method, because every
 * widget field is null until then.
 */
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class GUIDefenseArmyElemnt : MonoBehaviour {

    private UnitModel _unitInfo;
    private GUIDefenseArmyDialog _defenseArmyDialog;
    private Image _bgSelected;
    private Image _backGround;
    private Image _unitImage;
    private TextMeshProUGUI _level;
    private Image _poblationImage;
    private TextMeshProUGUI _poblation;
    private TextMeshProUGUI _levelRequired;
    private TextMeshProUGUI _alreadyChoosen;
    private Image _downImage;
    private DefenseArmy _defenseArmy;
    private Building barrack;

	/// <summary>
	/// The root Image is the selection highlight and starts disabled. Each named child must exist
	/// under this transform, or Find returns null and GetComponent throws.
	/// </summary>
	public void init(GUIDefenseArmyDialog parent, UnitModel info,Building barrack) {
        this._defenseArmyDialog = parent;
        _unitInfo = info;
        this.barrack = barrack;
        _bgSelected = GetComponent<Image>();
        _backGround = transform.Find ("BG").GetComponent<Image> ();
        _unitImage = transform.Find("UnitImage").GetComponent<Image>();
        _unitImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(info.IconExportName);
        _poblationImage = transform.Find("PoblationImage").GetComponent<Image>();
        _poblation = transform.Find("Poblation").GetComponent<TextMeshProUGUI>();
        _levelRequired = transform.Find("LevelRequired").GetComponent<TextMeshProUGUI>();
        _level = transform.Find("Level").GetComponent<TextMeshProUGUI>();
        _alreadyChoosen = transform.Find("AlreadyChoosen").GetComponent<TextMeshProUGUI>();
        _downImage = transform.Find("downImage").GetComponent<Image>();
        setSelected(false);

    }

    public void updateData(BattleMapGameEntity entity) {
        this._defenseArmy = (DefenseArmy)entity;
        // True when the unit's unlock level is above the barrack's level, for example unlock level
        // 5 against barrack level 3. The flag goes to blockLevel, so true greys out the entry.
        bool isLevelOk = _unitInfo.BuildingUnlockLevel > barrack.buildingModel.Level;
        // The chosen tag applies only to an unblocked unit whose TID matches the army's current
        // unit.
        bool choosen = !isLevelOk && _defenseArmy.getUnitModel().TID == _unitInfo.TID;
        setChoosen(choosen);
        // This runs after setChoosen, so a blocked entry ends with both the chosen tag and the
        // count hidden.
        blockLevel(isLevelOk);
        // Integer division of the army building's housing space by this unit's housing space, so
        // 20 / 6 shows 3. The unit's HousingSpace must not be zero.
        int maxCells = _defenseArmy.buildingModel.HousingSpace / _unitInfo.HousingSpace;
        _poblation.text = maxCells.ToString();
        int lvl = _unitInfo.Level;
		var playeLevelKeyPair = new KeyValuePair<string, string> ("<level>", lvl.ToString ());
		this._level.text = TextModel.findByNameAndReplaceLbs (TID.TID_UNIT_LEVEL_GUI, playeLevelKeyPair);

    }

    public void blockLevel(bool block) {
        // Blocking hides the count, level, chosen tag and arrow, writes the required-level text,
        // and scales every icon color channel, alpha included, to 0.6. Unblocking restores the
        // colors and the level, but leaves the count and chosen tag as setChoosen last set them.
        if (block) {
            setChoosen(false);
            
            _backGround.color = new Vector4(0.5764f, 0.6039f, 0.66666f, 1f);
                var playeLevelKeyPair = new KeyValuePair<string, string> ("<level>", _unitInfo.BuildingUnlockLevel.ToString());
		this._levelRequired.text = TextModel.findByNameAndReplaceLbs (TID.TID_TEXT_DEF_ARMY_DIALOG_LEVEL_REQUIRED, playeLevelKeyPair);
            _poblation.gameObject.SetActive(false);
            _poblationImage.gameObject.SetActive(false);
            _level.gameObject.SetActive(false);
            _alreadyChoosen.gameObject.SetActive(false);
            _downImage.gameObject.SetActive(false);
            _unitImage.color = Vector4.one * 0.6f;
        } else {
            _backGround.color = Color.white;
            _level.gameObject.SetActive(true);
            _levelRequired.gameObject.SetActive(false);
            _unitImage.color = Vector4.one;
        }

    }

    /// <summary>
    /// The chosen tag and the count with its icon are shown alternately, never together.
    /// </summary>
    public void setChoosen(bool choosen) {
        if (choosen) {
            _alreadyChoosen.gameObject.SetActive(true);
            _poblationImage.gameObject.SetActive(false);
            _poblation.gameObject.SetActive(false);
        } else {
            _alreadyChoosen.gameObject.SetActive(false);
            _poblationImage.gameObject.SetActive(true);
            _poblation.gameObject.SetActive(true);
        }
    }

    public void setSelected(bool selected) {
        this._bgSelected.enabled = selected;
    }

    public void clickInButton() {
        this._defenseArmyDialog.clickInUnit(_unitInfo);
    }

    public void clickInInfo() {
        this._defenseArmyDialog.clickInInfo(_unitInfo);
    }

    public UnitModel getUnitModel() {
        return _unitInfo;
    }
}
