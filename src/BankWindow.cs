/*
 * Coin store window that lists package buttons, starts a purchase when one is pressed, and sends
 * analytics for opening the store and for each buy click. Package buttons are wired in OnEnable
 * and re-initialised on Start and whenever the payment controller reports a successful inventory
 * query. Every purchase press and close press goes through CloseWindow. CloseWindow passes the
 * callback true for a purchase and false for a close, then the base close sequence destroys the
 * window.
 */
using System;
using DG.Tweening;
using UnityEngine;

public class BankWindow : BaseWindow
{
    /// <summary>
    /// Each entry is subscribed in OnEnable and unsubscribed in OnDisable. Entries swapped in while
    /// the window is enabled are not subscribed, and the replaced ones are never unsubscribed.
    /// </summary>
    public BasePackageButton[] _buttons;

    private Action<bool> _callback;

    #region MonoBehaviour

    private void Start()
    {
        // Start runs once per instance, so the open event is sent once per window even if the
        // window is disabled and enabled again.
        RefreshWindow();
        SendBankWindowOpenedAnalytics();
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        AppController.GetInstance().PaymentController.OnQueryInventorySucceded += OnQueryInventorySucceded;
        foreach (BasePackageButton packageButton in _buttons)
        {
            packageButton.OnPackageButtonPressed += OnPackageButtonPressed;
        }
    }



    protected override void OnDisable()
    {
        base.OnDisable();
        AppController.GetInstance().PaymentController.OnQueryInventorySucceded -= OnQueryInventorySucceded;
        foreach (BasePackageButton packageButton in _buttons)
        {
            packageButton.OnPackageButtonPressed -= OnPackageButtonPressed;
        }
    }

    #endregion

    private void OnPackageButtonPressed(PurchaseType obj)
    {
        AppController.GetInstance().PaymentController.PurchaseItem(obj);
        SendStartTransactionAnalytics(obj);
        // The window closes as soon as the purchase is started, not when it completes; true tells
        // the callback that a package was chosen.
        CloseWindow(true);
    }

    public void SetCallback(Action<bool> callback)
    {
        _callback = callback;
    }

    protected override void OnCloseButtonClick(tk2dUIItem obj)
    {
        CloseWindow(false);
    }

    void OnQueryInventorySucceded()
    {
        RefreshWindow();
    }


    public void RefreshLabel()
    {
    }

    public void RefreshWindow()
    {
        RefreshLabel();
        foreach (BasePackageButton packageButton in _buttons)
        {
            packageButton.Init();
        }
    }

    public void CloseWindow(bool buy)
    {
        if (_callback != null)
        {
            _callback(buy);
        }
        OnWindowClose();
    }

    private void SendBankWindowOpenedAnalytics()
    {
        var controller = AppController.GetInstance();
        AnalyticsEvent ev = new AnalyticsEvent();
        ev.event_id = "6.2"; 
        ev.event_name = "view coin store";
        ev.event_category = "screen view";
        ev.screen = "coin store";
        // The label and value6 depend on why the store was opened. Simple sets no value6, and a
        // reason without a case leaves both unset.
        switch (AnalyticsSender.Reason)
        {
            case TransactionReason.Item:
                ev.event_label = "need coins for items";
                ev.value6 = UserDataHolder.GetBonusTransactionPrice(AnalyticsSender.Item);
                break;
            case TransactionReason.Lives:
                ev.event_label = "need coins for attempts";
                ev.value6 = Constants.LIVES_PRICE;
                break;
            case TransactionReason.Moves:
                ev.event_label = "need coins for moves";
                ev.value6 = Constants.MOVES_PRICE;
                break;
            case TransactionReason.Season:
                ev.event_label = "need coins for season unlock";
                ev.value6 = Constants.SEASON_PRICE;
                break;
            case TransactionReason.Simple:
                ev.event_label = "get coins";
                break;
        }

        // Move fields are filled only when a TaskController exists in the scene; value4 also needs
        // task data for the current season and level.
        TaskController taskController = FindObjectOfType<TaskController>();
        if (taskController != null)
        {
            ev.value2 = taskController.GetAmountMoves();
            TaskData data = controller.GetTaskForLevel(controller.currentSeason, controller.currentLevel, LevelType.Normal);
            if (data != null)
            {
                ev.value4 = data.Moves;
            }
        }
        controller.AnalyticsSender.SendEvent(ev);
    }

    private void SendStartTransactionAnalytics(PurchaseType type)
    {
        var controller = AppController.GetInstance();
        AnalyticsEvent ev = new AnalyticsEvent();
        ev.event_name = "click buy";
        ev.event_category = "transaction";
        ev.screen = "coin store";
        ev.event_id = "6.4";
        // Default price in cents, rounded; 0.99 gives 99.
        ev.event_value = Mathf.RoundToInt(controller.PaymentController.GetDefaultPrice(type)*100); 
        // value6 comes from the item recorded in AnalyticsSender, whatever the reason.
        ev.value6 = AnalyticsSender.GetPriceOpenItem(AnalyticsSender.Item);

        switch (AnalyticsSender.Reason)
        {
            case TransactionReason.Item:
                ev.event_label = "get coins for item";
                break;
            case TransactionReason.Lives:
                ev.event_label = "get coins for attempts";
                break;
            case TransactionReason.Moves:
                ev.event_label = "get coins for moves";
                break;
            case TransactionReason.Season:
                ev.event_label = "get coins for season unlock";
                break;
            case TransactionReason.Simple:
                ev.event_label = "get coins";
                break;
        }
        
        TaskController taskController = FindObjectOfType(typeof(TaskController)) as TaskController;
        // value2 and value4 are set only when a TaskController exists in the scene.
        if (taskController != null)
        {
            TaskData data = taskController.GetCurrentTask();
            ev.value2 = taskController.GetAmountMoves();
            ev.value4 = data.Moves;
        }
        // value3 is the coin amount of the chosen package, and value5 is the bonus count for the
        // recorded item.
        ev.value3 = UserDataHolder.GetCoinsFromPurchaseType(type);
        ev.value5 = AppController.GetInstance().PaymentController.GetBonusCount(AnalyticsSender.Item);
        controller.AnalyticsSender.SendEvent(ev);
    }



}
