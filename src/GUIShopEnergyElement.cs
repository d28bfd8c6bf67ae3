using UnityEngine;
using TMPro;

/// <summary>
/// Element that represents an energy offer in the shop
/// </summary>
public class GUIShopEnergyElement : GUIShopElement
{
	// UI Game Object
	private TextMeshProUGUI _rewardText;        // Text that shows what you get
	private TextMeshProUGUI _bonusText;			// Text that show the bonus

	/// <summary>
	/// Initialize all the GUI properties
	/// </summary>
	public override void init()
	{
		base.init();

		// Initialize the resource GUI properties
		_rewardText = transform.Find ("Content/Reward").GetComponent<TextMeshProUGUI>();
		_bonusText = transform.Find ("Content/Bonus").GetComponent<TextMeshProUGUI>();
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
		
		// Image of resource to buy
		_costResourceImage.sprite = info.getCostResourceImage();
		 
		// Text of what I get
		string description = info.getDescription();
		_rewardText.text = description;
		_rewardText.color = info.getRewardTextColor();
		
		int bonusPercentage = info.getBonusPercentage();
		if(bonusPercentage > 0)
		{
			_bonusText.text = TextModel.findByNameAndReplaceLbs(TID.TID_DISCOUNT_BILLING_TEXT, "<current>", bonusPercentage.ToString());
		}
		else
		{
			_bonusText.text = string.Empty;
		}

		// Text of coin button
		int coinCost = (int)info.getCost();
		_costTextButton.text = coinCost.ToString();
	}
}
