// Stand-in for the billing plugin's manager vg_IAPManagers and its events (namespace EvtaDor.IAP). No store can be
// reached here: the store's catalog is the game's own package table (StreamingAssets/csv/billing_packages.csv, each
// BillingPackageID at its USD price), and every purchase answers on the next frame through onFailPurchase (never
// onPurchase): nothing is ever paid for.
using System.Collections.Generic;
using System.IO;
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
        Dictionary<string, IAPProduct> catalog;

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

        /// <summary>The product with that store id and its price, or null when the catalog does not hold it.</summary>
        public IAPProduct getProductByID(string id)
        {
            if (catalog == null)
                catalog = readCatalog();
            IAPProduct product;
            return id != null && catalog.TryGetValue(id, out product) ? product : null;
        }

        /// <summary>The package table's rows (a header, a type row, then one package a row): store id and USD price.</summary>
        static Dictionary<string, IAPProduct> readCatalog()
        {
            Dictionary<string, IAPProduct> products = new Dictionary<string, IAPProduct>();
            string file = Path.Combine(Application.streamingAssetsPath, "csv", "billing_packages.csv");
            if (!File.Exists(file))
                return products;
            string[] lines = File.ReadAllLines(file);
            List<string> header = new List<string>(lines.Length > 0 ? lines[0].Split(',') : new string[0]);
            int idColumn = header.IndexOf("BillingPackageID"), priceColumn = header.IndexOf("USD");
            for (int i = 2; idColumn >= 0 && priceColumn >= 0 && i < lines.Length; i++)
            {
                string[] cells = lines[i].Split(',');
                decimal price;
                if (cells.Length > System.Math.Max(idColumn, priceColumn) && cells[idColumn] != ""
                    && decimal.TryParse(cells[priceColumn], System.Globalization.NumberStyles.Number, System.Globalization.CultureInfo.InvariantCulture, out price))
                    products[cells[idColumn]] = new IAPProduct { localizedPrice = price, isoCurrencyCode = "USD" };
            }
            return products;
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
