// Stand-in for OpenIAB (in-app billing, namespace OnePF): no store. Billing is supported; the inventory
// query answers the details of each SKU that a caller has priced in OpenIAB.StandInPrices (empty unless a
// test's own call fills it) and leaves every other SKU unknown. A purchase FAILS as unpaid ("unpaid")
// unless a test's own code has set the stand-in-only switch OpenIAB.StandInPays. A paid purchase stays
// owned until it is consumed; only owned purchases can be consumed. StandIn.Reset clears the prices, the
// switch and the owned purchases. Callbacks are raised at once, inside the call.
using System;
using System.Collections.Generic;
using System.Globalization;

namespace OnePF
{
    public enum OptionsVerifyMode { VERIFY_EVERYTHING, VERIFY_SKIP, VERIFY_ONLY_KNOWN }

    public class Options
    {
        public Dictionary<string, string> storeKeys = new Dictionary<string, string>();
        public OptionsVerifyMode verifyMode;
    }

    public static class OpenIAB_Android
    {
        public static string STORE_GOOGLE = "com.google.play";
        public static string STORE_AMAZON = "com.amazon.apps";
    }

    public static class OpenIAB_iOS
    {
        public static string STORE = "appstore";
    }

    public class Purchase
    {
        public string Sku { get; internal set; }
        public string OrderId { get; internal set; }
    }

    public class SkuDetails
    {
        public string Sku { get; internal set; }
        public string Price { get; internal set; }
        public string PriceValue { get; internal set; }
        public string CurrencyCode { get; internal set; }
        public string Json { get; internal set; }
    }

    public class Inventory
    {
        internal Dictionary<string, SkuDetails> Details = new Dictionary<string, SkuDetails>();
        internal Dictionary<string, Purchase> Purchases = new Dictionary<string, Purchase>();

        public SkuDetails GetSkuDetails(string sku)
        {
            SkuDetails details;
            return Details.TryGetValue(sku, out details) ? details : null;
        }

        public List<string> GetAllOwnedSkus() { return new List<string>(Purchases.Keys); }

        public Purchase GetPurchase(string sku)
        {
            Purchase purchase;
            return Purchases.TryGetValue(sku, out purchase) ? purchase : null;
        }
    }

    public static class OpenIAB
    {
        /// Stand-in only: when true (set only by a test's own call) a purchase is paid; default false.
        public static bool StandInPays;
        /// Stand-in only: the store's price of each SKU, in US dollars; given only by a test's own call.
        public static readonly Dictionary<string, decimal> StandInPrices = new Dictionary<string, decimal>();
        private const string Currency = "USD";

        private static readonly List<Purchase> _owned = new List<Purchase>();
        private static int _lastOrder;

        public static void mapSku(string sku, string storeName, string storeSku) { }

        public static void init(Options options) { OpenIABEventManager.BillingSupported(); }

        public static void queryInventory(string[] skus)
        {
            var inventory = new Inventory();
            foreach (string sku in skus)
            {
                decimal price;
                if (!StandInPrices.TryGetValue(sku, out price))
                    continue;
                string value = price.ToString("0.00", CultureInfo.InvariantCulture);
                string text = value + " " + Currency;
                inventory.Details[sku] = new SkuDetails
                {
                    Sku = sku, Price = text, PriceValue = value, CurrencyCode = Currency,
                    Json = "{\"productId\":\"" + sku + "\",\"price\":\"" + text + "\",\"price_amount_micros\":"
                        + (long)(price * 1000000) + ",\"price_currency_code\":\"" + Currency + "\"}"
                };
            }
            foreach (Purchase purchase in _owned)
                inventory.Purchases[purchase.Sku] = purchase;
            OpenIABEventManager.QueryInventorySucceeded(inventory);
        }

        public static void purchaseProduct(string sku, string developerPayload = "")
        {
            if (!StandInPays)
            {
                OpenIABEventManager.PurchaseFailed(1, "unpaid");
                return;
            }
            _lastOrder++;
            var purchase = new Purchase { Sku = sku, OrderId = "standin-order-" + _lastOrder };
            _owned.Add(purchase);
            OpenIABEventManager.PurchaseSucceeded(purchase);
        }

        public static void consumeProduct(Purchase purchase)
        {
            if (_owned.Remove(purchase))
                OpenIABEventManager.ConsumePurchaseSucceeded(purchase);
            else
                OpenIABEventManager.ConsumePurchaseFailed("not owned");
        }

        public static void unbindService() { }

        internal static void StandInReset()
        {
            StandInPays = false;
            StandInPrices.Clear();
            _owned.Clear();
        }
    }

    public static class OpenIABEventManager
    {
        public static event Action billingSupportedEvent;
        public static event Action<string> billingNotSupportedEvent;
        public static event Action<Inventory> queryInventorySucceededEvent;
        public static event Action<string> queryInventoryFailedEvent;
        public static event Action<Purchase> purchaseSucceededEvent;
        public static event Action<int, string> purchaseFailedEvent;
        public static event Action<Purchase> consumePurchaseSucceededEvent;
        public static event Action<string> consumePurchaseFailedEvent;
        public static event Action<string> transactionRestoredEvent;
        public static event Action restoreSucceededEvent;
        public static event Action<string> restoreFailedEvent;

        // Raised by the OpenIAB stand-in only.
        internal static void BillingSupported() { billingSupportedEvent?.Invoke(); }
        internal static void QueryInventorySucceeded(Inventory i) { queryInventorySucceededEvent?.Invoke(i); }
        internal static void PurchaseSucceeded(Purchase p) { purchaseSucceededEvent?.Invoke(p); }
        internal static void PurchaseFailed(int code, string error) { purchaseFailedEvent?.Invoke(code, error); }
        internal static void ConsumePurchaseSucceeded(Purchase p) { consumePurchaseSucceededEvent?.Invoke(p); }
        internal static void ConsumePurchaseFailed(string error) { consumePurchaseFailedEvent?.Invoke(error); }
    }
}
