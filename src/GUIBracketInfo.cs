/*
 * Fills one league entry from a ShowdownModel row with its icon, localized bracket name and the
 * ShowdownCrownsRewardFirst and ShowdownGemsRewardFirst amounts. It greys the entry's background
 * when selected.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIBracketInfo : MonoBehaviour
{
	public void init(ShowdownModel model)
	{
		Image icon = base.transform.Find("Icon").GetComponent<Image>();
		icon.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(model.ExportName);
		TextMeshProUGUI label = base.transform.Find("Name").GetComponent<TextMeshProUGUI>();
		label.text = TextModel.findByNameAndReplaceLbs(model.BracketName);
		label = base.transform.Find("Resources/CrownsReward/Amount").GetComponent<TextMeshProUGUI>();
		// Concatenating with string.Empty turns the number into its text.
		label.text = string.Empty + model.ShowdownCrownsRewardFirst;
		label = base.transform.Find("GemsReward/Amount").GetComponent<TextMeshProUGUI>();
		label.text = string.Empty + model.ShowdownGemsRewardFirst;
	}

	public void updateData(bool selected = false)
	{
		Image background = base.transform.Find("BG").GetComponent<Image>();
		if (selected)
		{
			// Gray marks the selected entry, and any other call, including the default false,
			// restores white.
			background.color = Color.gray;
		}
		else
		{
			background.color = Color.white;
		}
	}
}
