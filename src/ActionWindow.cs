/*
 * Shows one purchase package with its price and coin amount, and starts the purchase when its
 * button is pressed. Init fills the labels and stores the package type and callback. The purchase
 * button and the close button both end in CloseWindow, which runs the callback and then the base
 * close sequence that destroys the window.
 */
using UnityEngine;
using System;

public class ActionWindow : BaseWindow
{

    public tk2dUIItem PurchaseButton;

    public TextMeshController Price;

    public TextMeshController Coins;

    private PurchaseType _type;

    private Action _callback;

    #region Init

    /// <summary>
    /// Call this after instantiating the window and before the purchase button can be pressed,
    /// because the button handler uses the _type stored here.
    /// </summary>
    public void Init(PurchaseType type, Action callback = null)
    {
        PaymentController paymentController = AppController.GetInstance().PaymentController;
        string price = paymentController.GetPriceForPackage(type);
        string coins = UserDataHolder.GetCoinsFromPurchaseType(type).ToString();
        Price.Text = price;
        Price.Commit();

        Coins.Text = coins;
        Coins.Commit();

        _type = type;
        _callback = callback;
    }
    #endregion

    #region Monobehaviour

    protected override void OnEnable()
    {
        base.OnEnable();
        PurchaseButton.OnClickUIItem += OnPurchaseButtonPressed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        PurchaseButton.OnClickUIItem -= OnPurchaseButtonPressed;
    }

    #endregion


    void OnPurchaseButtonPressed(tk2dUIItem obj)
    {
        PaymentController paymentController = AppController.GetInstance().PaymentController;
        paymentController.PurchaseItem(_type);
        SendStartTransactionAnalytics(_type);
        CloseWindow();

        
    }

    private void CloseWindow()
    {
        // The callback takes no arguments, so the caller cannot tell a purchase from a plain
        // close.
        if (_callback != null)
        {
            _callback();
        }

        OnWindowClose();
    }

    protected override void OnCloseButtonClick(tk2dUIItem obj)
    {
        CloseWindow();
    }
    
    
    private void SendStartTransactionAnalytics(PurchaseType type)
    {
        
    }
    
}
