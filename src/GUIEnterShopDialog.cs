/*
 * The dialog shown when the player has not enough gems for what was asked (EDialogs.EnterShopDialog,
 * opened by NotEnoughtGemsOpenShop, the building manager and the attack checks). It says how many
 * gems the player has and offers to go to the shop's treasure, where the gems are sold; closing it
 * just goes back.
 */
using UnityEngine;
using TMPro;

public class GUIEnterShopDialog : GUIDialogContent
{
	private TextMeshProUGUI _mainText;
	private TextMeshProUGUI _gemsText;

	protected override void init()
	{
		base.init();
		_mainText = transform.Find("MainText").GetComponent<TextMeshProUGUI>();
		_gemsText = transform.Find("Gems/Text").GetComponent<TextMeshProUGUI>();

		UIButton goToShopButton = transform.Find("GoToShopButton").GetComponent<UIButton>();
		goToShopButton.onClick.RemoveAllListeners();
		goToShopButton.onClick.AddListener(clickInGoToShop);
	}

	protected override void updateData()
	{
		_mainText.text = TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_NOT_ENOUGHT_GEMS);
		_gemsText.text = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.GEMS).ToString();
	}

	/// <summary>
	/// Opens the shop on its treasure (the gem packages) in place of this dialog.
	/// </summary>
	public void clickInGoToShop()
	{
		SingletonMono<GUIManager>.Instance.showShop(GUIShop.TREASURE_CATEGORY);
	}
}
