/*
 * Keeps one timed special offer: the current offer id (a static field), its expiry time, the next
 * time its pop-up may appear, and the last offer and last purchase. That state is restored from
 * the achievement system's saved offers JSON, either at construction or once the main player
 * loads, and saveOffers writes it back under "offers". A new offer is chosen only at zero attack
 * energy, based on how the last offer's price compares with the last purchase's price. It starts
 * once its delay after the previous offer's completion has passed, then registers an expiry timer,
 * saves and raises OnNewOffer. The pop-up opens after its interval has passed and the model's
 * energy and defence conditions hold, retrying until the store has a price for the product.
 */
using UnityEngine;
using System;
using Prot2D.Replay;
using EvtaDor.IAP;

[System.Serializable]
public class ShopOffers
{
	public const string SpecialOffer			= "Offer";
	/// <summary>
	/// Static, so every instance shares it; the constructor resets it before loading, so the last
	/// constructed instance decides its value.
	/// </summary>
	public static TID TID_OFFER_SHOWING         = TID.TID_NONE;
	
	// SaveHere
	
	private bool _offerAvailable                = false;
	/// <summary>
	/// Absolute nowSec time when the current offer expires; canActivateNewOffer also adds the next
	/// offer's start delay to it.
	/// </summary>
	private double _completionTimeCurrentOffer  = 0;

	private TID _lastPurchase                   = TID.TID_NONE;
	private TID _lastOffer                      = TID.TID_NONE;

	/// <summary>
	/// Holds an absolute nowSec time, not a count: the earliest moment the offer pop-up may open
	/// again.
	/// </summary>
	private double _villageVisitCounter         = 0;
    private bool _showDialogNextTime            = false;
	// \SaveHere
	
    private int _timerID                        = int.MaxValue;
    
	public event GenericDelegates.VoidDelegate OnOfferFinish;
    public event GenericDelegates.VoidDelegate OnNewOffer;

    public ShopOffers(GUIShop shop)
	{
        TID_OFFER_SHOWING = TID.TID_NONE;
        SingletonMono<SceneManager>.Instance.OnBattleMapSceneWasLoaded += onBattleMapLoaded;
		loadOffers();
	}

	/// <summary>
	/// Reads the saved offer at once if the main player already exists; otherwise it waits for the
	/// OnPlayerWasLoaded event.
	/// </summary>
	private void loadOffers()
	{
		// Only load local data
		if(Singleton<DataPersistent>.InstanceNoNCreating != null && Singleton<DataPersistent>.Instance.getMainPlayer() != null)
		{
			loadOfferFromAchievement();
		}
		else
		{
			// load a saved till server arrive
			Singleton<DataPersistent>.Instance.OnPlayerWasLoaded += onPlayerLoad;
		}
    }
    
    private void onPlayerLoad(Player p, bool mainP)
	{   
        if(mainP)
		{
			// Unsubscribes on the first main-player load, so the handler runs once; non-main
			// players are ignored and leave it subscribed. Only this path restores the expiry
			// timer, and only while the saved expiry is still in the future.
			Singleton<DataPersistent>.Instance.OnPlayerWasLoaded -= onPlayerLoad;

			loadOfferFromAchievement();
            if(isCurrentOfferActive())
				setEndOfferTimer();
        }
    }
    
    private void loadOfferFromAchievement()
	{
        SimpleJSON.JSONNode json = Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().getOffersRaw();

		// saveOffers writes an empty object when no offer is showing, so an empty node leaves
		// every field at its default.
		if(json.Count > 0)
		{
			// READ OFFER
			TID_OFFER_SHOWING = (TID)json["currentOffer"].AsInt;
			_completionTimeCurrentOffer			= json["ct"].AsDouble;
			_villageVisitCounter				= json["villageVisited"].AsDouble;

			_lastPurchase			            = (TID)json["lastPurchase"].AsInt;
			_lastOffer							= (TID)json["lastOffer"].AsInt;
		}
    }
    
	public void saveOffers(SimpleJSON.JSONNode parent)
	{
		SimpleJSON.JSONNode export = SimpleJSON.JSONNode.Parse("{}");
		if(TID_OFFER_SHOWING != TID.TID_NONE)
		{
			// WRITE OFFER
			export["currentOffer"]			= TID_OFFER_SHOWING.ToStringAsInt();
			export["ct"].AsDouble 			= _completionTimeCurrentOffer;
			export["villageVisited"].AsDouble= _villageVisitCounter;

			export["lastPurchase"]			= _lastPurchase.ToStringAsInt();
			export["lastOffer"]				= _lastOffer.ToStringAsInt();
		}
		// Always assigned, so a save with no offer showing replaces any earlier saved offer with
		// an empty object.
		parent["offers"] = export;
	}
    
	public void checkOffers()
    {
        _showDialogNextTime				    = false;
	}

    #region EndOffer
    /// <summary>
    /// Moving the expiry to now makes isCurrentOfferActive false. The registered planner is then
    /// pushed to completion with zero time remaining. The completion time changes even when no
    /// planner is found, but the save only happens when one is found.
    /// </summary>
    public void finishCurrentOffer()
	{
		if(isCurrentOfferActive())
		{
			_completionTimeCurrentOffer 		= SingletonMono<GlobalTimePlanner>.Instance.nowSec();
            TimePlanner t                       = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(_timerID);
			if(t == null)
				return;
            t.completeTimeSec                   = _completionTimeCurrentOffer;
            t.remainingTotalTimeSec             = 0;
            SingletonMono<GlobalTimePlanner>.Instance.updateTimePlanner(t, 1.0f);
            Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().saveDataInServer();
		}
	}
    #endregion

	#region SearchOffer
	private void checkForNewOffer()
	{
		BillingShopModel newOffer = getNewOffer();
		if(newOffer != null)
		{
			// When the start delay has not yet passed, nothing is stored; a later call must search
			// again.
			if(canActivateNewOffer(newOffer))
			{
				setNewOffer(newOffer);
			}
			else
			{
				// WAIT
			}
		}
		else
		{
			// NO NEW OFFER
		}
	}

	// Get offer with the higher priority (if energy capacity condition == 0 means disabled)
	private BillingShopModel getNewOffer()
	{
        BillingShopModel model = null;

        // Offers are only considered at exactly zero attack energy; max energy feeds the per-offer
        // capacity limit below.
        int currEnergy = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.ENERGY);
		int currMaxEnergy = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(EResource.ENERGY);
		if(currEnergy != 0)
		{
			// Energy is not empty!
			return null;
		}
		
		int lastOfferPrice				= 0;
		int lastOfferPurchase			= 0;

		// With no recorded offer or purchase, the price stays 0.
		if(_lastOffer != TID.TID_NONE)
		{
			lastOfferPrice = BillingShopModel.FindByName(_lastOffer.ToString()).USD;
		}
		if(_lastPurchase != TID.TID_NONE)
		{
			lastOfferPurchase = BillingShopModel.FindByName(_lastPurchase.ToString()).USD;
		}
		
		System.Collections.Generic.List<BillingShopModel> offers = null;
		// Example: last offer priced 10 USD, last purchase 5 gives 10 > 5, so candidates come from
		// below 10. If the last offer was bought, both prices are equal and the else branch runs.
		if(lastOfferPrice > lastOfferPurchase)
		{
			// Look for offers below last offer
			offers = BillingShopModel.getOffersWithOnePriceBelow(lastOfferPrice);
		}
		else
		{
			// Look for offers above the lasst purchase
			offers = BillingShopModel.getOffersWithOnePriceAbove(lastOfferPrice);
		}
		
		if(offers != null && offers.Count > 0)
		{
			// Sorted by descending Priority; List.Sort is not stable, so offers with equal
			// priority can come in any order.
			offers.Sort(orderByPriority);
			// A non-zero capacity limit below the player's max energy skips the top offer in
			// favour of the second. Example: limit 20 and max 25 means the second offer is taken;
			// a limit of 0 disables the check.
			model = offers[0];
			
			// Chequeamos las condiciones para ese model
			if(model.ShowOfferIfEnergyCapacityLessOrEqual != 0 &&
				model.ShowOfferIfEnergyCapacityLessOrEqual < currMaxEnergy)
			{
                // Se escoge esa todavia, en el caso de que no demos esa opcion, habria que abordarlo aqui
				model = offers[1];
			}
		}
		
		return model;
	}
	/// <summary>
	/// Returns -1 when b1 has the higher priority, so higher priorities sort first.
	/// </summary>
	private int orderByPriority(BillingShopModel b1, BillingShopModel b2)
	{
		if(b1.Priority > b2.Priority)
			return -1;
		else if(b1.Priority < b2.Priority)
			return 1;
		
		return 0;
	}
	private bool canActivateNewOffer(BillingShopModel newOffer)
	{
		// Example: offer completed at 1000 with a 3600 s delay gives a target of 4600; the new
		// offer may start once no time remains to 4600.
		return SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec( _completionTimeCurrentOffer + newOffer.DelayToStartOfferSec) <= 0;
	}	
	private void setNewOffer(BillingShopModel newOffer)
	{
		_completionTimeCurrentOffer = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + newOffer.ExpiryTimeSec;
		// The id is parsed from the model Name and falls back to TID_NONE when the Name does not
		// match.
		TID_OFFER_SHOWING = ParseUtils.parseEnum<TID>(newOffer.Name, TID.TID_NONE.ToString());
		_villageVisitCounter = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + newOffer.OfferPopUpIntervalTimeSec;

        _showDialogNextTime = true;

		// Must run after _completionTimeCurrentOffer is updated, because the timer's length is
		// measured from it.
		setEndOfferTimer();
		// setLastOffer saves as well, so the server save runs twice here.
		setLastOffer(TID_OFFER_SHOWING);
		Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().saveDataInServer();

		Prot2D.Game.Client.sendCmd(Prot2D.Game.CMD.OfferEvent, TID_OFFER_SHOWING.ToString());

		// Showing score offer popup
		if(OnNewOffer != null)
			OnNewOffer();
	}
    #endregion

	#region timer
	private void setEndOfferTimer()
	{
        if(_timerID != int.MaxValue)
            SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_timerID);

        // Unregistering first keeps a single expiry planner; its length is the time remaining to
        // _completionTimeCurrentOffer, and it calls finishOffer.
        double finish = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_completionTimeCurrentOffer);
        _timerID = SingletonMono<GlobalTimePlanner>.Instance.createAndRegisterTimePlanerNow(AdminID.getNextValidID(), finish, new InvokeTimeFinish(finishOffer), 1, 1).id;
	}

    private void removeOfferTimer()
	{
        if(_timerID != int.MaxValue)
        {
            SingletonMono<GlobalTimePlanner>.Instance.unRegisterPlanner(_timerID);
            // Resetting to the sentinel makes a second call do nothing.
            _timerID = int.MaxValue;
        }
    }

	private void finishOffer()
	{
		// Only notifies listeners; TID_OFFER_SHOWING and the saved state stay unchanged, so
		// thereAreOfferShowing remains true after expiry.
		if(OnOfferFinish != null)
			OnOfferFinish();

		// PACKAGE SHOWING IS RESET BY THE DIALOG
	}

	#endregion

	#region GETTERS and SETTERS
	public bool thereAreOfferShowing()
	{
		return TID_OFFER_SHOWING != TID.TID_NONE;
	}
	public bool isCurrentOfferActive()
	{
		// An offer can be showing (id set) yet inactive (expired); the pop-up check requires both.
		return SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_completionTimeCurrentOffer) > 0;
	}
    private bool isCurrentOfferValid()
    {
        int currMaxEnergy = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getMaxValue(EResource.ENERGY);
        // Requires a showing offer whose model exists; applies the same capacity rule as
        // getNewOffer.
        BillingShopModel currModel = getCurrentOfferModel();
        bool valid = true;
        // Chequeamos las condiciones para ese model
        if (currModel.ShowOfferIfEnergyCapacityLessOrEqual != 0 &&
            currModel.ShowOfferIfEnergyCapacityLessOrEqual < currMaxEnergy)
        {
            valid = false;
        }
        return valid;
    }

	public int getTimerID()
	{
		return _timerID;
	}
	
	public BillingShopModel getCurrentOfferModel()
	{
		// The lookup uses the enum name, so a TID name must equal the model Name, as setNewOffer
		// assumes.
		return BillingShopModel.FindByName(TID_OFFER_SHOWING.ToString());
	}
	public double getCompletionTimeCurrentOffer()
	{
		return _completionTimeCurrentOffer;
	}
	
	public void setLastPurchase(TID lastPurchase)
	{
		// Each setter saves to the server immediately.
		_lastPurchase 						= lastPurchase;
		Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().saveDataInServer();
	}
	public void setLastOffer(TID lastOffer)
	{
		_lastOffer 							= lastOffer;
		Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().saveDataInServer();
	}

	private void onBattleMapLoaded(GameScene newScene)
	{
		if(newScene.isVillage())
		{
			checkForNewOffer();
			checkIfShowDialog();
		}
	}

	private void checkIfShowDialog()
	{
		if(thereAreOfferShowing() && isCurrentOfferActive())
		{
			// The pop-up waits until the time stored in _villageVisitCounter has passed; the
			// model's energy and recent-defence flags can still veto it.
			double remainingTimeSec = SingletonMono<GlobalTimePlanner>.Instance.remainingTimeSec(_villageVisitCounter);
			if(remainingTimeSec <= 0)
			{
				// Show if there are stuff
				BillingShopModel currBilling = getCurrentOfferModel();

                if(currBilling.ShowOnlyAtAttackEnergyZero)
				{
					// Chequear la energia
					int currentEnergy = Singleton<DataPersistent>.Instance.getMainPlayer().getResourceManager().getCurrentValue(EResource.ENERGY);

					if(currentEnergy > 0)
						return;
                }

                // No show with new attacks
                if(currBilling.ShowOnlyAtZeroRecentDefenses && checkIfNewAttacks())
                {
                    return;
                }
				// Opens through a delayed call of 0.02 s rather than directly.
				SingletonMono<GlobalTimePlanner>.Instance.callInXSeconds(showDialog, 0.02f);
			}
		}
    }

    private bool checkIfNewAttacks()
    {
        System.Collections.Generic.IList<IShortReplayLog> listDef       = null;
        listDef                                                         = Singleton<DataPersistent>.Instance.getMainPlayer().getReplaySys().getDefenderReplaysLog();
        // Returns true at the first defender replay in Alert state; an empty log gives false.
        for(int i = 0; i < listDef.Count; ++i)
        {
            if(listDef[i].getState() == ReplayLog.State.Alert)
            {
                return true;
            }
        }
        return false;
    }

	private void showDialog()
	{
        BillingShopModel currBilling = getCurrentOfferModel();
		if(SingletonMono<vg_IAPManagers>.Instance != null)
		{
			vg_IAPManagers.IAPProduct IAPProduct = SingletonMono<vg_IAPManagers>.Instance.getProductByID(currBilling.BillingPackageID);
			// With no IAP manager, or no product price yet (null or localizedPrice 0), the method
			// reschedules itself every 0.017 s until a price is available.
			if(IAPProduct == null || IAPProduct.localizedPrice == 0)
			{
				// Vuelves a mirar en unos instantes
				SingletonMono<GlobalTimePlanner>.Instance.callInXSeconds(showDialog, 0.017f);
				return;
			}
		}
		else
		{
			// Vuelves a mirar en unos instantes
			SingletonMono<GlobalTimePlanner>.Instance.callInXSeconds(showDialog, 0.017f);
			return;
		}
		
		// Moves the next allowed pop-up time forward by the interval before opening, so
		// checkIfShowDialog cannot reopen it sooner.
		_villageVisitCounter = SingletonMono<GlobalTimePlanner>.Instance.nowSec() + currBilling.OfferPopUpIntervalTimeSec;
		_showDialogNextTime = false;
		
		SingletonMono<GUIManager>.Instance.openDialog(GUIManager.EDialogs.OfferDialog);
		Singleton<DataPersistent>.Instance.getMainPlayer().getAchievementSys().saveDataInServer();
	}
	#endregion
	
}
