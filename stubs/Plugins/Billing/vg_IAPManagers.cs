// Stand-in for the billing plugin's manager vg_IAPManagers and its events (namespace EvtaDor.IAP). No store can be
// reached here: the catalog is empty, getProductByID finds nothing, and every purchase answers on the next frame
// through onFailPurchase (never onPurchase): nothing is ever paid for.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Purchasing;

namespace EvtaDor.IAP
{
    public class OnProductPurchaseEvent : UnityEvent<vg_IAPManagers.IAPProduct>
    {
    }

    public class OnFailPurchaseProductEvent : UnityEvent<string, vg_IAPManagers.IAPProduct>
    {
    }

    public class onUnrecognizedPurchaseEvent : UnityEvent<string, string>
    {
    }

    public class onInitializeFailEvent : UnityEvent<string>
    {
    }

    public class vg_IAPManagers : MonoBehaviour
    {
        /// <summary>A product with the price the store gives for it.</summary>
        public class IAPProduct
        {
            public decimal localizedPrice;
            public string isoCurrencyCode;
        }

        sealed class EmptyStore : IStoreController
        {
            readonly ProductCollection collection = new ProductCollection(new Product[0]);

            public ProductCollection products { get { return collection; } }
        }

        static vg_IAPManagers instance;

        public OnProductPurchaseEvent onPurchase = new OnProductPurchaseEvent();
        public OnFailPurchaseProductEvent onFailPurchase = new OnFailPurchaseProductEvent();
        public onUnrecognizedPurchaseEvent onUnrecognizedPurchase = new onUnrecognizedPurchaseEvent();
        public onInitializeFailEvent onInitializeFail = new onInitializeFailEvent();

        readonly IStoreController store = new EmptyStore();
        readonly Queue<string> pendingPurchases = new Queue<string>();

        /// <summary>The manager in the scene, or a new object holding one.</summary>
        public static vg_IAPManagers Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = (vg_IAPManagers)FindObjectOfType(typeof(vg_IAPManagers));
                    if (instance == null)
                        instance = new GameObject(typeof(vg_IAPManagers).Name).AddComponent<vg_IAPManagers>();
                }
                return instance;
            }
        }

        public IStoreController getStore()
        {
            return store;
        }

        /// <summary>The product with that store id, or null when the store does not sell it: with no store reached,
        /// it sells nothing.</summary>
        public IAPProduct getProductByID(string id)
        {
            return null;
        }

        /// <summary>Asks the store to sell the product; the answer comes through onFailPurchase on the next frame.</summary>
        public void buyProductID(string id)
        {
            pendingPurchases.Enqueue(id);
        }

        void Update()
        {
            while (pendingPurchases.Count > 0)
            {
                string id = pendingPurchases.Dequeue();
                if (onFailPurchase != null)
                    onFailPurchase.Invoke("Purchase of " + id + " failed: no store is available", getProductByID(id));
            }
        }
    }
}
