/*
 * Connects game purchase requests and results to the billing layer in ShopController. PurchaseItem
 * converts a PurchaseType to a ShopTypes and starts a purchase. The results come back through
 * ShopController's static events, which this component hears only between OnEnable and OnDisable.
 * A success clears the shared IsProcessingPayment flag, records the purchase, reports its price,
 * shows reward windows, sends an analytics event and raises OnItemPurchased. A failure clears the
 * flag, sends analytics and shows an error window. Price lookups prefer the store's data and fall
 * back to the hard-coded defaults.
 */
using System;
using UnityEngine;

public class PaymentController : MonoBehaviour
{
    //Default money kophs for item
    private const float PRICE_1 = 1.99f; 
    private const float PRICE_2 = 8.99f; 
    private const float PRICE_3 = 14.99f;
    private const float PRICE_4 = 18.99f; 
    private const float PRICE_ACTION_1 = 0.99f;
    private const float PRICE_ACTION_2 = 6.99f;
    private const float PRICE_ACTION_3 = 14.99f;

    /// <summary>
    /// The default prices above are shown with this symbol whenever the store has no price for an
    /// item.
    /// </summary>
    private const string DEFAULT_CURRENCY = "$";

    public event Action OnQueryInventorySucceded;
    public event Action<PurchaseType> OnItemPurchased;

    /// <summary>
    /// Asks ShopController to query the store inventory; that call does nothing until billing is
    /// reported supported, and nothing once prices are already cached.
    /// </summary>
    public void Init()
    {
        ShopController.Init();
    }

    private void OnEnable()
    {
        ShopController.OnItemPurchaseSucceded += OnItemPurchaseSucceded;
        ShopController.OnItemPurchaseFailed += OnItemPurchaseFailed;        
        ShopController.OnQueryInventorySucceded += OnShopQueryInventorySucceded;
    }

    private void OnDisable()
    {
        ShopController.OnItemPurchaseSucceded -= OnItemPurchaseSucceded;
        ShopController.OnItemPurchaseFailed -= OnItemPurchaseFailed;
        ShopController.OnQueryInventorySucceded -= OnShopQueryInventorySucceded;
    }

    /// <summary>
    /// Relays the inventory event so callers can refresh prices once store data is cached.
    /// </summary>
    private void OnShopQueryInventorySucceded()
    {
        if (OnQueryInventorySucceded != null)
        {
            OnQueryInventorySucceded();
        }
    }

    private void OnItemPurchaseFailed(ShopTypes shopType)
    {        
        // Clearing the flag lets ShopController.BuyItem accept the next purchase; until then it
        // ignores new requests.
        ShopController.IsProcessingPayment = false;
        SendFailedTransactionAnalytics(shopType);

        var window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Error) as ErrorWindow;
        window.Init(ErrorWindow.ErrorWindowType.PaymentFailed);
    }

    private void OnItemPurchaseSucceded(PurchaseData obj)
    {
        ShopController.IsProcessingPayment = false;
        // A ShopTypes with no case here maps to CoinsPackage1.
        PurchaseType itemType = GetPurchaseTypeFromShopType(obj.Type);

        UserDataHolder.AddPurchase(itemType);
        // The reported price is the store's numeric price when it is above zero, and the default
        // price otherwise.
        AppController.GetInstance().ActionsController.ReportPurchase(itemType, (float)GetPriceValueForPackage(itemType));

        RewardWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Reward) as RewardWindow;
        window.Init(RewardTypes.Coins, UserDataHolder.GetCoinsFromPurchaseType(itemType));
        // Action1 also grants one of every booster in a second reward window, on top of the coins.
        if (itemType == PurchaseType.Action1)
        {
            RewardWindow window2 = AppController.GetInstance().WindowsController.ShowWindow<RewardWindow>(WindowType.Reward);
            window2.Init(RewardTypes.AllBoosters, 1);
        }
        SendSuccessTransactionAnalytics(obj);
        if (OnItemPurchased != null)
        {
            OnItemPurchased(itemType);
        }
    }

    /// <summary>
    /// Builds event 6.5 from the current AnalyticsSender reason and item, the task's move counts
    /// when a TaskController is in the scene, the package's coins and its default price in cents.
    /// </summary>
    private void SendSuccessTransactionAnalytics(PurchaseData purchase)
    {
        PurchaseType itemType = GetPurchaseTypeFromShopType(purchase.Type);
        var controller = AppController.GetInstance();


        AnalyticsEvent data = new AnalyticsEvent();
        data.event_name = "successful transaction";
        data.event_category = "transaction";
        data.screen = "coin store";

        data.value6 = AnalyticsSender.GetPriceOpenItem(AnalyticsSender.Item);

        // A reason with no case leaves event_label unset; only Action also changes the screen.
        switch (AnalyticsSender.Reason)
        {
            case TransactionReason.Item:
                data.event_label = "get coins for item";
                break;
            case TransactionReason.Lives:
                data.event_label = "get coins for attempts";
                break;
            case TransactionReason.Moves:
                data.event_label = "get coins for moves";
                break;
            case TransactionReason.Season:
                data.event_label = "get coins for season unlock";
                break;
            case TransactionReason.Simple:
                data.event_label = "get coins";
                break;
            case TransactionReason.Action:
                data.event_label = "special offer";
                data.screen = "coin offer";
                break;
        }

        // Without a TaskController in the scene, value2 and value4 keep their defaults.
        TaskController ctrl = FindObjectOfType(typeof(TaskController)) as TaskController;
        if (ctrl != null)
        {
            TaskData task = ctrl.GetCurrentTask();
            data.value2 = ctrl.GetAmountMoves();
            data.value4 = task.Moves;
        }
        data.event_id = "6.5";
        data.value3 = UserDataHolder.GetCoinsFromPurchaseType(itemType);
        data.coin_operations = UserDataHolder.GetCoinsFromPurchaseType(itemType);
        data.item_operations = 0;
        // The outgoing transaction id is read first and then advanced, so each success event
        // carries its own count.
        data.event_count = controller.AnalyticsSender.GetOutTransactionId();
        controller.AnalyticsSender.IncreaseOutTransactionId();
        // Default price in cents, rounded to absorb float error: 1.99 gives 199 and 14.99 gives
        // 1499. The store's own price is not used here.
        data.event_value = Mathf.RoundToInt(controller.PaymentController.GetDefaultPrice(itemType) * 100);
        data.value5 = GetBonusCount(AnalyticsSender.Item);
        
        controller.AnalyticsSender.SendEvent(data);
    }

    /// <summary>
    /// Builds event 6.6 the same way as the success event, but sets no event_count, coin_operations
    /// or item_operations; the transaction id is still advanced.
    /// </summary>
    private void SendFailedTransactionAnalytics(ShopTypes shopType)
    {
        PurchaseType itemType = GetPurchaseTypeFromShopType(shopType);
        var controller = AppController.GetInstance();

        AnalyticsEvent data = new AnalyticsEvent();
        data.event_name = "canceled transaction";
        data.event_category = "transaction";
        data.screen = "coin store";

        data.value6 = AnalyticsSender.GetPriceOpenItem(AnalyticsSender.Item);

        switch (AnalyticsSender.Reason)
        {
            case TransactionReason.Item:
                data.event_label = "get coins for item";
                break;
            case TransactionReason.Lives:
                data.event_label = "get coins for attempts";
                break;
            case TransactionReason.Moves:
                data.event_label = "get coins for moves";
                break;
            case TransactionReason.Season:
                data.event_label = "get coins for season unlock";
                break;
            case TransactionReason.Simple:
                data.event_label = "get coins";
                break;
            case TransactionReason.Action:
                data.event_label = "special offer";
                data.screen = "coin offer";
                break;
        }

        TaskController ctrl = FindObjectOfType(typeof(TaskController)) as TaskController;
        if (ctrl != null)
        {
            TaskData task = ctrl.GetCurrentTask();
            data.value2 = ctrl.GetAmountMoves();
            data.value4 = task.Moves;
        }
        data.event_id = "6.6";
        data.value3 = UserDataHolder.GetCoinsFromPurchaseType(itemType);
        controller.AnalyticsSender.IncreaseOutTransactionId();
        data.event_value = Mathf.RoundToInt(controller.PaymentController.GetDefaultPrice(itemType) * 100);
        data.value5 = GetBonusCount(AnalyticsSender.Item);
        controller.AnalyticsSender.SendEvent(data);
    }

    public void PurchaseItem(PurchaseType type)
    {
        ShopController.BuyItem(GetShopTypeFromPurchaseType(type));
    }

    /// <summary>
    /// This mapping and the one below are inverses for the seven listed pairs; any other value maps
    /// to the first coins package.
    /// </summary>
    private ShopTypes GetShopTypeFromPurchaseType(PurchaseType type)
    {
        switch (type)
        {
            case PurchaseType.CoinsPackage1:
                return ShopTypes.Coins1;

            case PurchaseType.CoinsPackage2:
                return ShopTypes.Coins2;

            case PurchaseType.CoinsPackage3:
                return ShopTypes.Coins3;

            case PurchaseType.CoinsPackage4:
                return ShopTypes.Coins4;

            case PurchaseType.Action1:
                return ShopTypes.Action1;

            case PurchaseType.Action2:
                return ShopTypes.Action2;

            case PurchaseType.Action3:
                return ShopTypes.Action3;

            default:
                return ShopTypes.Coins1;
        }
    }

    private PurchaseType GetPurchaseTypeFromShopType(ShopTypes type)
    {
        switch (type)
        {
            case ShopTypes.Coins1:
                return PurchaseType.CoinsPackage1;

            case ShopTypes.Coins2:
                return PurchaseType.CoinsPackage2;

            case ShopTypes.Coins3:
                return PurchaseType.CoinsPackage3;

            case ShopTypes.Coins4:
                return PurchaseType.CoinsPackage4;

            case ShopTypes.Action1:
                return PurchaseType.Action1;

            case ShopTypes.Action2:
                return PurchaseType.Action2;

            case ShopTypes.Action3:
                return PurchaseType.Action3;

            default:
                return PurchaseType.CoinsPackage1;
        }
    }

    /// <summary>
    /// Returns the store's formatted price, or the default with two decimals and the currency
    /// symbol, e.g. "8.99 $" for CoinsPackage2; F2 uses the current culture's decimal mark.
    /// </summary>
    public string GetPriceForPackage(PurchaseType type)
    {
        string priceString = ShopController.GetPriceForItem(GetShopTypeFromPurchaseType(type));
        if (!string.IsNullOrEmpty(priceString))
        {
            return priceString;
        }

        return GetDefaultPrice(type).ToString("F2") + " " + DEFAULT_CURRENCY;
    }

    /// <summary>
    /// Types with no case cost 0.
    /// </summary>
    public float GetDefaultPrice(PurchaseType type)
    {
        switch (type)
        {
            case PurchaseType.CoinsPackage1:
                return PRICE_1;
            case PurchaseType.CoinsPackage2:
                return PRICE_2;
            case PurchaseType.CoinsPackage3:
                return PRICE_3;
            case PurchaseType.CoinsPackage4:
                return PRICE_4;
            case PurchaseType.Action1:
                return PRICE_ACTION_1;
            case PurchaseType.Action2:
                return PRICE_ACTION_2;
            case PurchaseType.Action3:
                return PRICE_ACTION_3;
            default:
                return 0;
        }
    }

    /// <summary>
    /// Odd-numbered packages give 3 bonuses and even-numbered ones give 9; None and any other value
    /// give 0.
    /// </summary>
    public int GetBonusCount(TransactionItem item)
    {
        switch (item)
        {
            case TransactionItem.None:
                return 0;
            case TransactionItem.Package1:
                return 3;
            case TransactionItem.Package2:
                return 9;
            case TransactionItem.Package3:
                return 3;
            case TransactionItem.Package4:
                return 9;
            case TransactionItem.Package5:
                return 3;
            case TransactionItem.Package6:
                return 9;
            case TransactionItem.Package7:
                return 3;
            case TransactionItem.Package8:
                return 9;
            default:
                return 0;
        }
    }

    /// <summary>
    /// A store value of 0 falls back to the default. ShopController returns 0 when it has no
    /// parsable price.
    /// </summary>
    public double GetPriceValueForPackage(PurchaseType type)
    {
        double priceVal = ShopController.GetPriceValueForItem(GetShopTypeFromPurchaseType(type));
        if (priceVal > 0f)
        {
            return priceVal;
        }

        return GetDefaultPrice(type);
    }

    /// <summary>
    /// Scales the price of CoinsPackage1 by the package size: 5, 10 or 15 for packages 2 to 4, and
    /// 1 for the rest. With the default 1.99, CoinsPackage3 gives 19.9.
    /// </summary>
    public double GetOldPrice(PurchaseType type)
    {        
        int multiplier = 1;
        switch (type)
        {
            case PurchaseType.CoinsPackage2:
                multiplier = 5;
                break;
            case PurchaseType.CoinsPackage3:
                multiplier = 10;
                break;
            case PurchaseType.CoinsPackage4:
                multiplier = 15;
                break;
        }

        return GetPriceValueForPackage(PurchaseType.CoinsPackage1) * multiplier;
    }
}
