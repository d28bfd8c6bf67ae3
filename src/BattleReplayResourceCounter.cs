/*
 * A resource counter that shows the main player's stored amount plus what the battle has added so
 * far, capped at the storage maximum.
 */
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class BattleReplayResourceCounter : BattleResourceCounter
{
    private Image _slider;

    private int _initialAmount;
    private int _maxValue;

    /// <summary>
    /// The maximum, starting amount and bar are read before base.init because base.init already
    /// calls updateText, which needs them.
    /// </summary>
    public override void init(BattleManager attackManager)
    {
        _maxValue = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(_resource);
        _initialAmount = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(_resource);

        Transform tr = transform.Find("MaxValue/Text");

        if (tr != null)
            tr.GetComponent<TextMeshProUGUI>().text = "Max. " + _maxValue;

        tr = transform.Find("bar");

        if (tr != null)
            _slider = tr.GetComponent<Image>();

        base.init(attackManager);

        if (Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(_resource) <= 0)
            this.gameObject.SetActive(false);
    }

    protected override void updateText()
    {
        if (_maxValue > 0)
        {
            if (_slider != null)
            {
                // For example, 800 stored plus 300 gained with a maximum of 1000 shows 1000 and a
                // full bar; without a bar, only the gained amount is shown.
                float value = Mathf.Min(_initialAmount + _curAmount, _maxValue);

                _textAmount.text = value.ToString();

                _slider.fillAmount = value / _maxValue;
            }
            else
            {
                _textAmount.text = string.Empty + _curAmount;
            }
        }
    }

}
