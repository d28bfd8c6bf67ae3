/*
 * The shop dialog (EDialogs.ShopDialog): the articles of the category chosen on the shop's first
 * page (GUIShop.clickInCategory -> setCategory). Each article is an element of its kind (building,
 * resource, shield, energy, gem package, builder offer), named "<name> Shop". A click on an element
 * comes back here
 * (clickInShopElement):
 * - a building or trap is placed on the map (GUIManager.createBuilding) unless the town hall is too
 *   low or has all of them already, which is told with a message;
 * - a resource pack fills that share of the storage for gems (BuyResources);
 * - a shield is bought for gems after a confirmation (BuyShield) and extends the player's shield;
 * - the attack energy is filled for gems (EnergySystem.FinishNow);
 * - a store package goes to the billing service (GUIShop.startPurchase).
 * During the tutorial only the building the tutorial asks for can be chosen (setTutorialBuilding).
 */
using System.Collections.Generic;
using Prot2D.Game;
using UnityEngine;
using UnityEngine.UI;

public class GUIShopDialog : GUIDialogContent
{
	private const string ELEMENTS_PATH = "gui/Dialogs/ShopDialog/";

	private UIList _list;
	private ScrollRect _scroll;

	private string _category = GUIShop.TREASURE_CATEGORY;
	private List<GUIShopElement> _elements;

	private bool _tutorialBuilding;
	private TID _tutorialTID = TID.TID_NONE;
	private bool _scrollToBuilder;

	private ShieldModel _shieldToBuy;

	//---------------------------------------------------------------------
	protected override void init()
	{
		base.init();
		_list = transform.Find("Scroll/List").GetComponent<UIList>();
		_scroll = transform.Find("Scroll").GetComponent<ScrollRect>();
		_elements = new List<GUIShopElement>();
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The category the dialog shows the next time it opens (a BuildingClass or "Treasure").
	/// </summary>
	public void setCategory(string category)
	{
		_category = category;
	}

	//---------------------------------------------------------------------
	protected override void updateData()
	{
		clearElements();

		List<IShopElementData> datas = getShop().getElementsOfCategory(_category);
		GUIShopElement builderElement = null;
		for (int i = 0; i < datas.Count; i++)
		{
			GUIShopElement element = createElement(datas[i]);
			element.updateData(datas[i]);
			if (_tutorialBuilding && datas[i].getTID() != _tutorialTID)
			{
				element.GetComponent<UIButton>().interactable = false;
			}
			if (datas[i].getType() == ESHOP_TYPE_ELEMNT.BUILDER_OFFER && builderElement == null)
			{
				builderElement = element;
			}
			_elements.Add(element);
		}

		_list.Reposition(false);
		_list.resize(0, 0);

		if (_scrollToBuilder && builderElement != null)
		{
			_scroll.horizontalNormalizedPosition = datas.Count > 1 ? _elements.IndexOf(builderElement) / (float)(datas.Count - 1) : 0f;
		}
		else
		{
			_scroll.horizontalNormalizedPosition = 0f;
		}
		_scrollToBuilder = false;
	}

	//---------------------------------------------------------------------
	private GUIShopElement createElement(IShopElementData data)
	{
		string prefabName;
		switch (data.getType())
		{
			case ESHOP_TYPE_ELEMNT.RESOURCE:
				prefabName = "ResourceElement";
				break;
			case ESHOP_TYPE_ELEMNT.SHIELD:
				prefabName = "ShieldElement";
				break;
			case ESHOP_TYPE_ELEMNT.ENERGY:
				prefabName = "EnergyElement";
				break;
			case ESHOP_TYPE_ELEMNT.BILLING:
				prefabName = "BillingElement";
				break;
			case ESHOP_TYPE_ELEMNT.BUILDER_OFFER:
				prefabName = "BuilderOfferElement";
				break;
			default:
				prefabName = "BuildingElement";
				break;
		}

		GameObject obj = Instantiate(Resources.Load<GameObject>(ELEMENTS_PATH + prefabName));
		obj.name = data.getName() + " Shop";

		// the element wakes (and finds its parts) while its object is still a live root: the
		// dialog is not active yet while it fills
		GUIShopElement element = getElementComponent(obj, data.getType());
		UIButton button = obj.GetComponent<UIButton>();
		button.onClick.RemoveAllListeners();
		button.onClick.AddListener(element.click);

		obj.transform.SetParent(_list.transform);
		obj.transform.localScale = Vector3.one;
		return element;
	}

	private static GUIShopElement getElementComponent(GameObject obj, ESHOP_TYPE_ELEMNT type)
	{
		switch (type)
		{
			case ESHOP_TYPE_ELEMNT.RESOURCE:
				return obj.GetComponent<GUIShopResourceElement>();
			case ESHOP_TYPE_ELEMNT.SHIELD:
				return obj.GetComponent<GUIShopShieldElement>();
			case ESHOP_TYPE_ELEMNT.ENERGY:
				return obj.GetComponent<GUIShopEnergyElement>();
			case ESHOP_TYPE_ELEMNT.BILLING:
				return obj.GetComponent<GUIShopBillingElement>();
			case ESHOP_TYPE_ELEMNT.BUILDER_OFFER:
				return obj.GetComponent<GUIShopBuilderOfferElement>();
			default:
				return obj.GetComponent<GUIShopBuildingElement>();
		}
	}

	private void clearElements()
	{
		for (int i = 0; i < _elements.Count; i++)
		{
			_elements[i].transform.SetParent(null);
			Destroy(_elements[i].gameObject);
		}
		_elements.Clear();
	}

	private GUIShop getShop()
	{
		return SingletonMono<GUIManager>.Instance.getGUIDialogContent<GUIShop>(GUIManager.EDialogs.Shop);
	}

	//---------------------------------------------------------------------
	public void clickInShopElement(GUIShopElement element, IShopElementData data, bool block)
	{
		if (_tutorialBuilding && data.getTID() != _tutorialTID)
		{
			return;
		}

		switch (data.getType())
		{
			case ESHOP_TYPE_ELEMNT.BUILDING:
			case ESHOP_TYPE_ELEMNT.TRAP:
				clickInBuilding(data, block);
				break;
			case ESHOP_TYPE_ELEMNT.RESOURCE:
				buyResource(data);
				break;
			case ESHOP_TYPE_ELEMNT.SHIELD:
				askToBuyShield((ShieldModel)data.getCommonModel());
				break;
			case ESHOP_TYPE_ELEMNT.ENERGY:
				refillEnergy(data);
				break;
			default:
				getShop().startPurchase(data.getAsBillingShopModel().Name);
				break;
		}
	}

	//---------------------------------------------------------------------
	private void clickInBuilding(IShopElementData data, bool block)
	{
		ICommonModel model = data.getCommonModel();
		GUIShop shop = getShop();

		if (block || !shop.checkLevel(model) || !shop.checkAmount(model))
		{
			if (!shop.checkLevel(model))
			{
				SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL_TO_UNLOCK, Color.red, "<level>", model.getTHLevel().ToString());
			}
			else
			{
				int nextTownHall = Requirements.Instance.getNextTownHallLevelforBuildMore(model);
				if (nextTownHall > 0)
				{
					SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_UPGRADE_TOWN_HALL_TO_LEVEL_TO_BUILD_MORE, Color.red, "<level>", nextTownHall.ToString());
				}
				else
				{
					SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_YOU_HAVE_MAXIMUM_NUMBER_BUILDING, Color.red);
				}
			}
			return;
		}

		SingletonMono<GUIManager>.Instance.hideAllDialogs(false);
		SingletonMono<GUIManager>.Instance.createBuilding(model);
	}

	//---------------------------------------------------------------------
	private void buyResource(IShopElementData data)
	{
		int amount = data.getReward();
		EResource resource = data.getResourceReward();
		if (amount <= 0)
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_STORAGE_FULL, Color.red);
			return;
		}

		int gems = GlobalsModel.getGemsForResource(amount, resource == EResource.STONES);
		if (SingletonMono<GUIManager>.Instance.spendGems(gems))
		{
			ResourceManager resourceManager = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager();
			resourceManager.modifyCurrentValue(resource, amount);
			Client.sendCmd(CMD.BuyResources, resourceManager, ResourceManager.EResourceToTID(resource).ToStringAsInt(), amount.ToString());
			updateData();
		}
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// Fills the attack energy for the gems of finishing its recharge now (EnergySystem.FinishNow,
	/// which sends FinishNowEnergy).
	/// </summary>
	private void refillEnergy(IShopElementData data)
	{
		if (data.getReward() <= 0)
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_NOTIFICATION_ENERGY_FULL, Color.red);
			return;
		}

		if (SingletonMono<GUIManager>.Instance.spendGems((int)data.getCost()))
		{
			Singleton<DataPersistent>.Instance.getMainPlayer().getEnergySystem().FinishNow();
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_TEXT_FINISH_NOW_ENERGY, Color.white);
			updateData();
		}
	}

	//---------------------------------------------------------------------
	private void askToBuyShield(ShieldModel shield)
	{
		_shieldToBuy = shield;

		GUIConfirmationDialogInfo info = new GUIConfirmationDialogInfo();
		info.oneButton = true;
		info.headerText = TID.TID_BUY_SHIELD_TEXT_HEADER;
		info.mainText = TID.TID_BUY_SHIELD_TEXT;
		info.mainTextParameters.Add(new KeyValuePair<string, string>("<time>", TimeUtils.getTimeString(shield.getDuration())));
		info.acceptMethod = buyShield;
		info.buttonAmountMethod = getShieldCost;
		SingletonMono<BothGUIManager>.Instance.showConfirmationDialog(info);
	}

	private int getShieldCost()
	{
		return _shieldToBuy != null ? _shieldToBuy.getCost() : 0;
	}

	/// <summary>
	/// The shield's time adds to a shield still running, or starts now.
	/// </summary>
	private void buyShield()
	{
		ShieldModel shield = _shieldToBuy;
		_shieldToBuy = null;
		if (shield == null)
		{
			return;
		}

		if (SingletonMono<GUIManager>.Instance.spendGems(shield.getCost()))
		{
			PlayerInfo playerInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getPlayerInfo();
			int now = SingletonMono<GlobalTimePlanner>.Instance.nowSecAsInt();
			int start = Mathf.Max(now, playerInfo.getShieldCT());
			playerInfo.setShieldCT(start + (int)shield.getDuration());
			Client.sendCmd(CMD.BuyShield, playerInfo, ((int)shield.getDuration()).ToString(), shield.getCost().ToString());
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_MESSAGE_ADD_SHIELD, Color.white);
			SingletonMono<GUIManager>.Instance.hideAllDialogs(false);
		}
	}

	//---------------------------------------------------------------------
	public void setTutorialBuilding(bool tutorialBuilding, TID tid)
	{
		_tutorialBuilding = tutorialBuilding;
		_tutorialTID = tutorialBuilding ? tid : TID.TID_NONE;
	}

	/// <summary>
	/// The next time the dialog opens on the treasure it scrolls to the builder offer.
	/// </summary>
	public void ScrollToBuilder()
	{
		_scrollToBuilder = true;
		_category = GUIShop.TREASURE_CATEGORY;
	}

	//---------------------------------------------------------------------
	public override void onDisable()
	{
		base.onDisable();
		clearElements();
	}
}
