/*
 * The card shop (EDialogs.CardShopDialog, also the shop's "Cards" category). It sells the three chests of the player's league
 * (CardsShopModel of the league: each paid with gems or with magic dust) and the daily card offers:
 * CardsSaleSlots cards drawn by the league's quality probabilities among the units and spells the
 * player has unlocked, each with as many cards as the quality allows (ShopMaxAvailableCards*) at the
 * magic dust value of its quality (CardQualityModel.MagicDustRefund). The offers are drawn again when
 * CardsOfferExpireHours have passed; they are kept in SaveSys so that they last between sessions.
 * Clicking a chest opens it in the chest dialog, where it is paid; clicking an offer opens the buying
 * panel (GUIChestShopBuyingCards), which buys one or all of the offered cards (RemoveCards of the
 * dust, AddCards of the card).
 */
using System.Collections.Generic;
using EvtaDor.Quality;
using SimpleJSON;
using TMPro;
using UnityEngine;

public class GUIChestShop : GUIDialogContent
{
	/// <summary>
	/// The offers are stored under this key in SaveSys's Local mode, so they stay on the device
	/// between sessions.
	/// </summary>
	private const string OFFERS_SAVE_KEY = "CARD_SHOP_OFFERS";
	private const string OFFER_PREFAB_PATH = "gui/Dialogs/ShopDialog/CardOffer";

	/// <summary>
	/// One drawn offer. amount is the number of cards still for sale; each purchase lowers it, and
	/// an offer at zero stays in the list. magicDustCost is the price of a single card.
	/// </summary>
	private class CardOffer
	{
		public TID tid;
		public int amount;
		public int magicDustCost;
	}

	/// <summary>
	/// The three chest widgets Chest01 to Chest03. Slot i shows entry i of the league's chest list.
	/// </summary>
	private List<GUIChestShopChest> _chests;
	private Transform _offersList;
	private List<GUIChestShopCardOffer> _offerElements;
	private GUIChestShopBuyingCards _buyingCards;
	private TextMeshProUGUI _timerText;
	private TextMeshProUGUI _magicDustText;

	private List<CardOffer> _offers;
	/// <summary>
	/// Absolute expiry time, on the same clock as GlobalTimePlanner.nowSec and remainingTimeSec.
	/// </summary>
	private double _offersExpireSec;
	/// <summary>
	/// The league the offers were drawn for. A league change forces a new draw in updateData.
	/// </summary>
	private string _offersLeague;
	//---------------------------------------------------------------------
	protected override void init()
	{
		base.init();

		_chests = new List<GUIChestShopChest>();
		// For i from 0 to 2, the paths are Chests/Chest01, Chest02 and Chest03.
		for (int i = 0; i < 3; i++)
		{
			GUIChestShopChest chest = transform.Find("Chests/Chest0" + (i + 1)).GetComponent<GUIChestShopChest>();
			chest.init(this);
			_chests.Add(chest);
		}

		_offersList = transform.Find("Cards/List");
		_offerElements = new List<GUIChestShopCardOffer>();
		_timerText = transform.Find("Cards/Timer/Text").GetComponent<TextMeshProUGUI>();
		_magicDustText = transform.Find("MagicDust/Text").GetComponent<TextMeshProUGUI>();

		_buyingCards = transform.Find("BuyingCards").GetComponent<GUIChestShopBuyingCards>();
		_buyingCards.init(this);

		// The list has to exist before loadOffers, because loadOffers appends to it.
		_offers = new List<CardOffer>();
		loadOffers();
	}

	//---------------------------------------------------------------------
	protected override void updateData()
	{
		LeaguesModel league = Singleton<DataPersistent>.Instance.getMainPlayer().getLeagues().getCurrent();
		// A league without a CardsShopModel gets an empty list, so the loop below hides all three
		// chests.
		List<KeyValuePair<string, string>> chests = BaseModel<CardsShopModel>.FindByName(league.Name) != null
			? CardsShopModel.getChestByLeague(league.Name) : new List<KeyValuePair<string, string>>();
		for (int i = 0; i < _chests.Count; i++)
		{
			// A slot past the end of the list, or one without a ChestProbabilityModel, is hidden.
			ChestProbabilityModel chestModel = i < chests.Count ? ChestProbabilityModel.getChestProbability(chests[i].Key, league.Name) : null;
			_chests[i].gameObject.SetActive(chestModel != null);
			if (chestModel != null)
			{
				_chests[i].updataData(chestModel, chests[i].Value);
			}
		}

		// Offers are redrawn in three cases: none are held (never drawn, or the draw produced
		// none), the league has changed, or the expiry time has passed.
		if (_offers.Count == 0 || _offersLeague != league.Name || SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_offersExpireSec) <= 0)
		{
			drawOffers(league);
		}
		updateOffers();
		updateMagicDust();
	}

	//---------------------------------------------------------------------
	void Update()
	{
		// Update can run before init has found the widgets; until then it does nothing.
		if (_timerText == null)
		{
			return;
		}

		double remaining = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_offersExpireSec);
		// An expired draw triggers a full refresh, which redraws. The Count check keeps an empty
		// offer list from calling updateData on every frame; in that case only the timer is shown.
		if (remaining <= 0 && _offers.Count > 0)
		{
			updateData();
			return;
		}
		_timerText.text = TimeUtils.getTimeString(remaining);
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// Draws the day's offers: a quality per slot by the league's probabilities, then one of the
	/// player's unlocked cards of that quality that is not offered yet.
	/// </summary>
	private void drawOffers(LeaguesModel league)
	{
		_offers.Clear();
		CardsShopModel shopModel = BaseModel<CardsShopModel>.FindByName(league.Name);
		if (shopModel == null)
		{
			return;
		}

		// The quality index picked below selects from both arrays and is cast to EQuality, so the
		// two arrays have to keep the same order.
		float[] probabilities = new float[] { shopModel.CommonProb, shopModel.RareProb, shopModel.EpicProb, shopModel.LegendaryProb };
		int[] maxCards = new int[] { shopModel.ShopMaxAvailableCardsCommon, shopModel.ShopMaxAvailableCardsRare, shopModel.ShopMaxAvailableCardsEpic, shopModel.ShopMaxAvailableCardsLegendary };
		float total = 0;
		for (int i = 0; i < probabilities.Length; i++)
		{
			total += probabilities[i];
		}

		for (int slot = 0; slot < shopModel.CardsSaleSlots; slot++)
		{
			int quality = 0;
			// If every probability is zero, every slot uses quality 0.
			if (total > 0)
			{
				// Walks the cumulative weights. With weights 60, 30, 9, 1 (total 100) and a draw
				// of 75: 75 >= 60, so 15 remains and quality becomes 1; 15 < 30, so the result is
				// Rare. The loop stops at the last index, so any remainder lands on the last
				// quality.
				float draw = Random.Range(0f, total);
				while (quality < probabilities.Length - 1 && draw >= probabilities[quality])
				{
					draw -= probabilities[quality];
					quality++;
				}
			}

			CardQualityModel qualityModel = BaseModel<CardQualityModel>.FindByName(((EQuality)quality).ToString());
			if (qualityModel == null)
			{
				// A skipped slot leaves fewer offers than CardsSaleSlots.
				continue;
			}

			// Cards already offered are excluded, so one draw never lists the same card twice.
			List<ICommonModel> candidates = getUnlockedCards(qualityModel.ElementTier);
			if (candidates.Count == 0)
			{
				continue;
			}

			CardOffer offer = new CardOffer();
			// The integer Random.Range excludes its upper bound, so any candidate can be picked.
			offer.tid = candidates[Random.Range(0, candidates.Count)].getTID();
			// The floor of 1 keeps each offer at one card or more and one dust or more, even when
			// the model holds zero.
			offer.amount = Mathf.Max(1, maxCards[quality]);
			offer.magicDustCost = Mathf.Max(1, qualityModel.MagicDustRefund);
			_offers.Add(offer);
		}

		// Example: with 24 expiry hours the offers expire 86400 seconds after now.
		_offersExpireSec = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + shopModel.CardsOfferExpireHours * 3600.0;
		_offersLeague = league.Name;
		// Saving at once means a restart shows the same draw.
		saveOffers();
	}

	private List<ICommonModel> getUnlockedCards(int tier)
	{
		List<ICommonModel> cards = new List<ICommonModel>();
		ResearchInfo researchInfo = Singleton<DataPersistent>.Instance.getMainPlayer().getResearchInfo();
		int townHallLevel = Singleton<BuildingManager>.Instance.getMainBaseLevel();

		foreach (UnitModel unit in BaseModel<UnitModel>.getAllExcelRowsFirstLevel())
		{
			// A card counts as unlocked when it has a research level above zero or its town hall
			// requirement is met at the current main base level.
			if (unit.ShowInResearchLab && unit.ElementTier == tier && !isOffered(unit.TID)
				&& (researchInfo.getLevel(unit.TID) > 0 || unit.getTHLevel() <= townHallLevel))
			{
				cards.Add(unit);
			}
		}
		foreach (SpellModel spell in BaseModel<SpellModel>.getAllExcelRowsFirstLevel())
		{
			if (spell.ShowInResearchLab && spell.ElementTier == tier && !isOffered(spell.TID)
				&& (researchInfo.getLevel(spell.TID) > 0 || spell.getTHLevel() <= townHallLevel))
			{
				cards.Add(spell);
			}
		}
		return cards;
	}

	private bool isOffered(TID tid)
	{
		// Linear search over the current offers. It runs for every candidate card while the draw
		// fills _offers.
		for (int i = 0; i < _offers.Count; i++)
		{
			if (_offers[i].tid == tid)
			{
				return true;
			}
		}
		return false;
	}

	//---------------------------------------------------------------------
	private void updateOffers()
	{
		for (int i = 0; i < _offers.Count; i++)
		{
			// Elements are reused by index, and each one is re-initialised on every refresh.
			GUIChestShopCardOffer element = getOfferElement(i);
			element.gameObject.SetActive(true);
			element.init(this, getCardModel(_offers[i].tid), _offers[i].magicDustCost);
			element.updateData(_offers[i].amount);
		}
		// Elements beyond the current offer count stay in the list but are hidden.
		for (int i = _offers.Count; i < _offerElements.Count; i++)
		{
			_offerElements[i].gameObject.SetActive(false);
		}
	}

	private GUIChestShopCardOffer getOfferElement(int index)
	{
		// Elements are created only as needed, so the pool grows to the largest offer count seen.
		while (_offerElements.Count <= index)
		{
			GameObject obj = Instantiate(Resources.Load<GameObject>(OFFER_PREFAB_PATH));
			obj.transform.SetParent(_offersList);
			// The scale is reset to one after parenting.
			obj.transform.localScale = Vector3.one;
			obj.name = "CardOffer" + _offerElements.Count;
			_offerElements.Add(obj.GetComponent<GUIChestShopCardOffer>());
		}
		return _offerElements[index];
	}

	private static ICommonModel getCardModel(TID tid)
	{
		// Offers store only the TID, so the card's level-1 model is looked up by its kind.
		if (tid.isSpellTid())
		{
			return BaseModel<SpellModel>.getByTID(tid, 1);
		}
		return BaseModel<UnitModel>.getByTID(tid, 1);
	}

	/// <summary>
	/// Returns the first offer with a matching TID. Since a draw never repeats a TID, that is the
	/// only one.
	/// </summary>
	private CardOffer findOffer(ICommonModel cardItem)
	{
		for (int i = 0; i < _offers.Count; i++)
		{
			if (_offers[i].tid == cardItem.getTID())
			{
				return _offers[i];
			}
		}
		return null;
	}

	private void updateMagicDust()
	{
		_magicDustText.text = Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem().getCurrentCards(TID.TID_MAGIC_DUST).ToString();
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// The chest opens in the chest dialog, which asks for its price (gems or magic dust).
	/// </summary>
	public void clickInChest(GUIChestShopChest chest)
	{
		ChestProperties chestProperties = new ChestProperties();
		chestProperties.model = chest.getModel();
		chestProperties.chestSize = chest.getModel().ChestType;
		// Any get-by other than gems is treated as a magic dust purchase.
		chestProperties.getBy = chest.getChestGetBy() == EChestGetBy.BoughtGems ? EChestGetBy.BoughtGems : EChestGetBy.BoughtMagicDust;

		// The chest dialog gets its flag before it opens, and the chest screen is created only
		// after the dialog is open.
		GUIChestDialog chestDialog = SingletonMono<GUIManager>.Instance.getGUIDialogContent<GUIChestDialog>(GUIManager.EDialogs.ChestDialog);
		chestDialog.openChestNextUpdateData(false);
		SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.ChestDialog);
		chestDialog.createItemAndShowOpenChestScreen(chestProperties);
	}

	//---------------------------------------------------------------------
	public void clickInShopItem(GUIChestShopCardOffer offerElement)
	{
		_buyingCards.open();
		_buyingCards.updateData(offerElement.getAmount(), offerElement.getModel());
	}

	/// <summary>
	/// The magic dust one card of the offer costs (0 when the card is not offered).
	/// </summary>
	public int getMagicDustCost(ICommonModel cardItem)
	{
		CardOffer offer = findOffer(cardItem);
		return offer != null ? offer.magicDustCost : 0;
	}

	//---------------------------------------------------------------------
	public void buyOneCard(ICommonModel cardItem)
	{
		buyCards(cardItem, 1);
	}

	public void buyXCard(ICommonModel cardItem, int amount)
	{
		buyCards(cardItem, amount);
	}

	private void buyCards(ICommonModel cardItem, int amount)
	{
		CardOffer offer = findOffer(cardItem);
		if (offer == null || amount <= 0)
		{
			return;
		}
		// Requests are capped at what is left. Asking for 5 with 3 left buys 3; with 0 left the
		// sold-out message is shown.
		amount = Mathf.Min(amount, offer.amount);
		if (amount <= 0)
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_BUY_CARD_SOLD_OUT, Color.red);
			return;
		}

		ChestCardSystem cardSystem = Singleton<DataPersistent>.Instance.getMainPlayer().getChestCardSystem();
		// Example: 3 cards at 20 dust each cost 60. Nothing changes unless the whole amount is
		// affordable.
		int cost = offer.magicDustCost * amount;
		if (cardSystem.getCurrentCards(TID.TID_MAGIC_DUST) < cost)
		{
			SingletonMono<BothGUIManager>.Instance.showMessage(TID.TID_BUY_MISSING_MAGIC_DUST_HEADER, Color.red);
			return;
		}

		// Dust is removed, cards are added and the reduced amount is saved, all in this same call,
		// so the stored offer matches what was bought.
		cardSystem.removeCards(TID.TID_MAGIC_DUST, cost);
		cardSystem.addCards(cardItem.getTID(), amount);
		offer.amount -= amount;
		saveOffers();

		Locator.getEffectSys().playEffect("GUIButtonEffect");
		updateOffers();
		updateMagicDust();
		// When offers remain, the buying panel shows the new count; when the offer is sold out,
		// the panel closes after a delay.
		if (offer.amount > 0)
		{
			_buyingCards.updateData(offer.amount, cardItem);
		}
		else
		{
			_buyingCards.hideDelayed();
		}
	}

	//---------------------------------------------------------------------
	private void saveOffers()
	{
		JSONClass json = new JSONClass();
		// Expiry goes under "ct", the league under "l" and the offers array under "o". Each offer
		// stores the TID as an int ("t"), the amount ("n") and the cost ("c"), all as strings.
		json["ct"] = _offersExpireSec.ToString();
		json["l"] = _offersLeague ?? string.Empty;
		JSONArray array = new JSONArray();
		for (int i = 0; i < _offers.Count; i++)
		{
			JSONClass node = new JSONClass();
			node["t"] = ((int)_offers[i].tid).ToString();
			node["n"] = _offers[i].amount.ToString();
			node["c"] = _offers[i].magicDustCost.ToString();
			array.Add(node);
		}
		json["o"] = array;
		Singleton<SaveSys>.Instance.setString(OFFERS_SAVE_KEY, json.ToString(), SaveSys.Mode.Local);
	}

	private void loadOffers()
	{
		string saved = Singleton<SaveSys>.Instance.getString(OFFERS_SAVE_KEY, string.Empty, SaveSys.Mode.Local);
		// With nothing saved, _offers stays empty, and the first updateData draws new offers.
		if (string.IsNullOrEmpty(saved))
		{
			return;
		}

		JSONNode json = JSONNode.Parse(saved);
		if (json == null)
		{
			return;
		}
		// The expiry and league are restored as saved; if either is out of date, updateData
		// redraws.
		_offersExpireSec = json["ct"].AsDouble;
		_offersLeague = json["l"].Value;
		JSONArray array = json["o"].AsArray;
		for (int i = 0; array != null && i < array.Count; i++)
		{
			CardOffer offer = new CardOffer();
			// The TID is rebuilt from the integer written by saveOffers.
			offer.tid = (TID)array[i]["t"].AsInt;
			offer.amount = array[i]["n"].AsInt;
			offer.magicDustCost = array[i]["c"].AsInt;
			_offers.Add(offer);
		}
	}
}
