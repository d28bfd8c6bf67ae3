/*
 * Shows one spell in the bottom list of the spell-house dialog and decides whether it can be
 * dragged. updateData brings the spell model up to the player's current research level and sets
 * the icon. It locks the element when the spell needs a higher spell-house level or is already in
 * one of the top slots. setBlock applies the locked look and records the flag that the draggable
 * component reads through isBlock. init must run before updateData, because both the model and the
 * dialog come from it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUISpellHouseAvailableSpellElement : MonoBehaviour
{
    public TextMeshProUGUI _levelText;
    public Image _unitImage;
    public Image bgImage;
    public TextMeshProUGUI _lockText;
    public Image _selectionBg;
    public Image _darkBg;

    private bool _block;
    private SpellModel _spellModel;
    private GUISpellHouseDialog spellHouseDialog;

    public void init(GUISpellHouseDialog spellHouseDialog, SpellModel spellModel)
    {
        this.spellHouseDialog = spellHouseDialog;
        _spellModel = spellModel;
        
        setVisibleLockText(false);
        setVisibleDarkBg(false);
        setVisibleSelectedArea(false);
    }

    public void updateData(List<GUISpellHouseElement> topSlots)
    {
        // Without a spell house on the map nothing is refreshed, so the element keeps whatever
        // look and block state it already had.
        SpellHouse spellHouse = SingletonMono<BattleMap>.Instance.getBuildingByType<SpellHouse>(TID.TID_BUILDING_SPELL_HOUSE);
        if (spellHouse == null)
        {
            Debug.LogWarning("spellHouse not detected");
            return;
        }

        // update spell Model!
        int researchLevel = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo().getLevel(_spellModel.getTID());
        // The model is replaced only when the research level has changed. For example, a stored
        // level of 1 with research level 3 loads the level-3 row for the same TID.
        if (_spellModel.getLevel() != researchLevel)
        {
            _spellModel = BaseModel<SpellModel>.getByTID(_spellModel.getTID(), researchLevel);
        }

        // update display
        Sprite s = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(_spellModel.IconExportName);
        _unitImage.sprite = s;

        // Locked when the required level is above the building's level. Usage level 3 against a
        // level-2 spell house locks the spell; equal levels do not.
        bool lockElement = _spellModel.getUsageLevel() > spellHouse.getCommonModel().getLevel();
        if (!lockElement)
        {
            // Empty slots have null Data and are skipped. Matching is by TID, so any level of the
            // same spell counts as already equipped.
            for (int i = 0; i < topSlots.Count; ++i)
            {
                if (topSlots[i].Data != null && topSlots[i].Data.TID == _spellModel.TID)
                {
                    lockElement = true;
                    break;
                }
            }
        }

        if (lockElement)
        {
            setBlock(true);
            return;
        }

        setBlock(false);
        setVisibleLockText(false);

        Transform infoButton = transform.Find("InfoButton");
        if (infoButton != null)
        {
            infoButton.gameObject.SetActive(true);
        }

        bgImage.color = ColorExtensions.SpellBgColor;
        _levelText.text = TextModel.findByNameAndReplaceLbs(TID.TID_UNIT_LEVEL_GUI, "<level>", _spellModel.getLevel().ToString());
    }    

    public void setBlock(bool block)
    {
        _block = block;
        if (block)
        {
            setVisibleLockText(true);
            setVisibleDarkBg(true);
            // The lock text shows the required spell-house level, and the level label is cleared.
            _lockText.text = TextModel.findByNameAndReplaceLbs(TID.TID_SPELL_HOUSE_DIALOG_SPELL_HOUSE_LEVEL_REQUIRED, "<level>", _spellModel.getUsageLevel().ToString());
            _levelText.text = string.Empty;
            Color blockedColor = ColorExtensions.SpellBgColor;
            // Multiplying a Color scales alpha as well, so alpha is reset to opaque. For example,
            // (1,0.5,0.2,1) times 0.65 gives (0.65,0.325,0.13,0.65), and alpha then becomes 1.
            blockedColor *= 0.65f;
            blockedColor.a = 1f;
            bgImage.color = blockedColor;
        }
        else
        {
            setVisibleLockText(false);
            setVisibleDarkBg(false);
            bgImage.color = ColorExtensions.SpellBgColor;
        }
    }

    public bool isBlock()
    {
        return _block;
    }

    public void setVisibleLockText(bool enable)
    {
        _lockText.gameObject.SetActive(enable);
    }

    public void setVisibleSelectedArea(bool enable)
    {
        _selectionBg.gameObject.SetActive(enable);
    }

    public void setVisibleDarkBg(bool enable)
    {
        _darkBg.gameObject.SetActive(enable);
    }

    public void setColorToAllElements(Color color)
    {
        bgImage.color = color;
    }

    public SpellModel getSpellModel()
    {
        return _spellModel;
    }

    public void clickInInfo()
    {
        spellHouseDialog.clickInInfo(_spellModel);
    }
}
