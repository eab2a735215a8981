// Stand-in for the OpenIAB (OnePF) billing plugin: no store answers, so billing is unsupported and no purchase succeeds, unless a test sets OpenIAB.Pays
// (the store then also lists the SKUs a test gave a price in OpenIAB.Prices).
// As from the native plugin, answers come as events on the next frame (OpenIABEventManager.Update).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace OnePF
{
    public static class OpenIAB
    {
        public static bool Pays;
        public static readonly Dictionary<string, string> Prices = new Dictionary<string, string>();

        public static OpenIABEventManager EventManager { get; internal set; }

        internal static readonly Queue<Action> answers = new Queue<Action>();

        public static void mapSku(string sku, string storeName, string storeSku) { }

        public static void init(Options options)
        {
            if (Pays) answers.Enqueue(() => OpenIABEventManager.billingSupportedEvent?.Invoke());
            else answers.Enqueue(() => OpenIABEventManager.billingNotSupportedEvent?.Invoke("No billing service"));
        }

        public static void unbindService() { }

        public static void queryInventory(string[] skus)
        {
            var inventory = new Inventory();
            foreach (var sku in skus)
                if (Pays && Prices.TryGetValue(sku, out var price)) inventory.skuMap[sku] = new SkuDetails { Sku = sku, Price = price };
            answers.Enqueue(() => OpenIABEventManager.queryInventorySucceededEvent?.Invoke(inventory));
        }

        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            var purchase = new Purchase { Sku = sku, OrderId = Guid.NewGuid().ToString() };
            if (Pays) answers.Enqueue(() => OpenIABEventManager.purchaseSucceededEvent?.Invoke(purchase));
            else answers.Enqueue(() => OpenIABEventManager.purchaseFailedEvent?.Invoke(3, "Billing unavailable"));
        }

        public static void consumeProduct(Purchase purchase)
        {
            answers.Enqueue(() => OpenIABEventManager.consumePurchaseSucceededEvent?.Invoke(purchase));
        }
    }

    public class OpenIAB_Android
    {
        public static readonly string STORE_GOOGLE = "com.google.play";
        public static readonly string STORE_AMAZON = "com.amazon.apps";
    }

    public class OpenIABEventManager : MonoBehaviour
    {
        public static Action billingSupportedEvent;
        public static Action<string> billingNotSupportedEvent;
        public static Action<Inventory> queryInventorySucceededEvent;
        public static Action<string> queryInventoryFailedEvent;
        public static Action<Purchase> purchaseSucceededEvent;
        public static Action<int, string> purchaseFailedEvent;
        public static Action<Purchase> consumePurchaseSucceededEvent;
        public static Action<string> consumePurchaseFailedEvent;

        void Awake() { OpenIAB.EventManager = this; }

        void OnDestroy() { OpenIAB.answers.Clear(); }

        void Update()
        {
            for (int n = OpenIAB.answers.Count; n > 0; n--) OpenIAB.answers.Dequeue()();
        }
    }

    public enum OptionsVerifyMode { VERIFY_SKIP, VERIFY_ONLY_KNOWN }

    public enum SearchStrategy { INSTALLER_THEN_BEST_FIT }

    public class Options
    {
        public int checkInventoryTimeoutMs;
        public int discoveryTimeoutMs;
        public bool checkInventory;
        public OptionsVerifyMode verifyMode;
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
        public string[] prefferedStoreNames = new string[0];
        public string[] availableStoreNames = new string[0];
        public SearchStrategy storeSearchStrategy;
    }

    public class Purchase
    {
        public string Sku;
        public string OrderId;
        public string OriginalJson = "{}";
        public int PurchaseState;

        public string Serialize() { return "{\"Sku\":\"" + Sku + "\",\"OrderId\":\"" + OrderId + "\"}"; }

        public override string ToString() { return Serialize(); }
    }

    public class SkuDetails
    {
        public string Sku;
        public string Price;
        public string PriceValue;
        public string Title;
        public string CurrencyCode;
        public string Description;
    }

    public class Inventory
    {
        internal readonly Dictionary<string, SkuDetails> skuMap = new Dictionary<string, SkuDetails>();
        readonly Dictionary<string, Purchase> purchaseMap = new Dictionary<string, Purchase>();

        public List<SkuDetails> GetAllAvailableSkus() { return new List<SkuDetails>(skuMap.Values); }
        public List<Purchase> GetAllPurchases() { return new List<Purchase>(purchaseMap.Values); }
        public List<string> GetAllOwnedSkus() { return new List<string>(purchaseMap.Keys); }
        public SkuDetails GetSkuDetails(string sku) { skuMap.TryGetValue(sku, out var d); return d; }
        public bool HasPurchase(string sku) { return purchaseMap.ContainsKey(sku); }
        public Purchase GetPurchase(string sku) { purchaseMap.TryGetValue(sku, out var p); return p; }
        public void ErasePurchase(string sku) { purchaseMap.Remove(sku); }
        public void AddPurchase(Purchase purchase) { purchaseMap[purchase.Sku] = purchase; }
    }
}
