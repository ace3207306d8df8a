/*
 * Asks the player to rate the app and sends a screen-view analytics event on Start. Like opens the
 * platform store page when online, Dislike only reports the rate press, and Later or the close
 * button just close. Each path ends in CloseWindow, which calls the optional callback and then
 * closes the window.
 */
using UnityEngine;

public class EvaluationWindow : BaseWindow
{
	public tk2dUIItem LikeButton;
	public tk2dUIItem LaterButton;
    public tk2dUIItem DislikeButton;

	private System.Action _callback;

	public void Init(System.Action callback)
	{
		_callback = callback;
	}
	
	void Start()
	{
        SendOpenEvaluationAnalytics();
    }

    protected override void OnEnable()
	{
		base.OnEnable();
		LikeButton.OnClickUIItem += OnLikeButtonPressed;
        if(DislikeButton != null)
        {
            DislikeButton.OnClickUIItem += OnDislikeButtonPressed;
        }
		
		// Later reuses the close handler, so it closes without reporting a rate press.
		LaterButton.OnClickUIItem += OnCloseButtonClick;
	}
	
	protected override void OnDisable()
	{		
		base.OnDisable();
		LikeButton.OnClickUIItem -= OnLikeButtonPressed;
        if (DislikeButton != null)
        {
            DislikeButton.OnClickUIItem -= OnDislikeButtonPressed;
        }
		LaterButton.OnClickUIItem -= OnCloseButtonClick;
	}

	void OnLikeButtonPressed (tk2dUIItem sender)
	{
        if (Application.internetReachability == NetworkReachability.NotReachable)
        {
            // When offline, an error window is shown and this window stays open, with nothing
            // reported.
            ErrorWindow window = _windowsController.ShowWindow<ErrorWindow>(WindowType.Error);
            window.Init(ErrorWindow.ErrorWindowType.NoConnection);
        }
        else
        {
            var appID = "com.example.app";
            string url = "market://details?id=" + appID;
            if (Application.platform == RuntimePlatform.IPhonePlayer)
            {
                url = "itms-apps://itunes.apple.com/app/id000000000";
            }
            Application.OpenURL(url);
            
            ViralController.ReportAppRatePressed();
            CloseWindow();
            SendEvaluationAnalytics(0);
        }
	}

    /// <summary>
    /// Reports the same rate press as Like, but opens no store page and sends no click event.
    /// </summary>
    void OnDislikeButtonPressed(tk2dUIItem sender)
    {
        ViralController.ReportAppRatePressed();
        CloseWindow();
    }
    
    public void CloseWindow()
	{
		// The callback runs before OnWindowClose.
		if (_callback != null)
		{
			_callback();
		}
		OnWindowClose();
	}

    private void SendOpenEvaluationAnalytics()
    {
        AppController appController = AppController.GetInstance();

        AnalyticsEvent nEvent = new AnalyticsEvent();
        nEvent.event_id = "10.10";
        nEvent.event_name = "store score";
        nEvent.event_category = "screen view";
        nEvent.screen = "Store Score";

        appController.AnalyticsSender.SendEvent(nEvent);
    }

    private void SendEvaluationAnalytics(int value)
    {
        AppController appController = AppController.GetInstance();

        AnalyticsEvent nEvent = new AnalyticsEvent();
        nEvent.event_id = "10.9";
        nEvent.event_name = "store score";
        nEvent.event_category = "navigation";
        nEvent.event_label = "ok click";
        nEvent.screen = "Store Score";
        nEvent.event_value = value;

        appController.AnalyticsSender.SendEvent(nEvent);
    }

    protected override void OnCloseButtonClick(tk2dUIItem obj)
    {
        CloseWindow();
    }
}
