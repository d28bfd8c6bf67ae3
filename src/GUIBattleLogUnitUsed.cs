/*
 * Fills one box in the battle log's used-items row from an item kind, a model and a count. Spells
 * show icon and level with the amount and down image hidden, units and heroes show icon, level and
 * count, and squads show icon and count with the level hidden. Any other kind leaves the children
 * untouched. In every case the background color then comes from getColor, which uses the model's
 * TID and unit type.
 */
using Prot2D.Replay;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIBattleLogUnitUsed : MonoBehaviour
{
    public GUIBattleLogUnitUsed()
    {
    }
    public void init(TID atkItemTID, ICommonModel model, int count)
    {
        switch (atkItemTID)
        {
            case TID.TID_ATTACK_ITEM_SPELL:
                transform.Find("UnitUsed").GetComponent<Image>().sprite = model.getUISprite();
                transform.Find("Level").GetComponent<TextMeshProUGUI>().text = model.getLevel().ToString();
                transform.Find("Amount").gameObject.SetActive(false);
                transform.Find("downImage").gameObject.SetActive(false);
                
                break;
            case TID.TID_ATTACK_ITEM_UNIT:
            case TID.TID_ATTACK_ITEM_HERO:
                transform.Find("UnitUsed").GetComponent<Image>().sprite = model.getUISprite();
                transform.Find("Level").GetComponent<TextMeshProUGUI>().text = model.getLevel().ToString();
                // The count is written with an "X" prefix: 5 becomes "X5".
                transform.Find("Amount").GetComponent<TextMeshProUGUI>().text = "X" + count;
                break;
            case TID.TID_ATTACK_ITEM_SQUAD:
                transform.Find("UnitUsed").GetComponent<Image>().sprite = model.getUISprite();
                transform.Find("Level").gameObject.SetActive(false);
                transform.Find("Amount").GetComponent<TextMeshProUGUI>().text = "X" + count;
                break;

        }

        transform.Find("BG").GetComponent<Image>().color = getColor(model);
    }

    private Color getColor(ICommonModel model)
    {
        Color color = Color.white;
        if (model.getTID().isSpellTid())
        {
            color = ColorExtensions.SpellBgColor;
        }
        else
        {
            // A model whose TID is not a spell is cast to UnitModel, so any other model type
            // throws InvalidCastException here.
            UnitModel unitModel = (UnitModel)model;
            // "Monster" gets the beast color, "Hero" the hero color, and any other unit type stays
            // white.
            if (unitModel.UnitType == "Monster")
            {
                color = ColorExtensions.BeastBgColor;
            }
            else if(unitModel.UnitType == "Hero")
            {
                color = ColorExtensions.HeroBgColor;
            }
            else
            {
                color = Color.white;
            }
        }
        return color;
    }

}
