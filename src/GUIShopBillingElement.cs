/*
 * A store package of the shop's treasure (gems, or attack energy): what it gives, its bonus, and
 * its price as the store gives it (or its USD price while the store has not answered). It is paid
 * through the billing service; the click waits for the button's animation before going on
 * (GUIShopElement.click).
 */
using UnityEngine;
using TMPro;
using EvtaDor.IAP;

public class GUIShopBillingElement : GUIShopElement
{
	private TextMeshProUGUI _rewardText;
	private TextMeshProUGUI _bonusText;

	public override void init()
	{
		base.init();
		_rewardText = transform.Find("Content/Reward").GetComponent<TextMeshProUGUI>();
		_bonusText = transform.Find("Content/Bonus").GetComponent<TextMeshProUGUI>();
	}

	public override void updateData(IShopElementData info)
	{
		base.updateData(info);

		_rewardText.text = info.getReward().ToString();
		_rewardText.color = info.getRewardTextColor();

		int bonusPercentage = info.getBonusPercentage();
		_bonusText.text = bonusPercentage > 0 ? TextModel.findByNameAndReplaceLbs(TID.TID_DISCOUNT_BILLING_TEXT, "<current>", bonusPercentage.ToString()) : string.Empty;

		_costResourceImage.gameObject.SetActive(false);
		_costTextButton.text = getPriceText(info);
		paintWhite();
	}

	/// <summary>
	/// The store's price in the player's currency when the store knows the package, else its USD
	/// price.
	/// </summary>
	public static string getPriceText(IShopElementData info)
	{
		BillingShopModel model = info.getAsBillingShopModel();
		vg_IAPManagers.IAPProduct product = model != null ? SingletonMono<vg_IAPManagers>.Instance.getProductByID(model.BillingPackageID) : null;
		if (product != null && product.localizedPrice > 0)
		{
			return product.localizedPrice + " " + product.isoCurrencyCode;
		}
		return "$" + (int)info.getCost();
	}
}
