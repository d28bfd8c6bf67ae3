/*
 * A row in the barrack production queue that shows a unit icon and an "x<amount>" count, with the
 * amount held as an ObscuredInt. setAmount and modifyAmount both go through updateData, so the
 * label always matches the stored value. init wires the remove child's GUIHoldElement to
 * clickInRemove.
 */
using UnityEngine;
using UnityEngine.UI;
using CodeStage.AntiCheat.ObscuredTypes;
using TMPro;

public class GUIBarrackProductionElemnt : MonoBehaviour
{
    private Image _graphic;
    private TextMeshProUGUI _amountText;
    private ObscuredInt _amount;

    private Image _unlockButton;

    public GameObject _removeElement;

    public void init(GUIBarrackDialog parent, UnitModel info)
    {
        _graphic = transform.Find("Graphic").GetComponent<Image>();
        _amountText = transform.Find("Amount").GetComponent<TextMeshProUGUI>();

        Sprite _sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(info.IconExportName);
        _graphic.sprite = _sprite;

        name = "Unit " + info.Name;

        _removeElement.GetComponent<GUIHoldElement>().init(clickInRemove);
    }

    public void updateData(int amount)
    {
        _amount = amount;
        _amountText.text = "x" + _amount;
    }

    public void setAmount(int amount)
    {
        _amount = amount;
        updateData(_amount);
    }

    /// <summary>
    /// Example: with an amount of 3, modifyAmount(-1) stores 2 and shows "x2"; there is no lower or
    /// upper bound.
    /// </summary>
    public void modifyAmount(int amountToAdd)
    {
        _amount = _amount + amountToAdd;
        updateData(_amount);
    }

    public int getAmount()
    {
        return _amount;
    }

    public void clickInRemove()
    {
    }
}
