/*
 * One article of the shop (IShopElementData), made by GUIShop from the model it sells: a building or
 * trap (its first level: build cost, time and experience), a resource pack (ResourceShopModel: a
 * share of the storage capacity, bought with gems), a shield (ShieldModel, bought with gems), the
 * refill of the attack energy (bought with gems at the price of finishing its recharge now), or a
 * store package (BillingShopModel: gems, attack energy or a builder, paid through the billing
 * service at its USD price).
 */
using UnityEngine;

/// <summary>
/// An article keeps only the references its constructor filled. The model constructor sets _model
/// and, through as-casts, _resourceModel or _shieldModel. The billing constructor sets only
/// _billingModel, and the empty one sets neither. Most getters switch on _type to pick which
/// reference to read, so each type must come with the constructor that fills the reference its
/// cases use.
/// </summary>
public class ShopElementData : IShopElementData
{
	private ESHOP_TYPE_ELEMNT _type;
	private ICommonModel _model;
	private ResourceShopModel _resourceModel;
	private ShieldModel _shieldModel;
	private BillingShopModel _billingModel;

	//---------------------------------------------------------------------
	public ShopElementData(ESHOP_TYPE_ELEMNT type, ICommonModel model)
	{
		_type = type;
		_model = model;
		// Each as-cast gives null when the model is of another kind, so for a building or trap
		// both of these stay null and only _model is read.
		_resourceModel = model as ResourceShopModel;
		_shieldModel = model as ShieldModel;
	}

	public ShopElementData(ESHOP_TYPE_ELEMNT type, BillingShopModel billingModel)
	{
		_type = type;
		_billingModel = billingModel;
	}

	/// <summary>
	/// The refill of the attack energy.
	/// </summary>
	public ShopElementData()
	{
		_type = ESHOP_TYPE_ELEMNT.ENERGY;
	}

	//---------------------------------------------------------------------
	public ESHOP_TYPE_ELEMNT getType()
	{
		return _type;
	}

	public ICommonModel getCommonModel()
	{
		return _model;
	}

	public TID getTID()
	{
		// The billing check runs before the type check, so a store package takes its TID from its
		// Name parsed as a TID member, with TID_NONE as the fallback, whatever its _type.
		if (_billingModel != null)
		{
			return ParseUtils.parseEnum<TID>(_billingModel.Name, TID.TID_NONE);
		}
		if (_type == ESHOP_TYPE_ELEMNT.ENERGY)
		{
			return TID.TID_ENERGY;
		}
		return _model.getTID();
	}

	public string getName()
	{
		if (_billingModel != null)
		{
			return TextModel.findByNameAndReplaceLbs(_billingModel.Name);
		}
		if (_type == ESHOP_TYPE_ELEMNT.ENERGY)
		{
			return TextModel.findByNameAndReplaceLbs(TID.TID_WORD_ATTACK_ENERGY);
		}
		return TextModel.findByNameAndReplaceLbs(_model.getNameTID());
	}

	public string getDescription()
	{
		switch (_type)
		{
			case ESHOP_TYPE_ELEMNT.BUILDING:
			case ESHOP_TYPE_ELEMNT.TRAP:
			case ESHOP_TYPE_ELEMNT.SHIELD:
				return _model.getDescription();
			case ESHOP_TYPE_ELEMNT.RESOURCE:
				return getReward().ToString();
			case ESHOP_TYPE_ELEMNT.ENERGY:
				// The ENERGY reward is the energy missing up to the maximum, so the text shows how
				// much the refill would add right now.
				return TextModel.findByNameAndReplaceLbs(TID.TID_OFFER_DIALOG_X_ATTACK_ENERGY, "<count>", getReward().ToString());
			case ESHOP_TYPE_ELEMNT.BUILDER_OFFER:
				return TextModel.findByNameAndReplaceLbs(TID.TID_TEXT_BUY_BUILDER);
			default:
				// The default branch serves BILLING and any other type not listed, and it reads
				// only _billingModel. Gems win over attack energy, and attack energy wins over
				// capacity. For example, Diamonds 0, AttackEnergy 0 and AttackEnergyCapacity 5
				// gives the capacity text with <count> set to 5.
				if (_billingModel.Diamonds > 0)
				{
					return TextModel.findByNameAndReplaceLbs(TID.TID_OFFER_DIALOG_X_GEMS, "<count>", _billingModel.Diamonds.ToString());
				}
				if (_billingModel.AttackEnergy > 0)
				{
					return TextModel.findByNameAndReplaceLbs(TID.TID_OFFER_DIALOG_X_ATTACK_ENERGY, "<count>", _billingModel.AttackEnergy.ToString());
				}
				return TextModel.findByNameAndReplaceLbs(TID.TID_OFFER_DIALOG_X_ATTACK_ENERGY_CAPACITY, "<count>", _billingModel.AttackEnergyCapacity.ToString());
		}
	}

	public Sprite getImage()
	{
		switch (_type)
		{
			case ESHOP_TYPE_ELEMNT.BUILDING:
			case ESHOP_TYPE_ELEMNT.TRAP:
				return _model.getUIBigSprite();
			case ESHOP_TYPE_ELEMNT.RESOURCE:
				return SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(_resourceModel.IconExportName);
			case ESHOP_TYPE_ELEMNT.SHIELD:
				return SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(_shieldModel.IconExportName);
			case ESHOP_TYPE_ELEMNT.ENERGY:
				return ResourceModel.getResourceIcon(EResource.ENERGY);
			default:
				return SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(_billingModel.OfferBigIconExportName);
		}
	}

	//---------------------------------------------------------------------
	public string getTimeBuiltStr(bool withSpaces = false)
	{
		double time = getTimeBuilt();
		// A time of zero or less gives an empty string, so resource packs, the energy refill and
		// store packages show no build time; withSpaces doubles every space of the formatted text.
		if (time <= 0)
		{
			return string.Empty;
		}
		string text = TimeUtils.getTimeString(time);
		return withSpaces ? text.Replace(" ", "  ") : text;
	}

	public double getTimeBuilt()
	{
		switch (_type)
		{
			case ESHOP_TYPE_ELEMNT.BUILDING:
			case ESHOP_TYPE_ELEMNT.TRAP:
				return _model.getTotalUpgradeInSec();
			case ESHOP_TYPE_ELEMNT.SHIELD:
				return _shieldModel.getDuration();
			default:
				return 0;
		}
	}

	//---------------------------------------------------------------------
	public float getCost()
	{
		switch (_type)
		{
			case ESHOP_TYPE_ELEMNT.BUILDING:
			case ESHOP_TYPE_ELEMNT.TRAP:
			case ESHOP_TYPE_ELEMNT.SHIELD:
				return _model.getCost();
			case ESHOP_TYPE_ELEMNT.RESOURCE:
				// The gem price is worked out from getReward, which is already capped at the free
				// storage, so a nearly full store costs fewer gems; the flag marks stone packs.
				return GlobalsModel.getGemsForResource(getReward(), getResourceReward() == EResource.STONES);
			case ESHOP_TYPE_ELEMNT.ENERGY:
				// The energy cost is asked of the main player's energy system on every call, so it
				// is not fixed when the article is made.
				return Singleton<DataPersistent>.Instance.getMainPlayer().getEnergySystem().getCostToFinishNow();
			default:
				return _billingModel.USD;
		}
	}

	/// <summary>
	/// What the article is paid with; SIZE for the store packages, which are paid with money.
	/// </summary>
	public EResource getCostResource()
	{
		switch (_type)
		{
			case ESHOP_TYPE_ELEMNT.BUILDING:
			case ESHOP_TYPE_ELEMNT.TRAP:
				return _model.getResourceCost();
			case ESHOP_TYPE_ELEMNT.RESOURCE:
			case ESHOP_TYPE_ELEMNT.SHIELD:
			case ESHOP_TYPE_ELEMNT.ENERGY:
				return EResource.GEMS;
			default:
				// SIZE stands for paid with money here; the image getter then returns null and the
				// text getter returns "USD".
				return EResource.SIZE;
		}
	}

	public Sprite getCostResourceImage()
	{
		EResource resource = getCostResource();
		return resource == EResource.SIZE ? null : ResourceModel.getResourceIcon(resource);
	}

	public string getCostResourceText()
	{
		EResource resource = getCostResource();
		return resource == EResource.SIZE ? "USD" : TextModel.findByNameAndReplaceLbs(ResourceModel.getResourceTIDName(resource));
	}

	public float getCost2()
	{
		if (_type == ESHOP_TYPE_ELEMNT.BUILDING || _type == ESHOP_TYPE_ELEMNT.TRAP)
		{
			return _model.getCost2();
		}
		return 0;
	}

	public EResource getCostResource2()
	{
		// The second cost exists only for a building or trap whose getCost2 is positive; every
		// other article gets SIZE, no image and an empty text.
		if (getCost2() > 0)
		{
			return _model.getResourceCost2();
		}
		return EResource.SIZE;
	}

	public Sprite getCostResourceImage2()
	{
		EResource resource = getCostResource2();
		return resource == EResource.SIZE ? null : ResourceModel.getResourceIcon(resource);
	}

	public string getCostResourceText2()
	{
		EResource resource = getCostResource2();
		return resource == EResource.SIZE ? string.Empty : TextModel.findByNameAndReplaceLbs(ResourceModel.getResourceTIDName(resource));
	}

	//---------------------------------------------------------------------
	/// <summary>
	/// What the article gives: for a resource pack its share of the storage capacity, at most what
	/// still fits; for a store package its gems or attack energy.
	/// </summary>
	public int getReward()
	{
		switch (_type)
		{
			case ESHOP_TYPE_ELEMNT.RESOURCE:
				ResourceManager resourceManager = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager();
				EResource resource = getResourceReward();
				int max = resourceManager.getMaxValue(resource);
				int free = Mathf.Max(0, max - resourceManager.getCurrentValue(resource));
				// For example, with max 10000 and 10 percent, the share is 1000. With current
				// 7000, free is 3000 and the result is 1000. With current 9500, the result is 500.
				// When current is above max, free clamps to 0 and the pack gives nothing.
				int share = Mathf.CeilToInt(max * _resourceModel.CapacityPercentage / 100f);
				return Mathf.Min(share, free);
			case ESHOP_TYPE_ELEMNT.ENERGY:
				EnergySystem energySystem = Singleton<DataPersistent>.Instance.getMainPlayer().getEnergySystem();
				// The energy refill gives the gap to the maximum and never a negative amount.
				return Mathf.Max(0, energySystem.getMax() - energySystem.getCurrent());
			case ESHOP_TYPE_ELEMNT.BILLING:
			case ESHOP_TYPE_ELEMNT.BUILDER_OFFER:
				// BUILDER_OFFER reads _billingModel as well, so it must be built with the billing
				// constructor.
				if (_billingModel.Diamonds > 0)
				{
					return _billingModel.Diamonds;
				}
				return _billingModel.AttackEnergy > 0 ? _billingModel.AttackEnergy : _billingModel.AttackEnergyCapacity;
			default:
				return 0;
		}
	}

	public EResource getResourceReward()
	{
		switch (_type)
		{
			case ESHOP_TYPE_ELEMNT.RESOURCE:
				return ParseUtils.parseEnum<EResource>(_resourceModel.Resource.ToUpper(), EResource.SIZE);
			case ESHOP_TYPE_ELEMNT.ENERGY:
				return EResource.ENERGY;
			case ESHOP_TYPE_ELEMNT.BILLING:
			case ESHOP_TYPE_ELEMNT.BUILDER_OFFER:
				// This keeps the same order as getReward. Gems apply when Diamonds is positive or
				// when neither energy field is positive; for example, all three at 0 gives GEMS
				// with a reward of 0. Otherwise the reward is ENERGY.
				return _billingModel.Diamonds > 0 || (_billingModel.AttackEnergy <= 0 && _billingModel.AttackEnergyCapacity <= 0) ? EResource.GEMS : EResource.ENERGY;
			default:
				return EResource.SIZE;
		}
	}

	public Sprite getResourceRewardImage()
	{
		EResource resource = getResourceReward();
		return resource == EResource.SIZE ? null : ResourceModel.getResourceIcon(resource);
	}

	public Color getRewardTextColor()
	{
		EResource resource = getResourceReward();
		// Only these four resources have a colour of their own; energy, SIZE and the rest are
		// white.
		if (resource == EResource.GOLD || resource == EResource.FOOD || resource == EResource.STONES || resource == EResource.GEMS)
		{
			return ResourceModel.getColor(resource);
		}
		return Color.white;
	}

	//---------------------------------------------------------------------
	public bool needShow()
	{
		switch (_type)
		{
			case ESHOP_TYPE_ELEMNT.TRAP:
				// A TRAP article must be built with a TrapModel, or this cast fails.
				return ((TrapModel)_model).AvailableInShop;
			case ESHOP_TYPE_ELEMNT.SHIELD:
				return _shieldModel.ShowInShop;
			case ESHOP_TYPE_ELEMNT.BILLING:
			case ESHOP_TYPE_ELEMNT.BUILDER_OFFER:
				// A package with an expiry time is left out here, while isOffer answers true for
				// exactly those packages, so the two are complements for billing articles.
				return _billingModel.ExpiryTimeSec <= 0;
			default:
				return true;
		}
	}

	public int getExp()
	{
		if (_type == ESHOP_TYPE_ELEMNT.BUILDING || _type == ESHOP_TYPE_ELEMNT.TRAP)
		{
			return _model.getConstructionXP();
		}
		return 0;
	}

	public int getBonusPercentage()
	{
		// Articles without a billing model have no bonus and priority 0.
		return _billingModel != null ? _billingModel.BonusPercentage : 0;
	}

	public BillingShopModel getAsBillingShopModel()
	{
		return _billingModel;
	}

	public bool isOffer()
	{
		return _billingModel != null && _billingModel.ExpiryTimeSec > 0;
	}

	public int getPriority()
	{
		return _billingModel != null ? _billingModel.Priority : 0;
	}
}
