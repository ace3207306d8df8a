/// <summary>
/// Confirms leaving the game, and both buttons invoke the optional callback. Cancel closes the
/// window first and then invokes it. Exit invokes it, sends a close-app analytics event and calls
/// Application.Quit without closing the window.
/// </summary>
public class ExitWindow : BaseWindow
{
    public tk2dUIItem exitGameButton;
	public tk2dUIItem cancelButton;
    
    private System.Action _callback;
    
    public void SetCallback(System.Action callback)
    {
        _callback = callback;
    }
    
	protected override void OnEnable()
	{
		base.OnEnable();
		cancelButton.OnClickUIItem += OnCloseWindowButtonClick;
		exitGameButton.OnClickUIItem += OnExitGameButtonClick;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		cancelButton.OnClickUIItem -= OnCloseWindowButtonClick;
		exitGameButton.OnClickUIItem -= OnExitGameButtonClick;
	}
    
    protected void OnCloseWindowButtonClick(tk2dUIItem obj)
    {
        OnWindowClose();
        
        if (_callback != null)
        {
            _callback();
        }
    }
    
    protected void OnExitGameButtonClick(tk2dUIItem obj)
    {
        if (_callback != null)
        {
            _callback();
        }
        
        SendExit();
        
        // Application.Quit has no effect in the Unity Editor, so there the window stays open.
        UnityEngine.Application.Quit();
    }

    private void SendExit()
    {
        AppController appController = AppController.GetInstance();

        AnalyticsEvent nEvent = new AnalyticsEvent();
        nEvent.event_name = "close app";
        nEvent.event_category = "navigation";
        nEvent.screen = "settings";
        nEvent.event_id = "10.17";

        appController.AnalyticsSender.SendEvent(nEvent);
    }

}
