/*
 * Counts down the time left on the current shop offer on a button. Every scene load deactivates
 * the button. init fetches ShopOffers from the shop dialog, retrying on a timer until it exists,
 * and then subscribes to its offer events. After that it either hides the button or, after a short
 * delay, attaches setTime to the offer's TimePlanner. hide deactivates the button and unregisters
 * that planner. A finished offer hides the button, and a new offer goes back through sceneLoaded.
 */
using UnityEngine;
using TMPro;
using System.Runtime.CompilerServices;



public class GUIOfferButton : GUISceneActivation {

    ShopOffers _shopOffers;
    TextMeshProUGUI _text;
    TimePlanner _timePlanner;

    protected override void Awake() {
        base.Awake();

        this._text = this.transform.Find("Text").GetComponent<TextMeshProUGUI>();
        
    }


    /// <summary>
    /// Overrides the base scene check completely: _whereActive is never consulted, and the button
    /// is deactivated on every call, including calls from onNewOffer.
    /// </summary>
    public override void sceneLoaded(GameScene gameScene)
    {
        this.gameObject.SetActive(false);
    }

    private void init()
    {
        if (this._shopOffers == null)
        {
            this._shopOffers = GUIManager.Instance.getGUIDialogContent<GUIShop>(GUIManager.EDialogs.Shop).getShopOffers();
            if (this._shopOffers == null)
            {
                // Retries every 0.02 s with no attempt limit until the shop dialog returns its
                // offers.
                GlobalTimePlanner.Instance.callInXSeconds(init, 0.02f);
                return;
            }

            // Remove-then-add keeps exactly one subscription per handler if init runs again.
            this._shopOffers.OnOfferFinish -= this.onOfferFinish;
            this._shopOffers.OnOfferFinish += this.onOfferFinish;

            this._shopOffers.OnNewOffer -= this.onNewOffer;
            this._shopOffers.OnNewOffer += this.onNewOffer;
        }
        if (!this._shopOffers.isCurrentOfferActive())
        {
            this.hide();
        }
        else {
            // The planner lookup is deferred 0.017 s through GlobalTimePlanner rather than done
            // inline.
            GlobalTimePlanner.Instance.callInXSeconds(startTimeText, 0.017f);
        }
    }

    private void onNewOffer()
    {
        this.sceneLoaded(SceneManager.Instance.getCurScene());
    }

    private void onOfferFinish()
    {
        this.hide();
    }

    private void startTimeText()
    {
        this._timePlanner = GlobalTimePlanner.Instance.findTimePlanner(this._shopOffers.getTimerID());
        this._timePlanner.onTimeChanged -= this.setTime;
        this._timePlanner.onTimeChanged += this.setTime;
        // Writes the current remaining time at once, so the label is correct before the first tick
        // arrives.
        this.setTime(this._timePlanner.remainingTotalTimeSec);
    }

    private void setTime(double remaining)
    {
        // remaining is in seconds, as supplied by the planner's onTimeChanged or
        // remainingTotalTimeSec.
        this._text.text = TimeUtils.getTimeString(remaining, false, 2);
    }

    private void hide()
    {
        this.gameObject.SetActive(false);
        // Unregistering happens only when a countdown was started and getTimerID does not return
        // int.MaxValue; the planner is looked up again by id before setTime is detached.
        if (this._timePlanner != null && this._shopOffers.getTimerID() != int.MaxValue)
        {
            this._timePlanner = GlobalTimePlanner.Instance.findTimePlanner(this._shopOffers.getTimerID());
            this._timePlanner.onTimeChanged -= this.setTime;
            GlobalTimePlanner.Instance.unRegisterPlanner(this._timePlanner);
        }
        // Cleared in every case, so a second hide skips the unregister.
        this._timePlanner = null;
    }

    public void onClickInOfferButton()
    {
        GUIManager.Instance.openDialog(GUIManager.EDialogs.OfferDialog, null);
    }

    protected override void OnDestroy() {
        base.OnDestroy();
        if (this._shopOffers != null)
        {
            this._shopOffers.OnOfferFinish -= this.onOfferFinish;
            this._shopOffers.OnNewOffer -= this.onNewOffer;
        }
    }

   

}
