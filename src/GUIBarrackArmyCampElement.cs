/*
 * Shows one army camp or hero altar entry in the barrack and hero altar dialogs. Each init binds
 * either a camp, whose unit is read from it, or an altar together with a given unit. updateData
 * writes a level header, the unit icon, an amount and a background colour by unit kind. The
 * selection background shows when it is forced on or when this camp is the building currently
 * selected on the battle map.
 */
using TMPro;
using UnityEngine.UI;
using UnityEngine;

public class GUIBarrackArmyCampElement : MonoBehaviour
{
    public TextMeshProUGUI _headerText;
    public Image _characterImage;
    public TextMeshProUGUI _amountText;
    public Image bgImage;
    public Image _selectionBg;
    public bool _isFake;

    /// <summary>
    /// Only the init that was called sets one of these two fields. updateData branches on _armyCamp
    /// being null, so its altar branch needs the altar init to have run.
    /// </summary>
    private DefenseArmy _armyCamp;
    private HeroAltar _heroAltar;
    private UnitModel data;

    public UnitModel Data
    {
        get
        {
            return data;
        }
    }

    public void init(DefenseArmy armyCamp)
    {
        _armyCamp = armyCamp;
        data = _armyCamp.getUnitModel();
        setVisibleSelectedArea(false);
        bgImage.color = getColor();
    }

    public void init(HeroAltar heroAltar, UnitModel unitModel)
    {
        _heroAltar = heroAltar;
        data = unitModel;
        setVisibleSelectedArea(false);
        bgImage.color = getColor();
    }

    public void updateData()
    {
        int buildingLevel = 0;
        if (_armyCamp != null)
        {
            buildingLevel = _armyCamp.buildingModel.Level;
            // The camp's unit is read again because it may have been changed since init.
            data = _armyCamp.getUnitModel();
            updateData(buildingLevel, data, _armyCamp.getMaxHS());
        }
        else
        {
            buildingLevel = _heroAltar.buildingModel.Level;
            // A maxHS of 1 makes the altar amount 1 divided by the hero's housing space.
            updateData(buildingLevel, data, 1);
        }
    }

    public void updateData(int level, UnitModel unitModel, int maxHS)
    {
        _headerText.text = TextModel.findByNameAndReplaceLbs(TID.TID_BARRACK_DIALOG_CAMP_LEVEL_X, "<level>", level.ToString());
        Sprite sprite = Prot2DSpriteCache.Instance.getGUISprite(unitModel.IconExportName);
        _characterImage.sprite = sprite;
        // Integer division truncates the amount. For example, maxHS 20 with housing space 6 shows
        // "x3". A housing space of 0 throws DivideByZeroException.
        _amountText.text = "x" + (maxHS / unitModel.getHousingSpace());
        data = unitModel;
        bgImage.color = getColor();
    }

    public void setVisibleSelectedArea(bool isActive)
    {
        bool isSelected = false;
        // Each step of the chain may be null. Altar entries never count as selected because
        // _armyCamp is null for them.
        if (TouchController.Instance != null && 
            TouchController.Instance.getTouchOnBattleMapEntity() != null &&
            TouchController.Instance.getTouchOnBattleMapEntity().getBuildingSelect() != null &&
            _armyCamp != null)
        {
            isSelected = _armyCamp != null && TouchController.Instance.getTouchOnBattleMapEntity().getBuildingSelect().getID() == _armyCamp.getID();
        }
        if (_selectionBg != null && _selectionBg.gameObject != null)
        {
            // Shown when either the caller asks for it or the camp is selected on the map.
            _selectionBg.gameObject.SetActive(isActive || isSelected);
        }
    }

    public void setColorToAllElements(UnityEngine.Color color)
    {
        bgImage.color = color;
    }

    public DefenseArmy getArmyCamp()
    {
        return _armyCamp;
    }

    Color getColor()
    {
        Color color = Color.white;
        // UnitType decides the colour: "Monster" gets the beast colour, "Hero" gets the hero
        // colour, and any other type gets white.
        if (data.UnitType == "Monster")
        {
            color = ColorExtensions.BeastBgColor;
        }
        else if (data.UnitType == "Hero")
        {
            color = ColorExtensions.HeroBgColor;
        }
        else
        {
            color = Color.white;
        }
        return color;
    }
}
