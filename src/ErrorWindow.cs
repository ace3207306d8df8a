/// <summary>
/// Modal error message with a single OK button, filled from LangManager according to the error
/// type. Init sets the type and redraws. Start redraws again, so a window shown without Init still
/// shows the default NoConnection text. OK closes the window through OnWindowClose.
/// </summary>
public class ErrorWindow : BaseWindow
{
    public enum ErrorWindowType
	{
		NoConnection,
	    PaymentFailed
	}
	
	public tk2dUIItem OkButton;
	public TextMeshController HeaderTextmesh;
	public TextMeshController MessageTextMesh;
	
	private ErrorWindowType _type;
	
	public void Init(ErrorWindowType type)
	{
		_type = type;
        RefreshText();
	}
	
	void Start()
	{
		RefreshText();
	}
	
	void RefreshText()
	{
		string headerText = string.Empty;
		string messageText = string.Empty;
		// A type without a case leaves both texts empty.
		switch(_type)
		{
			case ErrorWindowType.NoConnection:
				headerText = LangManager.GetText(LangElement.NoConnectionWindowTitle);
				messageText = LangManager.GetText(LangElement.NoConnectionWindowText);
				break;
			case ErrorWindowType.PaymentFailed:
				headerText = LangManager.GetText(LangElement.InfoWindowHeader);
				messageText = LangManager.GetText(LangElement.PurchaseFailedMessage);
				break;
		}
		
		HeaderTextmesh.Text = headerText;
		MessageTextMesh.Text = messageText;
		
		HeaderTextmesh.Commit();
		MessageTextMesh.Commit();
	}
	
	protected override void OnEnable()
	{
		base.OnEnable();
		if (OkButton != null)
			OkButton.OnClickUIItem += OkButton_OnClickUIItem;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		if (OkButton != null)
			OkButton.OnClickUIItem -= OkButton_OnClickUIItem;
	}
	
	void OkButton_OnClickUIItem (tk2dUIItem obj)
	{
		OnWindowClose();
	}
}
