/*
 * Shows an integer on a UI fill bar, either as a percentage out of 100 or as a count out of
 * maxCount, with an optional text label. set stores the value and recomputes both fill and label,
 * and setMax and setCur go through it so that either change redraws the bar.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class BarCounter : MonoBehaviour {
    public enum Type { Percentage, Counter }

    public Type barType;

    private int curCount;
    public int maxCount;

    public Image bar;

    public TextMeshProUGUI text;

    public Image symbol;

    private bool containsText;

    public bool fillBarOn = true;

    void Awake()
    {
        // Cached once here, so a text assigned after Awake is neither written nor recolored.
        containsText = text != null;
    }

    public void set(int value)
    {
        curCount = value;
        float percentage;
        // Percentage maps 45 to a fill of 0.45; Counter with maxCount 4 maps 3 to 0.75.
        switch (barType)
        {
            case Type.Percentage:
                percentage = value / 100.0f;
                break;
            case Type.Counter:
                percentage = value / (float)maxCount;
                break;
            default:
                percentage = 0;
                break;
        }

        // With fillBarOn off, the fill is forced to 0 while the label still updates.
        bar.fillAmount = percentage * (fillBarOn ? 1 : 0);

        if (containsText)
        {
            Utils.sharedSB.Length = 0;
            // Indexes the cached number strings with value, producing labels such as 45% or 3/4.
            Utils.sharedSB.Append(Utils.stringsFrom0ToXXX[value]);
            switch (barType)
            {
                case Type.Percentage:
                    Utils.sharedSB.Append("%");
                    break;
                case Type.Counter:
                    Utils.sharedSB.Append("/").Append(maxCount);
                    break;
            }
            text.text = Utils.sharedSB.ToString();
        }
    }

    public void setTextColor(Color c)
    {
        if (containsText)
        {
            text.color = c;
        }
    }

    public void setMax(int max)
    {
        maxCount = max;

        set(curCount);
    }

    public void setCur(int cur)
    {
        curCount = cur;
        set(curCount);
    }

    public void setSymbol(Sprite sprite)
    {
        if (symbol != null)
        {
            symbol.sprite = sprite;
        }
    }
}
