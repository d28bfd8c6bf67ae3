/*
 * Fills one payout row with its rank range and honor amount, and tints its background to mark the
 * selected row.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIClanHonorPayoutInfo : MonoBehaviour
{
    public void init(HonorPayoutModel model)
    {
        TextMeshProUGUI text = transform.Find("Pos").GetComponent<TextMeshProUGUI>();
        int from = model.RankFrom;
        int to = model.RankTo;
        // A single-rank row shows "1"; a range such as 4 to 10 shows "4-10".
        if (from == to) text.text = from.ToString();
        else text.text = from + "-" + to;

        text = transform.Find("HonorAmount").GetComponent<TextMeshProUGUI>();
        text.text = model.ClanHonorPayout.ToString();
    }

    public void updateData(bool selected = false)
    {
        // Gray marks the row for the current rank; white restores the others.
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
