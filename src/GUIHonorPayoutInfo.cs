/*
 * Fills one payout row with its rank range and honor amount, and colors the row's background to
 * show whether it is selected.
 */
#region

using UnityEngine;
using UnityEngine.UI;
using TMPro;

#endregion

public class GUIHonorPayoutInfo : MonoBehaviour
{
    public GUIHonorPayoutInfo()
    {
    }

    public void init(HonorPayoutModel model)
    {
        TextMeshProUGUI pos = transform.Find("Pos").GetComponent<TextMeshProUGUI>();
        int from = model.RankFrom;
        int to = model.RankTo;
        // Equal bounds show one number, for example 1 and 1 give "1". Different bounds show a
        // range, for example 4 and 10 give "4-10".
        if (from == to)
        {
            pos.text = from.ToString();
        }
        else
        {
            pos.text = from + "-" + to;
        }

        pos = transform.Find("HonorAmount").GetComponent<TextMeshProUGUI>();

        pos.text = model.HonorPayout.ToString();
    }

    /// <summary>
    /// Gray marks the selected row and white every other row, so callers must reset the old row
    /// themselves.
    /// </summary>
    public void updateData(bool selected = false)
    {
        if (selected)
        {
            transform.Find("BG").GetComponent<Image>().color = Color.gray;
        }
        else
        {
            transform.Find("BG").GetComponent<Image>().color = Color.white;
        }
    }
}
