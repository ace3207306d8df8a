/*
 * Shows one of three purchase offers and sells the matching package. Init stores the offer type
 * and callback, and Start runs after it to fill the header, message and price texts and show only
 * the icon for that type. The buy button asks the payment controller to purchase, then closes with
 * success true. The close button closes with false. Both paths pass the offer type to the optional
 * callback before the window closes.
 */
using UnityEngine;
using System;
using TellaVio;

public class OfferWindow: BaseWindow
{
	#region Properties

	[SerializeField]
	private tk2dUIItem _buyButton;

	[SerializeField]
	private TextMeshController _headerTextMesh;

	[SerializeField]
	private TextMeshController _messageTextMesh;

	[SerializeField]
	private TextMeshController _priceTextMesh;

	[SerializeField]
	private GameObject[] _offersIcon;

	/// <summary>
	/// Receives the offer type and whether the buy button was used; null is allowed and skipped.
	/// </summary>
	private Action<OfferType, bool> _callback;

	private OfferType _type;

	private PaymentController _paymentController;

	#endregion

	#region Window methods

	public void Init(OfferType type, Action<OfferType, bool> callback = null)
	{
		FindPaymentController ();

		_callback = callback;
		_type = type;
	}

	void Start()
	{
		// Start looks the payment controller up again in case Init has not run; the lookup only
		// happens while the field is still null.
		FindPaymentController ();

		RefreshTexts ();
		RefreshIcons ();
	}

	private void FindPaymentController()
	{
		if (_paymentController == null)
		{
			_paymentController = AppController.GetInstance ().PaymentController;
		}
	}

	private void RefreshTexts()
	{
		string messageText = string.Empty;
		string headerText = string.Empty;
		if (_type == OfferType.Novice)
		{
			messageText = LangManager.GetText (LangElement.OfferWindowMessage1);
			headerText = LangManager.GetText (LangElement.OfferWindowHeader1);
		}
		else if (_type == OfferType.HalfPrice)
		{
			string text = LangManager.GetText (LangElement.OfferWindowMessage2);
			messageText = string.Format (text, Constants.ACTION_2_COINS);
			headerText = LangManager.GetText (LangElement.OfferWindowHeader2);
		}
		else if (_type == OfferType.Double)
		{
			string text = LangManager.GetText (LangElement.OfferWindowMessage3);
			messageText = string.Format (text, Constants.ACTION_3_SPLIT_1, Constants.ACTION_3_SPLIT_2);
			headerText = LangManager.GetText (LangElement.OfferWindowHeader3);
		}

		_messageTextMesh.Text = messageText;
		_headerTextMesh.Text = headerText;

		// The price comes from the same type-to-package mapping the buy button uses, so the shown
		// price and the purchased package match.
		_priceTextMesh.Text = _paymentController.GetPriceForPackage (GetCurrentPurchaseType ());

		_messageTextMesh.Commit ();
		_headerTextMesh.Commit ();
		_priceTextMesh.Commit ();
	}

	public PurchaseType GetCurrentPurchaseType()
	{
		switch (_type)
		{
			case OfferType.Novice:
				return PurchaseType.Action1;

			case OfferType.HalfPrice:
				return PurchaseType.Action2;

			case OfferType.Double:
				return PurchaseType.Action3;

			default:
				Debug.LogError ("Cannot purchase type for: " + _type);
				return PurchaseType.Action1;
		}
	}

	private void RefreshIcons()
	{
		for (int i = 0; i < _offersIcon.Length; i++)
		{
			// Icons are matched by position, so the enum's numeric value picks the array slot and
			// _offersIcon must be ordered like OfferType. If no slot matches, every icon is
			// hidden.
			if ((int)_type == i)
			{
				_offersIcon[i].SetActive(true);
			}
			else
			{
				_offersIcon[i].SetActive(false);
			}
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable ();

		_buyButton.OnClickUIItem += OnBuyButtonClick;
	}

	protected override void OnDisable()
	{
		base.OnDisable ();

		_buyButton.OnClickUIItem -= OnBuyButtonClick;
	}

	protected override void OnCloseButtonClick(tk2dUIItem obj)
	{
		CloseWindow (_type, false);
	}

	private void OnBuyButtonClick(tk2dUIItem obj)
	{
		// Success true is reported as soon as the purchase is requested, without waiting for its
		// outcome.
		_paymentController.PurchaseItem (GetCurrentPurchaseType());

		CloseWindow (_type, true);
	}

	private void CloseWindow(OfferType type, bool success)
	{
		if (_callback != null)
			_callback (type, success);

		OnWindowClose ();
	}

	#endregion
}
