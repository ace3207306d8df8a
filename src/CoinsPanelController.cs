/*
 * Keeps a coin counter label in sync with UserDataHolder and opens the bank window when the
 * counter is pressed. Both handlers are attached on enable and removed on disable. A press sends a
 * store-view analytics event and sets the transaction reason to simple before the window shows.
 */
using UnityEngine;

public class CoinsPanelController : MonoBehaviour 
{
	public TextMeshController CoinsText;
	public tk2dUIItem CoinsButton;
    public TaskController TaskController;

    private OffersController _actionsController;
	

	// Use this for initialization
	void Start () 
	{
		RefreshCoinsText ();
        _actionsController = AppController.GetInstance().ActionsController;
	}

	private void RefreshCoinsText()
	{
		CoinsText.Text = UserDataHolder.GetCoins ().ToString ();
		CoinsText.Commit ();
	}

    void OnEnable()
	{
		RefreshCoinsText();
		CoinsButton.OnClickUIItem += OnCoinsButtonPressed;
		UserDataHolder.OnCoinsChanged += OnCoinsChanged;
	}
	
	void OnDisable()
	{
		CoinsButton.OnClickUIItem -= OnCoinsButtonPressed;
        UserDataHolder.OnCoinsChanged -= OnCoinsChanged;
    }

    private void OnCoinsButtonPressed(tk2dUIItem obj)
    {
        SendOpenBankWindowAnalytics();
        AnalyticsSender.Reason = TransactionReason.Simple;
		
		BankWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank) as BankWindow;
		window.SetCallback(OnBankWindowClosed);
	}
	
	private void OnBankWindowClosed(bool buy)
	{
		if(!buy)
		{
		}
	}
	
	private void OnCoinsChanged()
	{
		RefreshCoinsText();
	}

    private void SendOpenBankWindowAnalytics()
    {
        AppController appController = AppController.GetInstance();

        var analytics = new AnalyticsEvent();
        analytics.event_id = "6.1";
        analytics.event_name = "view coin store";
        analytics.event_category = "screen view";
        analytics.event_label = "open store click";
        analytics.screen = "coin store";

        // Move figures are added only in scenes with a TaskController. value2 is the move count
        // from it, and value4 is the task's move count for the current level, looked up with the
        // default Normal level type.
        if (TaskController != null)
        {
            analytics.value2 = TaskController.GetAmountMoves();
            var taskData = appController.GetTaskForLevel(appController.currentSeason, appController.currentLevel);
            if (taskData != null)
            {
                analytics.value4 = taskData.Moves;
            }
        }
        appController.AnalyticsSender.SendEvent(analytics);
    }
}
