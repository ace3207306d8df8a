/*
 * Window shown after losing a level. Init must be called before Start: it captures the level type
 * and the TaskController's task values, which Start uses to fill the title, the task nodes and the
 * replay button label. On Normal levels, replay restarts the battle when lives remain; otherwise
 * it sends an analytics event and opens the buy-lives window. On any other level type, replay
 * loads the map scene, as the close button does.
 */
using System.Collections.Generic;
using UnityEngine;


public class LooseWindow : BaseWindow
{
	public TextMeshController WindowTitle;
	
	public tk2dUIItem ReplayButton;
	public TextMeshController ReplayButtonText;
	
	public TaskPanelNode[] TaskNodes;

    private TaskController _taskController;
    private List<LevelTarget> _taskValues;
    private System.Action<bool> _callback;

    /// <summary>
    /// Captured in Init; it decides both the replay label and what replay does.
    /// </summary>
    private LevelType _levelType; 

    public void Init(TaskController taskController)
	{
        _levelType = AppController.GetInstance().currentLevelVersion;
        _taskController = taskController;
        _taskValues = _taskController.GetTaskValues();
	}
	
	private void Start()
	{
		
		RefreshTitle();
		RefreshTasks();

		LangElement textId = LangElement.LooseWindowReplayButton;
        if (_levelType == LevelType.PayWall) {
            textId = LangElement.LooseWindowBackButton;
        }
        ReplayButtonText.Text = LangManager.GetText(textId);
        ReplayButtonText.Commit();
    }
	
	protected override void OnEnable()
	{
		base.OnEnable();
		
		ReplayButton.OnClickUIItem += OnReplayButtonClick;
    }
	
	protected override void OnDisable()
	{
		base.OnDisable();
		
		ReplayButton.OnClickUIItem -= OnReplayButtonClick;
    }
	
    public void RefreshTitle()
    {
		if (WindowTitle != null)
		{
			// The level number is shown from 1, so enumeration 0 gives "1".
			string level = (AppController.GetInstance().GetCurrentLevelEnumeration() + 1).ToString();
			string title = string.Format(LangManager.GetText(LangElement.LooseWindowTitle), level);
			
			WindowTitle.Text = title;
			WindowTitle.Commit ();
		}
    }
	
	public void RefreshTasks()
	{
        // With no task values, the nodes are left as they are.
        if (_taskValues == null || _taskValues.Count == 0) {
            return;
        }

        // Each task value gets one node; extra nodes are hidden, and values beyond the node count
        // are not shown.
        for (int i = 0; i < TaskNodes.Length; i++) {
            if (i < _taskValues.Count) {
                TaskNodes[i].gameObject.SetActive(true);
                TaskNodes[i].Init(_taskValues[i]);
            }
            else {
                TaskNodes[i].gameObject.SetActive(false);
            }
        }
	}
	
    private void OnReplayButtonClick(tk2dUIItem sender)
    {
        if (_levelType == LevelType.Normal)
        {
            if (UserDataHolder.GetLives() > 0)
            {
                // The replay reason is set on the analytics sender before the battle starts.
                AppController.GetInstance().AnalyticsSender.FReplayReason = FieldReplayReason.LoseGame;
                AppController.GetInstance().StartBattle();

                OnWindowClose();
            }
            else {

                // Without lives, this window stays open and the buy-lives window opens with the
                // retry reason.
                SendBuyLivesOnReplayAnalytics();

                BuyLivesWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.BuyLives) as BuyLivesWindow;
                window.Init(false, BuyLivesReason.Retry);
            }
        }
		else
		{
			AppController.GetInstance().LoadSceneAsync("map");
            OnWindowClose();
        }
    }

    protected override void OnCloseButtonClick(tk2dUIItem obj)
    {
        AppController.GetInstance().LoadSceneAsync("map");
        OnWindowClose();
    }

    private void SendBuyLivesOnReplayAnalytics() {

        AppController appController = AppController.GetInstance();

        AnalyticsEvent e = new AnalyticsEvent();
        e.event_id = "5.2";
        e.event_name = "view attempt store";
        e.event_category = "screen view";
        e.event_label = "block retry level";
        e.screen = "attempt store";
        // value2 is the restore-time constant minus the lives timer, truncated to int.
        e.value2 = (int)(Constants.LIVE_RESTORE_TIME - UserDataHolder.GetTimer());
        
        appController.AnalyticsSender.SendEvent(e);

    }
}
