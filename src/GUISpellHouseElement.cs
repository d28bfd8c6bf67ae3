/*
 * Draws one equip slot of the spell-house dialog from a spell house and a spell model. init stores
 * both and hides the highlight. The parameterless updateData draws from that stored pair. The
 * two-argument updateData replaces the pair and redraws, which is how a dropped spell is shown.
 * The dialog reads Data to tell which spells are already equipped.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUISpellHouseElement : MonoBehaviour
{
    public TextMeshProUGUI _headerText;
    public Image _characterImage;
    public TextMeshProUGUI _amountText;
    public Image bgImage;
    public Image _selectionBg;

    public bool _isFake;

    // spell data
    private SpellModel data;
    private SpellHouse spellHouse;

    public void init(SpellHouse spH, SpellModel row)
    {
        spellHouse = spH;
        data = row;

        setVisibleSelectedArea(false);
    }


    // Properties

    public SpellHouse SpellHouse
    {
        get { return spellHouse; }
    }

    public SpellModel Data
    {
        get { return data; }
    }


    /// <summary>
    /// Needs init with a non-null spell first. Unlike the two-argument form, it also resets the
    /// background colour.
    /// </summary>
    public void updateData()
    {
        _headerText.text = TextModel.findByNameAndReplaceLbs(TID.TID_BARRACK_DIALOG_CAMP_LEVEL_X, "<level>", spellHouse.buildingModel.Level.ToString());
        Sprite s = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(data.IconExportName);
        _characterImage.sprite = s;

        _amountText.text = string.Empty;
        bgImage.color = ColorExtensions.SpellBgColor;
    }

    /// <summary>
    /// Replaces the stored spell house and spell before drawing, so later reads of Data return the
    /// new spell. The background colour is left as it was.
    /// </summary>
    public void updateData(SpellHouse sph, SpellModel model)
    {
        spellHouse = sph;
        data = model;

        _headerText.text = TextModel.findByNameAndReplaceLbs(TID.TID_BARRACK_DIALOG_CAMP_LEVEL_X, "<level>", spellHouse.buildingModel.Level.ToString());
        Sprite s = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(data.IconExportName);
        _characterImage.sprite = s;

        _amountText.text = string.Empty;
    }

    public void setVisibleSelectedArea(bool enable)
    {
        bool forcedEnable = false;
        if (_selectionBg != null && _selectionBg.gameObject != null)
        {
            _selectionBg.gameObject.SetActive(enable || forcedEnable);
        }
    }

    /// <summary>
    /// Recolours every Graphic on this object and its children, text included, not only the
    /// background.
    /// </summary>
    public void setColorToAllElements(Color color)
    {
        Graphic[] images = GetComponentsInChildren<Graphic>();
        for (int i = images.Length - 1; i >= 0; i--)
        {
            images[i].color = color;
        }
    }
}
