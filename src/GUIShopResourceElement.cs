using UnityEngine;
using UnityEngine.UI;
using TMPro;

/// <summary>
/// Element that represents an amount of a resource in the shop
/// </summary>
public class GUIShopResourceElement : GUIShopElement
{
	// UI Game Object
	private Image _rewardImage;         // Image of reward
	private TextMeshProUGUI _rewardText;        // Text that shows what you get

	/// <summary>
	/// Initialize all the GUI properties
	/// </summary>
	public override void init()
	{
		// Initialize the common GUI properties
		base.init();
		
		// Initialize the resource GUI properties
		_rewardImage = transform.Find ("Content/Reward/RewardImage").GetComponent<Image>();
		_rewardText = transform.Find ("Content/Reward").GetComponent<TextMeshProUGUI>();
	}
	
	/// <summary>
	/// Update the dataa that represents the resource
	/// </summary>
	/// <param name='info'>
	/// Info about the resource
	/// </param>
	public override void updateData(IShopElementData info)
	{
		// Update base class
		base.updateData(info);
		
		// Image of resource to reward
		_rewardImage.sprite = info.getResourceRewardImage();
		
		// Image of resource to buy
		_costResourceImage.sprite = info.getCostResourceImage();

		// Text of what I get
		int reward = info.getReward();
		_rewardText.text = reward.ToString();
		_rewardText.color = info.getRewardTextColor();

		// Text of coin button
		int gemCost = GlobalsModel.getGemsForResource(reward, info.getResourceReward() == EResource.STONES);
		_costTextButton.text = gemCost.ToString();

		// Update image
		_image.SetNativeSize();
		_image.rectTransform.sizeDelta *= 2.0f;
	}
}
