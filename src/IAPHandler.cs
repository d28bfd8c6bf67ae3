/*
 * Connects vg_IAPManagers' purchase callbacks to the shop screen. init replaces the manager's
 * success, failure, unrecognized and init-failure events with new ones whose listeners are this
 * component's methods. Success and failure both reach the shop's purchaseFinish with a flag, and
 * the other two callbacks are ignored.
 */
using UnityEngine;
using EvtaDor.IAP;

public class IAPHandler : MonoBehaviour {
	/// <summary>
	/// Dereferenced on every purchase result, so it must be set before any arrives.
	/// </summary>
	public GUIShop _shop;

	/// <summary>
	/// Purchase results reach the shop only after this runs; calling it again replaces the earlier
	/// events and their listeners.
	/// </summary>
	public void init() {
		OnProductPurchaseEvent productPurchaseEvent = new OnProductPurchaseEvent();
		productPurchaseEvent.AddListener(onPurchase);
		SingletonMono<vg_IAPManagers>.Instance.onPurchase = productPurchaseEvent;

		OnFailPurchaseProductEvent failPurchaseEvent = new OnFailPurchaseProductEvent();
		failPurchaseEvent.AddListener(onFailPurchase);
		SingletonMono<vg_IAPManagers>.Instance.onFailPurchase = failPurchaseEvent;
		
		onUnrecognizedPurchaseEvent unrecognizedPurchaseEvent = new onUnrecognizedPurchaseEvent();
		unrecognizedPurchaseEvent.AddListener(onUnrecognizedPurchase);
		SingletonMono<vg_IAPManagers>.Instance.onUnrecognizedPurchase = unrecognizedPurchaseEvent;
		
		onInitializeFailEvent initializeFailEvent = new onInitializeFailEvent();
		initializeFailEvent.AddListener(onInitializeFail);
		SingletonMono<vg_IAPManagers>.Instance.onInitializeFail = initializeFailEvent;
	}

	public UnityEngine.Purchasing.Product[] getAllProducts() {
		return SingletonMono<vg_IAPManagers>.Instance.getStore().products.all;
	}

	public vg_IAPManagers.IAPProduct getProductByID(string id) {
		return SingletonMono<vg_IAPManagers>.Instance.getProductByID (id);
	}

	public void onPurchase(vg_IAPManagers.IAPProduct product) {
		this._shop.purchaseFinish (true, product);
	}

	/// <summary>
	/// The failure message is dropped; the shop gets only false and the product.
	/// </summary>
	public void onFailPurchase(string msg, vg_IAPManagers.IAPProduct product) {
		this._shop.purchaseFinish (false, product);
	}

	public void onUnrecognizedPurchase(string msg, string msg2) {
	}

	public void onInitializeFail(string msg) {
	}
}
