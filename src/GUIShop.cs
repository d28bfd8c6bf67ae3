/*
 * The shop's first page (EDialogs.Shop): one button per category ("<category>Category"). The
 * building categories are the BuildingClass values of the buildings a town hall can have (traps go
 * with "Defense"); "Treasure" holds the resource packs, the shields and the store packages (gems,
 * attack energy, builders) and the refill of the attack energy. Clicking a category opens the shop dialog (GUIShopDialog) on it;
 * "Cards" opens the card shop (GUIChestShop). Each building category shows how many buildings could still be built.
 * The tutorial allows only some categories (allowAllCategories / allowSomeCategories).
 * The shop also answers what its elements ask (checkResource, checkAmount, checkLevel, the amounts),
 * owns the special offers (ShopOffers), the gem bar (GemSystem) and the store purchases: startPurchase
 * asks the billing service for a package; purchaseFinish (IAPHandler) gives what was bought when the
 * store answers paid, and shows the purchase error otherwise.
 */
using System.Collections.Generic;
using EvtaDor.IAP;
using Prot2D.Game;
using TMPro;
using UnityEngine;

public class GUIShop : GUIDialogContent
{
	public const string TREASURE_CATEGORY = "Treasure";
	public const string CARDS_CATEGORY = "Cards";
	public const string TRAP_CATEGORY = "Defense";

	private Transform _categoriesParent;
	private List<string> _categories;
	private Dictionary<string, UIButton> _categoryButtons;
	private Dictionary<string, TextMeshProUGUI> _categoryBadges;

	private bool _allCategoriesAllowed = true;
	private HashSet<string> _allowedCategories;

	private ShopOffers _shopOffers;
	private GemSystem _gemSystem;
	private IAPHandler _iapHandler;
	private BillingShopModel _purchasing;

	//---------------------------------------------------------------------
	protected override void init()
	{
		base.init();

		_categoriesParent = transform.Find("Categories");
		_categories = getCategories();
		_categoryButtons = new Dictionary<string, UIButton>();
		_categoryBadges = new Dictionary<string, TextMeshProUGUI>();
		_allowedCategories = new HashSet<string>();

		for (int i = 0; i < _categories.Count; i++)
		{
			string category = _categories[i];
			Transform button = _categoriesParent.Find(category + "Category");
			if (button == null)
			{
				GameObject obj = new GameObject(category + "Category");
				obj.transform.SetParent(_categoriesParent);
				obj.transform.localScale = Vector3.one;
				button = obj.transform;
			}

			UIButton uiButton = button.GetComponent<UIButton>();
			if (uiButton == null)
			{
				uiButton = button.gameObject.AddComponent<UIButton>();
			}
			uiButton.onClick.RemoveAllListeners();
			uiButton.onClick.AddListener(() => clickInCategory(category));
			_categoryButtons.Add(category, uiButton);

			Transform badge = button.Find("NotificationBadge/Text");
			if (badge != null)
			{
				_categoryBadges.Add(category, badge.GetComponent<TextMeshProUGUI>());
			}
		}

		IAPHandler[] handlers = GetComponentsInChildren<IAPHandler>();
		if (handlers.Length > 0)
		{
			_iapHandler = handlers[0];
		}
		else
		{
			GameObject handlerObject = new GameObject("IAPHandler");
			handlerObject.transform.SetParent(transform, false);
			_iapHandler = handlerObject.AddComponent<IAPHandler>();
		}
		_iapHandler._shop = this;
		_iapHandler.init();

		getShopOffers();
		// the gem bar needs its table (gem_bar_system); without it the shop sells without the bar
		GemBarSystemModel[] gemBar = BaseModel<GemBarSystemModel>.getAllExcelRows();
		if (gemBar != null && gemBar.Length > 0)
		{
			_gemSystem = new GemSystem(this);
		}
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The building classes of the buildings a town hall of the last level may have, then the
	/// treasure and the cards.
	/// </summary>
	private List<string> getCategories()
	{
		List<string> categories = new List<string>();
		foreach (BuildingModel building in BaseModel<BuildingModel>.getAllExcelRowsFirstLevel())
		{
			if (isSoldInShop(building) && !string.IsNullOrEmpty(building.BuildingClass) && !categories.Contains(building.BuildingClass))
			{
				categories.Add(building.BuildingClass);
			}
		}
		if (!categories.Contains(TRAP_CATEGORY))
		{
			foreach (TrapModel trap in getTrapsFirstLevel())
			{
				if (trap.AvailableInShop)
				{
					categories.Add(TRAP_CATEGORY);
					break;
				}
			}
		}
		categories.Add(TREASURE_CATEGORY);
		categories.Add(CARDS_CATEGORY);
		return categories;
	}

	/// <summary>
	/// Buildings the player places from the shop: not the town hall, the builder's hut (it comes with
	/// the builders), the gem collector (the gem bar builds it) or the bandit camps' buildings, and
	/// only those some town hall level allows.
	/// </summary>
	private bool isSoldInShop(BuildingModel building)
	{
		TID tid = building.TID;
		if (tid == TID.TID_BUILDING_TOWN_HALL || tid == TID.TID_BUILDING_WORKER || tid == TID.TID_BUILDING_GEM_COLLECTOR)
		{
			return false;
		}
		if (tid.ToString().ToLower().Contains("pve"))
		{
			return false;
		}

		BuildingModel townHall = BaseModel<BuildingModel>.getByTID(TID.TID_BUILDING_TOWN_HALL, 1);
		int lastTownHallLevel = townHall != null ? townHall.getLastLevel().getLevel() : 1;
		return Requirements.Instance.getMaxAmountOfBuildingByTownHallLevel(building, lastTownHallLevel) > 0;
	}

	//---------------------------------------------------------------------
	protected override void updateData()
	{
		foreach (KeyValuePair<string, UIButton> pair in _categoryButtons)
		{
			pair.Value.interactable = isCategoryAllowed(pair.Key);
		}
		updateNumberBuildingNotBuilt();
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The articles of a category, in the order the shop dialog shows them.
	/// </summary>
	public List<IShopElementData> getElementsOfCategory(string category)
	{
		List<IShopElementData> elements = new List<IShopElementData>();

		if (category == TREASURE_CATEGORY)
		{
			addTreasureElements(elements);
			return elements;
		}
		if (category == CARDS_CATEGORY)
		{
			return elements;
		}

		foreach (BuildingModel building in BaseModel<BuildingModel>.getAllExcelRowsFirstLevel())
		{
			if (building.BuildingClass == category && isSoldInShop(building))
			{
				elements.Add(new ShopElementData(ESHOP_TYPE_ELEMNT.BUILDING, building));
			}
		}
		if (category == TRAP_CATEGORY)
		{
			foreach (TrapModel trap in getTrapsFirstLevel())
			{
				ShopElementData data = new ShopElementData(ESHOP_TYPE_ELEMNT.TRAP, trap);
				if (data.needShow())
				{
					elements.Add(data);
				}
			}
		}
		return elements;
	}

	private void addTreasureElements(List<IShopElementData> elements)
	{
		List<IShopElementData> packages = new List<IShopElementData>();
		BillingShopModel[] billing = BaseModel<BillingShopModel>.getAllExcelRows();
		for (int i = 0; billing != null && i < billing.Length; i++)
		{
			ShopElementData data = new ShopElementData(getBillingType(billing[i]), billing[i]);
			if (data.needShow())
			{
				packages.Add(data);
			}
		}
		packages.Sort(orderByPriority);
		elements.AddRange(packages);

		elements.Add(new ShopElementData());

		ResourceShopModel[] resources = BaseModel<ResourceShopModel>.getAllExcelRows();
		for (int i = 0; resources != null && i < resources.Length; i++)
		{
			elements.Add(new ShopElementData(ESHOP_TYPE_ELEMNT.RESOURCE, resources[i]));
		}

		ShieldModel[] shields = BaseModel<ShieldModel>.getAllExcelRows();
		for (int i = 0; shields != null && i < shields.Length; i++)
		{
			ShopElementData data = new ShopElementData(ESHOP_TYPE_ELEMNT.SHIELD, shields[i]);
			if (data.needShow())
			{
				elements.Add(data);
			}
		}
	}

	private static TrapModel[] getTrapsFirstLevel()
	{
		return BaseModel<TrapModel>.getAllExcelRows() != null ? BaseModel<TrapModel>.getAllExcelRowsFirstLevel() : new TrapModel[0];
	}

	private static ESHOP_TYPE_ELEMNT getBillingType(BillingShopModel model)
	{
		return isBuilderPackage(model) ? ESHOP_TYPE_ELEMNT.BUILDER_OFFER : ESHOP_TYPE_ELEMNT.BILLING;
	}

	private static bool isBuilderPackage(BillingShopModel model)
	{
		return model.Name != null && model.Name.Contains("BUILDER");
	}

	/// <summary>
	/// Higher priority first.
	/// </summary>
	private int orderByPriority(IShopElementData a, IShopElementData b)
	{
		return b.getPriority().CompareTo(a.getPriority());
	}

	//---------------------------------------------------------------------
	public void clickInCategory(string category)
	{
		if (!isCategoryAllowed(category))
		{
			return;
		}

		if (category == CARDS_CATEGORY)
		{
			SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.CardShopDialog);
			return;
		}

		GUIShopDialog shopDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent<GUIShopDialog>(GUIManager.EDialogs.ShopDialog);
		shopDialog.setCategory(category);
		SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ShopDialog);
	}

	public void allowAllCategories(bool allow)
	{
		_allCategoriesAllowed = allow;
		_allowedCategories.Clear();
		updateCategoryButtons();
	}

	public void allowSomeCategories(string category)
	{
		_allowedCategories.Add(category);
		updateCategoryButtons();
	}

	private bool isCategoryAllowed(string category)
	{
		return _allCategoriesAllowed || _allowedCategories.Contains(category);
	}

	private void updateCategoryButtons()
	{
		if (_categoryButtons == null)
		{
			return;
		}
		foreach (KeyValuePair<string, UIButton> pair in _categoryButtons)
		{
			pair.Value.interactable = isCategoryAllowed(pair.Key);
		}
	}

	//---------------------------------------------------------------------
	public bool checkResource(EResource resource, int amount)
	{
		if (resource == EResource.SIZE)
		{
			return true;
		}
		return Requirements.Instance.haveEnoughResource(resource, amount);
	}

	/// <summary>
	/// Whether one more of this building fits the town hall's limit.
	/// </summary>
	public bool checkAmount(ICommonModel model)
	{
		return Requirements.Instance.haveEnoughBuildingAmount(model);
	}

	/// <summary>
	/// Whether the town hall is high enough for the first level of the building.
	/// </summary>
	public bool checkLevel(ICommonModel model)
	{
		return Requirements.Instance.haveEnoughBuildingLevel(model, TID.TID_BUILDING_TOWN_HALL, true);
	}

	public int getCurrentAmount(TID tid)
	{
		return Singleton<BuildingManager>.Instance.getAmountBuilt(tid);
	}

	public int getMaxAmount(ICommonModel model)
	{
		return Requirements.Instance.getMaxAmountOfBuilding(model);
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// Writes on each building category's badge how many more of its buildings the town hall
	/// allows (hidden at 0); the treasure badge shows when the gem bar has something to collect.
	/// </summary>
	public void updateNumberBuildingNotBuilt()
	{
		if (_categoryBadges == null || Singleton<DataPersistent>.Instance.getMainPlayer() == null)
		{
			return;
		}

		foreach (KeyValuePair<string, TextMeshProUGUI> pair in _categoryBadges)
		{
			int notBuilt = 0;
			if (pair.Key == TREASURE_CATEGORY)
			{
				notBuilt = _gemSystem != null && _gemSystem.hasSomethingToCollect() ? 1 : 0;
			}
			else if (pair.Key != CARDS_CATEGORY)
			{
				List<IShopElementData> elements = getElementsOfCategory(pair.Key);
				for (int i = 0; i < elements.Count; i++)
				{
					ICommonModel model = elements[i].getCommonModel();
					if (checkLevel(model))
					{
						notBuilt += Mathf.Max(0, getMaxAmount(model) - getCurrentAmount(model.getTID()));
					}
				}
			}

			pair.Value.text = notBuilt.ToString();
			pair.Value.transform.parent.gameObject.SetActive(notBuilt > 0);
		}
	}

	//---------------------------------------------------------------------
	public ShopOffers getShopOffers()
	{
		if (_shopOffers == null)
		{
			_shopOffers = new ShopOffers(this);
		}
		return _shopOffers;
	}

	public GemSystem getGemSystem()
	{
		return _gemSystem;
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// Asks the billing service for the package with that name (or store id). The answer comes
	/// through the IAPHandler to purchaseFinish.
	/// </summary>
	public void startPurchase(string name)
	{
		BillingShopModel model = BillingShopModel.FindByName(name, true);
		if (model == null)
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_PURCHASE_ERROR, Color.red);
			return;
		}

		_purchasing = model;
		SingletonMono<vg_IAPManagers>.Instance.buyProductID(model.BillingPackageID);
	}

	//---------------------------------------------------------------------
	public void purchaseFinish(bool paid, vg_IAPManagers.IAPProduct product)
	{
		BillingShopModel model = _purchasing;
		_purchasing = null;

		if (!paid || model == null)
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_PURCHASE_ERROR, Color.red);
			return;
		}

		Player player = Singleton<DataPersistent>.Instance.getMainPlayer();
		ResourceManager resourceManager = player.getResourceManager();

		if (model.Diamonds > 0)
		{
			resourceManager.modifyCurrentValue(EResource.GEMS, model.Diamonds);
			if (_gemSystem != null)
			{
				_gemSystem.addGemPurchase(model.Diamonds);
			}
		}
		if (model.AttackEnergyCapacity > 0)
		{
			player.getEnergySystem().increaseCapacity(model.AttackEnergyCapacity);
		}
		if (model.AttackEnergy > 0)
		{
			resourceManager.modifyCurrentValue(EResource.ENERGY, model.AttackEnergy);
		}
		if (isBuilderPackage(model))
		{
			player.getWorkerManager().BuilderPurchased();
			Client.sendCmd(CMD.BuyBuilder, resourceManager, model.Name);
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_BUILDER_BOUGHT, Color.white);
		}

		TID tid = ParseUtils.parseEnum<TID>(model.Name, TID.TID_NONE);
		ShopOffers offers = getShopOffers();
		offers.setLastPurchase(tid);
		if (offers.thereAreOfferShowing() && ShopOffers.TID_OFFER_SHOWING == tid)
		{
			offers.finishCurrentOffer();
		}

		SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_PURCHASE_SUCCESSFUL, Color.white);
		updateNumberBuildingNotBuilt();
	}
}
