/*
 * Shows the result of the current entry of an attack order. The panel hides itself when that entry
 * has not attacked; otherwise it lights one star image per earned star and shows the destroyed
 * percentage.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIShowdownBattleResults : MonoBehaviour
{
    public TextMeshProUGUI DestroyedText;
    public Transform Stars;


    public void Refresh(ShowdownPlayerAttackOrder order)
    {
        var playerSummary = order.Current;
        if (!playerSummary.Attacked)
        {
            gameObject.SetActive(false);
            return;
        }
        gameObject.SetActive(true);

        var stars = playerSummary.Stars;
        int childCount = Stars.childCount;
        // With 2 stars and 3 star children, images 0 and 1 are enabled and image 2 is disabled.
        for (int i = 0; i < childCount; i++)
        {
            Transform star = Stars.GetChild(i);
            var active = i < stars;
            star.GetChild(0).GetComponent<Image>().enabled = active;
        }

        DestroyedText.text = playerSummary.Destroyed.ToString() + "%";
    }
}
