/*
 * Fills a limited-time shop offer dialog from the shop's current offer model and handles its
 * buttons. updateData gets the ShopOffers from the Shop dialog and closes all dialogs if no offer
 * is showing or active. Otherwise it sets the image, the gem, energy and capacity rows, the
 * marked-down reference price, the buy price and the discount text. The countdown follows the
 * offer's TimePlanner through onTimeChanged, and onOfferFinish detaches it and shows zero.
 * clickInBuy starts the purchase through the Shop dialog and locks further taps for 0.2 seconds.
 */
using EvtaDor.IAP;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GUIOffersDialog : GUIDialogContent
{
    private Image _offerImage;
    private GameObject _gemsObj;
    private GameObject _energyObj;
    private GameObject _energyCapacityObj;
    private TextMeshProUGUI _gemsAmount;
    private TextMeshProUGUI _energyAmount;
    private TextMeshProUGUI _energyCapacityAmount;
    private GameObject _realValueObj;
    private TextMeshProUGUI _realValueAmount;
    private TextMeshProUGUI _remainingTime;
    private TextMeshProUGUI _buttonPriceAmount;
    private TextMeshProUGUI _offerAmount;
    private ShopOffers _shopOffer;
    private TimePlanner _timePlanner;

    /// <summary>
    /// Lock for clickInBuy. It is cleared by a 0.2 s timer and also on refresh, hide, exit and
    /// background clicks.
    /// </summary>
    private bool _clickInBuy = false;

    public LoadingImg _loadingImg;

    protected override void init()
    {
        base.init();
        _offerImage = transform.Find("Top/Left/OfferImage").GetComponent<Image>();
        _gemsObj = transform.Find("Top/Right/Packages/Gems").gameObject;
        _gemsAmount = transform.Find("Top/Right/Packages/Gems/GemsText").GetComponent<TextMeshProUGUI>();
        _energyObj = transform.Find("Top/Right/Packages/AttackEnergy").gameObject;
        _energyAmount = transform.Find("Top/Right/Packages/AttackEnergy/EnergyText").GetComponent<TextMeshProUGUI>();
        _energyCapacityObj = transform.Find("Top/Right/Packages/AttackEnergyCapacity").gameObject;
        _energyCapacityAmount = transform.Find("Top/Right/Packages/AttackEnergyCapacity/EnergyText").GetComponent<TextMeshProUGUI>();
        _remainingTime = transform.Find("Bot/Timer/TimerText").GetComponent<TextMeshProUGUI>();
        _realValueObj = transform.Find("Bot/RealValue").gameObject;
        _realValueAmount = transform.Find("Bot/RealValue/LastPrice").GetComponent<TextMeshProUGUI>();
        _buttonPriceAmount = transform.Find("Bot/GetItButton/Price").GetComponent<TextMeshProUGUI>();
        _offerAmount = transform.Find("Bot/PriceOff/RealValueText").GetComponent<TextMeshProUGUI>();
    }

   protected override void updateData()
   {
      try{
         setClickInBuyFalse();
         _shopOffer = SingletonMono<GUIManager>.Instance.getGUIDialogContent<GUIShop>(GUIManager.EDialogs.Shop).getShopOffers();
         // If either check fails, every dialog closes, including this one, and nothing below runs.
         if (!_shopOffer.thereAreOfferShowing() || !_shopOffer.isCurrentOfferActive())
         {
            SingletonMono<GUIManager>.Instance.hideAllDialogs();
            return;
         }

         // hide removes this handler again.
         _shopOffer.OnOfferFinish += onOfferFinish;

         BillingShopModel model = _shopOffer.getCurrentOfferModel();
         // The GUI sprite cache is tried first, then a sprite under textures/gui/ in Resources
         // with the same export name.
         Sprite sprite = SpriteCache<Prot2DSpriteCache>.Instance.getGUISprite(model.OfferBigIconExportName);
         if (sprite == null)
         {
            sprite = Resources.Load<Sprite>("textures/gui/" + model.OfferBigIconExportName);
         }

         _offerImage.sprite = sprite;

         // Each reward row shows only when its amount is positive. The row text is a localized
         // template with <count> replaced by the amount, so Diamonds 500 puts "500" in place of
         // <count>.
         if (model.Diamonds > 0)
         {
            _gemsObj.SetActive(true);
            _gemsAmount.text = TextModel.findByNameAndReplaceLbs(TID.TID_OFFER_DIALOG_X_GEMS, "<count>", model.Diamonds.ToString());
         }
         else
         {
            _gemsObj.SetActive(false);
         }

         if (model.AttackEnergy > 0)
         {
            _energyObj.SetActive(true);
            _energyAmount.text = TextModel.findByNameAndReplaceLbs(TID.TID_OFFER_DIALOG_X_ATTACK_ENERGY, "<count>", model.AttackEnergy.ToString());
         }
         else
         {
            _energyObj.SetActive(false);
         }

         if (model.AttackEnergyCapacity > 0)
         {
            _energyCapacityObj.SetActive(true);
            _energyCapacityAmount.text = TextModel.findByNameAndReplaceLbs(TID.TID_OFFER_DIALOG_X_ATTACK_ENERGY_CAPACITY, "<count>", model.AttackEnergyCapacity.ToString());
         }
         else
         {
            _energyCapacityObj.SetActive(false);
         }

         // The offer's timer ID finds its planner. The text is drawn at once from the remaining
         // seconds instead of waiting for the first change event.
         int idRemainingTime = _shopOffer.getTimerID();
         _timePlanner = SingletonMono<GlobalTimePlanner>.Instance.findTimePlanner(idRemainingTime);
         _timePlanner.onTimeChanged += updateTime;
         updateTime(_timePlanner.remainingTotalTimeSec);

         // MarkedDownPrice names another billing model. The store price of that model's product is
         // shown as the real value, written as localized price, a space and ISO currency code.
         if (!string.IsNullOrEmpty(model.MarkedDownPrice))
         {
            _realValueObj.SetActive(true);
            BillingShopModel markedDownModel = BillingShopModel.FindByName(model.MarkedDownPrice, true);
            vg_IAPManagers.IAPProduct markedDownProduct = vg_IAPManagers.Instance.getProductByID(markedDownModel.BillingPackageID);
            _realValueAmount.text = markedDownProduct.localizedPrice + " " + markedDownProduct.isoCurrencyCode;
         }
         else
         {
            _realValueObj.SetActive(false);
         }

         vg_IAPManagers.IAPProduct product = vg_IAPManagers.Instance.getProductByID(model.BillingPackageID);
         // If the store has no product for this package ID, an error is logged and the price shows
         // "0".
         if (product != null)
         {
            _buttonPriceAmount.text = product.localizedPrice + " " + product.isoCurrencyCode;
         }
         else
         {
            Debug.LogError("ID " + model.BillingPackageID + " doenst found in google");
            _buttonPriceAmount.text = "0";
         }

         // BonusPercentage fills <count>, so 40 gives the template with "40".
         _offerAmount.text = TextModel.findByNameAndReplaceLbs(TID.TID_OFFER_DIALOG_PERCENTAGE_OFF, "<count>", model.BonusPercentage.ToString());

      }catch
      {
         // An exception anywhere above retries the whole refresh 0.02 s later, with no limit on
         // attempts. Fields set before the failure keep their new values.
         SingletonMono<GlobalTimePlanner>.Instance.callInXSeconds(updateData, 0.02f);
      }
   }

    private void onOfferFinish()
    {
        // Stops the countdown updates and forces the display to zero time.
        _timePlanner.onTimeChanged -= updateTime;
        updateTime(0);
    }

    private void updateTime(double remaining)
    {
        _remainingTime.text = TimeUtils.getFullTimeString(remaining);
    }
   public override void hide()
   {
      base.hide();
      // Undoes the subscription made in updateData, so _shopOffer must already have been set by an
      // earlier refresh.
      _shopOffer.OnOfferFinish -= onOfferFinish;
      setClickInBuyFalse();
   }

   public override void clickInExit()
   {
      SingletonMono<GUIManager>.Instance.hideAllDialogs();
      setClickInBuyFalse();
   }

   public override void clickInBackgrond()
   {
      SingletonMono<GUIManager>.Instance.hideAllDialogs();
      setClickInBuyFalse();
   }

    public void clickInBuy()
    {
        // A second tap within 0.2 s of the first is ignored.
        if (_clickInBuy) return;
        _clickInBuy = true;

        BillingShopModel model = _shopOffer.getCurrentOfferModel();
        // The purchase is started by the offer model's Name through the Shop dialog.
        SingletonMono<GUIManager>.Instance.getGUIDialogContent<GUIShop>(GUIManager.EDialogs.Shop).startPurchase(model.Name);
        SingletonMono<GlobalTimePlanner>.Instance.callInXSeconds(setClickInBuyFalse, 0.2f);
    }

   private void setClickInBuyFalse()
   {
      _clickInBuy = false;
   }

    /// <summary>
    /// Returns the loading image assigned on the component.
    /// </summary>
    public LoadingImg getLoadingImg()
    {
        return _loadingImg;
    }
}
