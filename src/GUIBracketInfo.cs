using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIBracketInfo : MonoBehaviour
{
	public void init(ShowdownModel model)
	{
		Image component = base.transform.Find("Icon").GetComponent<Image>();
		component.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(model.ExportName);
		TextMeshProUGUI component2 = base.transform.Find("Name").GetComponent<TextMeshProUGUI>();
		component2.text = TextModel.findByNameAndReplaceLbs(model.BracketName);
		component2 = base.transform.Find("Resources/CrownsReward/Amount").GetComponent<TextMeshProUGUI>();
		component2.text = string.Empty + model.ShowdownCrownsRewardFirst;
		component2 = base.transform.Find("GemsReward/Amount").GetComponent<TextMeshProUGUI>();
		component2.text = string.Empty + model.ShowdownGemsRewardFirst;
	}

	public void updateData(bool selected = false)
	{
		Image component = base.transform.Find("BG").GetComponent<Image>();
		if (selected)
		{
			component.color = Color.gray;
		}
		else
		{
			component.color = Color.white;
		}
	}
}
