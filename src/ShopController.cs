/*
 * Wraps OpenIAB in-app billing in one persistent object whose state the static members share.
 * Awake keeps this instance and subscribes to OpenIAB events. Start maps each ShopItem name as the
 * SKU on Google, Amazon and iOS, adds Google public keys and initializes OpenIAB. Once billing is
 * reported supported, the inventory is queried, its SKU details are cached in AllItems and owned
 * SKUs are consumed. A purchase runs from BuyItem through purchase success to consume success,
 * which raises OnItemPurchaseSucceded; a purchase failure raises OnItemPurchaseFailed instead.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using OnePF;
using UnityEngine;

public class ShopController : MonoBehaviour
{
    private const string GOOGLE_PLAY = "com.android.vending";
    private const string AMAZON = "com.amazon.venezia";
    private const string YANDEX_STORE = "com.yandex.com";
    private const string T_STORE = "something";
    private const string SAMSUNG_APPs = "com.sec.android.app.samsungapps";
    private const string THIS_PACKAGE_NAME = "com.brileren.KK2";
    private const string NOKIA = "com.nokia.payment.iapenabler";

    /// <summary>
    /// Configured list tying each ShopTypes to its SKU name; its order sets the order of _sku.
    /// </summary>
    [SerializeField]
    private ShopItem[] Items;
    [SerializeField]
    private ItemStore[] Stores;    

    /// <summary>
    /// Set in Awake, and a later Awake replaces it. The static methods reach the configured lists
    /// through this instance.
    /// </summary>
    private static ShopController _singletone;
    private static ShopTypes _currentItem;
    /// <summary>
    /// False until OpenIAB reports billing supported; Init and BuyItem return early while it is
    /// false.
    /// </summary>
    private static bool _isSupported = false;
    private string[] _sku;
    /// <summary>
    /// Maps each SKU name to its details from the inventory query. Values can be null when the
    /// store returned no details, and the dictionary itself is null until Start runs.
    /// </summary>
    public static Dictionary<string, SkuDetails> AllItems { get; private set; }

    public static event Action<PurchaseData> OnItemPurchaseSucceded;
    public static event Action<ShopTypes> OnItemPurchaseFailed;
    public static event Action<string> OnBillingNotSupported;
    public static event Action OnQueryInventorySucceded;

    /// <summary>
    /// Set by BuyItem and cleared by listeners of the purchase events, such as PaymentController.
    /// </summary>
    public static bool IsProcessingPayment { get; set; }
    private static string _purchaseError;
    #region UnityMethods

    void Awake()
    {
        // Survives scene loads so the billing callbacks keep a receiver.
        DontDestroyOnLoad(gameObject);

        _singletone = this;

        OpenIABEventManager.billingSupportedEvent += onBillingSupported;
        OpenIABEventManager.billingNotSupportedEvent += onBillingNotSupported;
        OpenIABEventManager.queryInventorySucceededEvent += onQueryInventorySucceeded;
        OpenIABEventManager.queryInventoryFailedEvent += onQueryInventoryFailed;
        OpenIABEventManager.purchaseSucceededEvent += onPurchaseSucceded;
        OpenIABEventManager.purchaseFailedEvent += onPurchaseFailed;
        OpenIABEventManager.consumePurchaseSucceededEvent += onConsumePurchaseSucceeded;
        OpenIABEventManager.consumePurchaseFailedEvent += onConsumePurchaseFailed;
        OpenIABEventManager.transactionRestoredEvent += onTransactionRestored;
        OpenIABEventManager.restoreSucceededEvent += onRestoreSucceeded;
        OpenIABEventManager.restoreFailedEvent += onRestoreFailed;
    }

    void OnDestroy()
    {
        OpenIABEventManager.billingSupportedEvent -= onBillingSupported;
        OpenIABEventManager.billingNotSupportedEvent -= onBillingNotSupported;
        OpenIABEventManager.queryInventorySucceededEvent -= onQueryInventorySucceeded;
        OpenIABEventManager.queryInventoryFailedEvent -= onQueryInventoryFailed;
        OpenIABEventManager.purchaseSucceededEvent -= onPurchaseSucceded;
        OpenIABEventManager.purchaseFailedEvent -= onPurchaseFailed;
        OpenIABEventManager.consumePurchaseSucceededEvent -= onConsumePurchaseSucceeded;
        OpenIABEventManager.consumePurchaseFailedEvent -= onConsumePurchaseFailed;
        OpenIABEventManager.transactionRestoredEvent -= onTransactionRestored;
        OpenIABEventManager.restoreSucceededEvent -= onRestoreSucceeded;
        OpenIABEventManager.restoreFailedEvent -= onRestoreFailed;
       

        OpenIAB.unbindService();
    }    

    void Start()
    {
        // _sku keeps the item names in Items order and is the list passed to queryInventory.
        _sku = new string[Items.Length];
        // Created before OpenIAB.init, so it exists by the time billing support triggers Init,
        // which reads its Count.
        AllItems = new Dictionary<string, SkuDetails>(Items.Length);
        for (int i = 0; i < Items.Length; ++i)
        {
            OpenIAB.mapSku(Items[i].Name, OpenIAB_Android.STORE_GOOGLE, Items[i].Name);             
            OpenIAB.mapSku(Items[i].Name, OpenIAB_Android.STORE_AMAZON, Items[i].Name);
            OpenIAB.mapSku(Items[i].Name, OpenIAB_iOS.STORE, Items[i].Name); 
            
            _sku[i] = Items[i].Name;
        }                

        Options options = new Options();
        options.verifyMode = OptionsVerifyMode.VERIFY_EVERYTHING;
        // Only Google keys are passed on; iOS entries are matched and ignored.
        foreach (var store in _singletone.Stores)
        {
            switch (store.Type) //StoreTypes
            {
                case StoreTypes.Google:
                    options.storeKeys.Add(OpenIAB_Android.STORE_GOOGLE, store.PublicKey);
                    break;
                case StoreTypes.Ios:
                    break;
            }
        }
        OpenIAB.init(options);
    }

    public static void Init()
    {
        if (!_isSupported)
        {
            Debug.LogWarning("========>Init: Payment system NOT SUPPORTED!");
            return;
        }

        // Queries only while the cache is empty, so later calls reuse the cached details; entries
        // stored with null details still count as cached.
        if (AllItems.Count == 0)
        {
            OpenIAB.queryInventory(_singletone._sku);
        }        
    }

    private void onBillingSupported()
    { 
        _isSupported = true;
            // Chains straight into the inventory query.
            Init();
    }

    private void onBillingNotSupported(string error)
    {
        Debug.LogWarning("ShopController. Billing not supported: " + error);
        _isSupported = false;
        _purchaseError = error;
    }

    private void onQueryInventorySucceeded(Inventory inventory)
    {
        if (inventory == null)
        {
            Debug.Log("onQueryInventorySucceeded: inventory is null");
            return;
        }

        // Skipping known SKUs keeps Dictionary.Add from throwing on a duplicate key if the query
        // succeeds again.
        foreach (var curSku in _sku)
        {
            if (!AllItems.ContainsKey(curSku))
            {
                AllItems.Add(curSku, inventory.GetSkuDetails(curSku));
                if (inventory.GetSkuDetails(curSku) == null)
                {
                    Debug.Log(string.Format("inventory.GetSkuDetails({0}) is Null", curSku));
                }
                else
                {
                    Debug.Log(inventory.GetSkuDetails(curSku).ToString());
                }
            }
        }

        if (OnQueryInventorySucceded != null)
        {
            OnQueryInventorySucceded();
        }

        // Each owned SKU is consumed. A successful consume goes through onConsumePurchaseSucceeded
        // like a new purchase, so items left unconsumed earlier reach the listeners now.
        var items = inventory.GetAllOwnedSkus();

        Debug.Log("Query inventory succeeded: " + inventory);
        foreach (var curItem in items)
        {                     
            OpenIAB.consumeProduct(inventory.GetPurchase(curItem));

            Debug.Log("==> Purchase restored: " + curItem);                      
        }
    }

    private void onQueryInventoryFailed(string error)
    {        
        Debug.LogWarning("Query inventory failed: " + error);

    }

    private void onPurchaseSucceded(Purchase purchase)
    {        
        // Listeners hear of a purchase only after it is consumed, not at this point.
        OpenIAB.consumeProduct(purchase);
    }

    private void onPurchaseFailed(int errorCode, string error) 
    {         
        Debug.LogWarning("Purchase failed: " + error);
        if (OnItemPurchaseFailed != null)
        {
            // The failure callback names no item, so the type saved by the last BuyItem is
            // reported.
            OnItemPurchaseFailed(_currentItem);
        }
    }

    private void onConsumePurchaseSucceeded(Purchase purchase)
    {
        Debug.Log("Consume purchase succeded: " + purchase.Sku);
        if (OnItemPurchaseSucceded != null)
        {            
            // Only the first item whose name matches the SKU is reported; a SKU with no matching
            // item raises nothing.
            foreach (var item in Items)
            {
                if (item.Name == purchase.Sku)
                {
                    PurchaseData data = new PurchaseData();
                    data.Type = item.Type;
                    if (AllItems.ContainsKey(item.Name))
                    {
                        SkuDetails skuDetails = AllItems[item.Name];
                        if (skuDetails != null)
                        {
                            // The price comes from the SKU's JSON when present. Otherwise
                            // PriceValue is parsed as a whole number: "5" gives 5000000 micros,
                            // while "0.99" fails the parse and leaves 0.
                            if (!string.IsNullOrEmpty(skuDetails.Json))
                            {
                                data.ReadDataFromJson(skuDetails.Json);
                            }
                            else
                            {
                                data.CurrencyCode = skuDetails.CurrencyCode;

                                int priceValue = 0;
                                if (Int32.TryParse(skuDetails.PriceValue, out priceValue))
                                {
                                    data.PriceInMicros = priceValue * 1000000;
                                }
                            }
                        }
                    }
                    data.TransactionID = purchase.OrderId;
                    OnItemPurchaseSucceded(data);
                    break;
                }
            }
        }
    }

    private void onConsumePurchaseFailed(string error)
    {
        Debug.LogWarning("Consume purchase failed: " + error);
    }

    private void onTransactionRestored(string sku)
    {
        Debug.Log("Transaction restored: " + sku);
    }

    private void onRestoreSucceeded()
    {
        Debug.Log("Transactions restored successfully");
    }

    private void onRestoreFailed(string error)
    {
        Debug.Log("Transaction restore failed: " + error);
    }

    #endregion

    public static void BuyItem(ShopTypes type)
    {
        
        // When billing is unsupported, listeners get the last error from onBillingNotSupported,
        // which is null if no such error arrived.
        if (!_isSupported)
        {
            if(OnBillingNotSupported != null)
            {
                OnBillingNotSupported(_purchaseError);
            }
            return;
        }

        // Requests are dropped while a payment is in progress, or when no item has this type.
        if (!IsProcessingPayment && _singletone.Items.Any(x => x.Type == type))
        {
            var item = _singletone.Items.FirstOrDefault(x => x.Type == type);
            if (item != null)
            {
               
                _currentItem = type;

                Debug.Log("BuyItem! store name: " + item.Name);
                IsProcessingPayment = true;

                OpenIAB.purchaseProduct(item.Name, string.Empty);                        
            }
            else
            {
                Debug.LogError("Unknown shop type: " + type); 
            }
        }    
    }

    /// <summary>
    /// Returns the store's display price for the first item of this type that has details. Before
    /// the query, or without details, it returns an empty string, which PaymentController replaces
    /// with its default.
    /// </summary>
    public static string GetPriceForItem(ShopTypes type)
    {
        string price = string.Empty;
        if (AllItems != null)
        {
            foreach (var item in _singletone.Items) //ShopItem
            {
                if (item.Type == type && AllItems.ContainsKey(item.Name) &&
                    AllItems[item.Name] != null)
                {
                    price = AllItems[item.Name].Price;
                    break;
                }
            }
        }

        return price;
    }

    /// <summary>
    /// Both quitting and destroying unbind the OpenIAB service.
    /// </summary>
    void OnApplicationQuit()
    {
        OpenIAB.unbindService();
    }

    /// <summary>
    /// Unlike GetPriceForItem, this does not stop at the first match, so the last matching item
    /// wins. The text is parsed with the current culture; a failed parse logs an error and TryParse
    /// sets priceValue to 0.
    /// </summary>
    public static double GetPriceValueForItem(ShopTypes type)
    {
        double priceValue = 0;

        if(AllItems != null)
        {
            foreach (var item in _singletone.Items)
            {
                if (item.Type == type && AllItems.ContainsKey(item.Name) &&
                    AllItems[item.Name] != null)
                {
                    if (!double.TryParse(AllItems[item.Name].PriceValue, out priceValue))
                    {
                        Debug.LogError(string.Format("cannot parse price for item {0}, priceValue: {1}", item.Name, AllItems[item.Name].PriceValue));
                    }
                }
            }
        }

        return priceValue;
    }
}
