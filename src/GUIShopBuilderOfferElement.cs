/*
 * The builder offer of the shop's treasure: a store package that adds a builder (and the gems it
 * holds). It shows how many builders the player has of the most allowed, and its price; with all
 * builders bought it is greyed and blocked. Like the other store packages it is paid through the
 * billing service.
 */
using UnityEngine;
using TMPro;

public class GUIShopBuilderOfferElement : GUIShopElement
{
	private TextMeshProUGUI _buildersText;
	private TextMeshProUGUI _descriptionText;

	public override void init()
	{
		base.init();
		_buildersText = transform.Find("Content/Builders").GetComponent<TextMeshProUGUI>();
		_descriptionText = transform.Find("Content/Description").GetComponent<TextMeshProUGUI>();
	}

	public override void updateData(IShopElementData info)
	{
		base.updateData(info);

		int builders = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(EResource.BUILDER);
		int maxBuilders = BaseModel<GlobalsModel>.FindByName("MAX_BUILDERS").NumberValue;
		_buildersText.text = builders + "/" + maxBuilders;
		_descriptionText.text = info.getDescription();

		_costResourceImage.gameObject.SetActive(false);
		_costTextButton.text = GUIShopBillingElement.getPriceText(info);

		if (builders >= maxBuilders)
		{
			paintGray();
			_block = true;
			GetComponent<UIButton>().interactable = false;
		}
		else
		{
			paintWhite();
		}
	}
}
