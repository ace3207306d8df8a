/*
 * Window with a price label and buy and replay buttons, whose click handlers are attached on
 * enable and detached on disable. Refresh writes the price into the label, using the label's
 * localized text as the format mask.
 */
using UnityEngine;

public class YetiWindow : BaseWindow 
{
	public TextMeshController PriceLabel;
	
	public tk2dUIItem BuyButton;

	public tk2dUIItem ReplayButton;

	void Start () 
	{
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		if (BuyButton != null)
		{
			BuyButton.OnClickUIItem += BuyButton_OnClickUIItem;
		}

		if (ReplayButton != null)
		{
			ReplayButton.OnClickUIItem += ReplayButton_OnClickUIItem;
		}
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		
		if (BuyButton != null)
		{
			BuyButton.OnClickUIItem -= BuyButton_OnClickUIItem;
		}

		if (ReplayButton != null)
		{
			ReplayButton.OnClickUIItem -= ReplayButton_OnClickUIItem;
		}
	}
	
	private void BuyButton_OnClickUIItem(tk2dUIItem obj)
	{
	}
	
	private void ReplayButton_OnClickUIItem(tk2dUIItem obj)
	{
	}

	public void Refresh()
	{
		if (PriceLabel != null)
		{
			// The localization component is switched off, and its Element is used only as the
			// format mask filled with Constants.YETI_CLEAR_PRICE.
			GUILocalizedText label = PriceLabel.GetComponent<GUILocalizedText>();
			if (label.enabled)
			{
				label.enabled = false;
			}

			PriceLabel.Text = string.Format(LangManager.GetText(label.Element), Constants.YETI_CLEAR_PRICE);
			PriceLabel.Commit();
		}
	}
}
