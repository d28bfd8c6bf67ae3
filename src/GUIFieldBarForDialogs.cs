/*
 * A dialog bar with a current-value fill, an upgrade-value fill and a label. init must run first
 * to find the children. Only the last current value is kept for reading back.
 */
using UnityEngine;
using TMPro;
using CodeStage.AntiCheat.ObscuredTypes;

public class GUIFieldBarForDialogs : MonoBehaviour {
    private Transform _bar;
    private Transform _upgradeBar;
    private TextMeshProUGUI _text;

    private int _currentValue;

    public void init() {
        _bar = transform.Find("bar");
        _upgradeBar = transform.Find("UpgradeBar");
        _text = transform.Find("Text").GetComponent<TextMeshProUGUI>();
    }

    public void setCurrentValueBar(int currentValue, int maxValue) {
        this._currentValue = currentValue;
        // Float division gives the fill fraction, so 30 of 120 is 0.25. A maxValue of 0 yields
        // infinity or NaN rather than throwing.
        float pc = currentValue / (float)maxValue;
        CSTransform.setScale(_bar, pc, 1);
    }

    public void setText(string text) {
        _text.text = text;
    }

    public void setUpgradeValueBar(int upgradeValue, int maxValue) {
        float pc = upgradeValue / (float)maxValue;
        CSTransform.setScale(_upgradeBar, pc, 1);
    }

    public int getCurrentValue() {
        return _currentValue;
    }
}
