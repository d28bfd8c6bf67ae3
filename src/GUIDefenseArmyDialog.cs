/*
 * Lets the player pick which attack unit a defense army building fields. When data arrives,
 * updateData casts the entity to DefenseArmy, fills the left scroll list with one element per
 * eligible unit plus placeholder entries, fits the scroll view and selects the army's current
 * unit. selectUnit fills the right panel (picture, description, button text, level requirement)
 * and records whether choosing is allowed, which clickInChoose then checks before applying the
 * change and hiding. OnDisable destroys the list children so the next opening rebuilds them, and
 * updateData relies on the panel lookups cached in init.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIDefenseArmyDialog : GUIDialogContent
{
    int _numCommingSoon;
    public GUIDefenseArmyElemnt _prefabElemnt;
    public GameObject _prefabCommingSoonUnit;

    DefenseArmy _defArmy;
    UIList _list;

    /// <summary>
    /// Keys are unit models at the player's researched level, so selectUnit falls back to matching
    /// by TID when a model is not itself a key.
    /// </summary>
    Dictionary<UnitModel, GUIDefenseArmyElemnt> _elements;

    GUIDefenseArmyElemnt _unitSelected;
    UnitModel _unitModelSelected;
    /// <summary>
    /// The unit the army currently uses, compared by reference with the selection to pick the
    /// button text and to block re-choosing it.
    /// </summary>
    UnitModel _defArmyUnitInfoSelected;

    Image _unitImage;
    TextMeshProUGUI _unitDescription;

    TextMeshProUGUI _chooseButtonText;
    TextMeshProUGUI _defArmyLevelRequired;
    Image _chooseButton;
    /// <summary>
    /// Set by selectUnit and false when the barracks level is below the unit's unlock level.
    /// </summary>
    bool _canChoose;

    List<Transform> _elementsCoomingSoon;

    protected override void init()
    {
        base.init();

        _elementsCoomingSoon = new List<Transform>();


        _list = transform.Find("LeftPanel/Scroll/List").GetComponent<UIList>();

        _elements = new Dictionary<UnitModel, GUIDefenseArmyElemnt>();

        _unitImage = transform.Find("RightPanel/BigImage").GetComponent<Image>();
        _unitDescription = transform.Find("RightPanel/UnitDesc").GetComponent<TextMeshProUGUI>();

        _chooseButtonText = transform.Find("RightPanel/ChooseButton/Text").GetComponent<TextMeshProUGUI>();
        _chooseButton = transform.Find("RightPanel/ChooseButton").GetComponent<Image>();
        _defArmyLevelRequired = transform.Find("RightPanel/DefenseArmyLevelRequired").GetComponent<TextMeshProUGUI>();
    }


    /// <summary>
    /// Filled by generateUnits and read later by selectUnit for the unlock check and for
    /// re-initialising elements, so generateUnits has to run first.
    /// </summary>
    Building barrack;
    void generateUnits()
    {
        barrack = Singleton<DataPersistent>.Instance.getMainPlayer().getEntitties().getBuildingByTID(TID.TID_BUILDING_BARRACK);

        // For any building other than an army camp no unit elements are added.
        if (_defArmy.buildingModel.TID == TID.TID_BUILDING_ARMY_CAMP)
        {
            UnitModel[] dbUnit = null;

            dbUnit = UnitModel.getAllExcelRowsFirstLevel();

            for (int i = 0; i < dbUnit.Length; i++)
            {
                UnitModel currInfoUnit = dbUnit[i];

                bool isUnit = false;

                // A unit is listed only if it shows in the research lab, its type equals "Attack"
                // and its TID is not a hero.
                isUnit = dbUnit[i].showInResearchLab() && dbUnit[i].UnitType.CompareTo("Attack") == 0 && !dbUnit[i].TID.isHero();

                if (isUnit)
                {
                    int currLevelUnit = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(dbUnit[i].TID);

                    // A researched level of 1 or less keeps the first-level row; level 3, for
                    // example, swaps in the level-3 model so the key and the element show current
                    // stats.
                    if (currLevelUnit > 1)
                    {
                        currInfoUnit = UnitModel.getByTID(dbUnit[i].TID, currLevelUnit);
                    }

                    // Dictionary.Add throws on a key already present, which is why OnDisable
                    // clears the dictionary before the next build.
                    _elements.Add(currInfoUnit, generateElement(currInfoUnit, _list.transform, barrack));
                }
            }
        }
    }

    GUIDefenseArmyElemnt generateElement(UnitModel info, Transform parent, Building barrack)
    {
        GUIDefenseArmyElemnt element = GameObject.Instantiate(_prefabElemnt);
        // SetParent keeps world position and scale by default, so the local scale is reset to one
        // afterwards.
        element.transform.SetParent(parent);
        element.transform.localScale = Vector3.one;
        element.init(this, info, barrack);

        return element;
    }


    void generateCommingSoonUnits()
    {
        // i holds the placeholder count and n counts up to it.
        for (int i = _numCommingSoon, n = 0; n < i; n++)
        {
            _elementsCoomingSoon.Add(generateCommingSoonElement(_list.transform));
        }
    }

    Transform generateCommingSoonElement(Transform parent)
    {
        Transform element = GameObject.Instantiate(_prefabCommingSoonUnit).transform;
        element.transform.SetParent(parent);
        element.transform.localScale = Vector3.one;

        // Anchors and pivot sit at the top-left so placeholders lay out from the list's top-left
        // corner.
        element.GetComponent<RectTransform>().anchorMin = new Vector2(0f, 1f);
        element.GetComponent<RectTransform>().anchorMax = new Vector2(0f, 1f);
        element.GetComponent<RectTransform>().pivot = new Vector2(0f, 1f);

        return element;
    }

    protected override void updateData()
    {

        _defArmy = (DefenseArmy)_entity;

        generateUnits();

        generateCommingSoonUnits();

        // The list is laid out and resized first so its height is current for the scroll check
        // below.
        _list.Reposition(false);
        _list.resize(0f, 0f);

        // If the viewport is taller than the content everything fits, so scrolling is turned off;
        // either way the view starts at the top, which is 1 in ScrollRect.
        if (_list.transform.parent.GetComponent<RectTransform>().sizeDelta.y > _list.transform.GetComponent<RectTransform>().sizeDelta.y)
        {
            _list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
            _list.transform.parent.GetComponent<ScrollRect>().vertical = false;
        }
        else
        {
            _list.transform.parent.GetComponent<ScrollRect>().vertical = true;
            _list.transform.parent.GetComponent<ScrollRect>().verticalNormalizedPosition = 1f;
        }


        foreach (KeyValuePair<UnitModel, GUIDefenseArmyElemnt> element in _elements)
        {
            element.Value.updateData(_defArmy);
        }

        // Clears the highlight left from an earlier selection before selecting the army's unit.
        if (_unitSelected != null)
        {
            _unitSelected.setSelected(false);
        }

        _defArmyUnitInfoSelected = _defArmy.getUnitModel();

        selectUnit(_defArmyUnitInfoSelected);
    }

    private void OnDisable()
    {
        onDisable();

        if (_list != null)
        {
            // Destroys unit and placeholder entries alike, and clearing the dictionary lets the
            // next updateData add the same models again.
            foreach (Transform child in _list.transform)
            {
                Destroy(child.gameObject);
            }
            _elements.Clear();
        }
    }

    public override void hide()
    {
        base.hide();
    }

    void selectUnit(UnitModel unitInfo)
    {
        _unitModelSelected = unitInfo;

        // Happens when the army's model is at a different level from the listed one. Example: the
        // army holds a level-2 unit whose list key is level 4, so that element is re-initialised
        // with the level-2 model while its key stays at level 4.
        if (!_elements.ContainsKey(unitInfo))
        {
            foreach (KeyValuePair<UnitModel, GUIDefenseArmyElemnt> element in _elements)
            {
                if (unitInfo.TID == element.Key.TID)
                {
                    if (unitInfo.Level == element.Value.getUnitModel().Level)
                    {
                        _unitSelected = element.Value;
                        _unitSelected.updateData(_defArmy);
                    }
                    else
                    {
                        _elements[element.Key].init(this, UnitModel.getByTID(element.Key.TID, unitInfo.Level), barrack);
                        _unitSelected = _elements[element.Key];
                        _unitSelected.updateData(_defArmy);
                    }
                }
            }
        }
        else
        {
            _unitSelected = _elements[unitInfo];
        }

        _unitSelected.setSelected(true);

        _unitImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.spriteByName(unitInfo.BigPicture, unitInfo.ExportNameBase);
        _unitDescription.text = TextModel.findByNameAndReplaceLbs(unitInfo.InfoTID);



        // Compares model references, not TIDs.
        if (_defArmyUnitInfoSelected == unitInfo)
        {
            TID tid = TID.TID_TEXT_DEF_ARMY_DIALOG_ALREADY_CHOOSE;
            _chooseButtonText.text = TextModel.findByNameAndReplaceLbs(tid);
        }
        else
        {
            TID tid = TID.TID_TEXT_DEF_ARMY_DIALOG_CHOOSE;
            _chooseButtonText.text = TextModel.findByNameAndReplaceLbs(tid);
        }

        // Example: unlock level 5 against barracks level 3 hides the button, blocks choosing and
        // shows the required level with "<level>" replaced by 5.
        if (unitInfo.BuildingUnlockLevel > barrack.buildingModel.Level)
        {
            _chooseButton.gameObject.SetActive(false);
            _canChoose = false;
            _defArmyLevelRequired.gameObject.SetActive(true);

            KeyValuePair<string, string> entry = new KeyValuePair<string, string>("<level>", unitInfo.BuildingUnlockLevel.ToString());
            _defArmyLevelRequired.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_DEF_ARMY_DIALOG_LEVEL_REQUIRED, entry);
        }
        else
        {
            _chooseButton.gameObject.SetActive(true);
            _chooseButton.color = Color.white;
            _canChoose = true;
            _defArmyLevelRequired.gameObject.SetActive(false);
        }
    }

    public void clickInUnit(UnitModel unitInfo)
    {
        if (_unitSelected != null)
        {
            _unitSelected.setSelected(false);
        }

        selectUnit(unitInfo);
    }

    public void clickInInfo(UnitModel unitInfo)
    {
        // The info dialog opens only when a GUI manager instance exists.
        if (SingletonMono<GUIManager>.Instance != null)
        {
            SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.InfoDataDialog, unitInfo, null);
        }
    }

    public void clickInChoose()
    {
        if (_canChoose)
        {
            // Choosing the unit already in use shows a red message instead of applying it again.
            if (_unitModelSelected == _defArmyUnitInfoSelected)
            {
                string unitAlreadySelectedMessage = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_DEF_ARMY_DIALOG_UNIT_ALREADY_SELECTED);
                SingletonMono<BothGUIManager>.Instance.showMessage(unitAlreadySelectedMessage, Color.red);
            }
            else
            {
                // Applies the new unit to the building and closes the dialog.
                _defArmy.changeUnitModel(_unitModelSelected);
                hide();
            }
        }
        else
        {
            string cannotEquipUnitMessage = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_DEF_ARMY_DIALOG_CANNOT_EQUIP_UNIT);
            SingletonMono<BothGUIManager>.Instance.showMessage(cannotEquipUnitMessage, Color.red);
        }
    }
}
