/*
 * Purchase button for one package type. It fills its price labels from the PaymentController and
 * raises OnPackageButtonPressed with its Type when clicked.
 */
using UnityEngine;

public class BasePackageButton : MonoBehaviour 
{
	public PurchaseType Type;
	
	[SerializeField]
	protected TextMeshController crossedPrice;
	
	[SerializeField]
	protected TextMeshController realPrice;

	[SerializeField]
	protected tk2dUIItem buttonPurchase;

    public event System.Action<PurchaseType> OnPackageButtonPressed;

    public virtual void Init()
    {
        var controller = AppController.GetInstance().PaymentController;
        realPrice.Text = controller.GetPriceForPackage(Type);
        realPrice.Commit();

        if (crossedPrice != null)
        {
            // The crossed-out label is optional; the old price shows two decimals, so 4.5 becomes
            // "4.50".
            crossedPrice.Text = controller.GetOldPrice(Type).ToString("F2");
            crossedPrice.Commit();
        }
    }

    /// <summary>
    /// Subscribing on enable and unsubscribing on disable keeps one click handler attached when the
    /// button is reactivated.
    /// </summary>
    protected virtual void OnEnable()
    {
        buttonPurchase.OnClickUIItem += buttonPurchase_OnClickUIItem;
    }

    protected virtual void OnDisable()
    {
        buttonPurchase.OnClickUIItem -= buttonPurchase_OnClickUIItem;
    }

    private void buttonPurchase_OnClickUIItem(tk2dUIItem obj)
    {
        if (OnPackageButtonPressed != null)
        {
            OnPackageButtonPressed(Type);
        }
    }
}
