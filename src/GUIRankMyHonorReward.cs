/*
 * The reward of one honor goal in the "my honor" tab of the rank dialog: the badge the player wears
 * from that goal on (the goal's level badge) or, for the goals that pay gems, the gem amount. A goal
 * the player has not reached yet shows its reward darkened.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class GUIRankMyHonorReward : MonoBehaviour
{
	private GUIRankMyHonorElement _parent;

	private Image _badgeImage;
	private GameObject _gemsObj;
	private TextMeshProUGUI _gemsText;
	private TextMeshProUGUI _rewardText;

	public void init(GUIRankMyHonorElement parent)
	{
		_parent = parent;
		_badgeImage = transform.Find("Badge").GetComponent<Image>();
		_gemsObj = transform.Find("Gems").gameObject;
		_gemsText = transform.Find("Gems/Text").GetComponent<TextMeshProUGUI>();
		_rewardText = transform.Find("RewardText").GetComponent<TextMeshProUGUI>();
	}

	public void updateData(HonorModel model, bool isLocked)
	{
		if (model.IsGemsType)
		{
			_badgeImage.gameObject.SetActive(false);
			_gemsObj.SetActive(true);
			_gemsText.text = model.GemsAmount.ToString();
		}
		else
		{
			_gemsObj.SetActive(false);
			_badgeImage.gameObject.SetActive(true);
			_badgeImage.sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(model.LevelBadgeExportName);
		}

		_rewardText.text = string.IsNullOrEmpty(model.RewardName) ? string.Empty : TextModel.findByNameAndReplaceLbs(model.RewardName);

		if (model.IsGemsType)
		{
			_gemsText.color = isLocked ? Color.gray : Color.white;
		}
		else
		{
			Color tint = isLocked ? model.getColor() * 0.5f : model.getColor();
			tint.a = 1f;
			_badgeImage.color = tint;
		}
	}
}
