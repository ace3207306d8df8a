/*
 * Offers to buy back an escaped bird or to replay, reporting the choice through a bool callback
 * set by SetCallback. Buy reports true, while Replay and the close button report false. The window
 * is closed before the callback runs.
 */
using UnityEngine;
public class EscapedBirdWindow : BaseWindow
{
	public TextMeshController OfferLabel;
	public tk2dUIItem ReplayButton;
    public tk2dUIItem BuyButton;

	private System.Action<bool> _callback;
    // Use this for initialization
    void Start ()
	{
        RefreshLabel();
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		if (ReplayButton != null)
			ReplayButton.OnClickUIItem += ReplayButton_OnClickUIItem;
        if (BuyButton != null)
            BuyButton.OnClickUIItem += this.BuyButton_OnClickUIItem;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (ReplayButton != null)
            ReplayButton.OnClickUIItem -= ReplayButton_OnClickUIItem;
        if (BuyButton != null)
            BuyButton.OnClickUIItem -= this.BuyButton_OnClickUIItem;
    }

    protected override void OnCloseButtonClick(tk2dUIItem obj)
    {
        // The base close handling runs first, then false is reported.
        base.OnCloseButtonClick(obj);
        if (_callback != null)
        {
            _callback(false);
        }
    }

	private void ReplayButton_OnClickUIItem (tk2dUIItem obj)
	{	
		OnWindowClose();
		if(_callback!=null)
		{
			_callback(false);
		}
	}

    private void BuyButton_OnClickUIItem(tk2dUIItem obj)
    {
        OnWindowClose();
        if (_callback != null)
        {
            _callback(true);
        }
    }

    public void SetCallback(System.Action<bool> callback)
    {
        _callback = callback;
    }
    
    /// <summary>
    /// The label's GUILocalizedText element supplies a format string whose {0} receives
    /// Constants.RETURN_BIRD_PRICE. OfferLabel must carry that component, because otherwise
    /// GetComponent returns null and reading Element throws.
    /// </summary>
    public void RefreshLabel()
    {
        if(OfferLabel!=null)
        {
            GUILocalizedText localizedText = OfferLabel.GetComponent<GUILocalizedText>();
            OfferLabel.Text = string.Format(LangManager.GetText(localizedText.Element), Constants.RETURN_BIRD_PRICE);
            OfferLabel.Commit();
        }
    }
}
