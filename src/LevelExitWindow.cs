/*
 * Asks whether to leave the current level. On Start it looks for a TaskController in the scene.
 * When one exists and the level type is not PayWall, it sends one screen-view analytics event
 * built from the attempt count, points, moves, stars, move limit and gold. The exit button reports
 * true and the cancel and close buttons report false through the callback given to Init, and then
 * the window closes.
 */
using UnityEngine;

public class LevelExitWindow : BaseWindow
{
    public tk2dUIItem levelExitButton;
    public tk2dUIItem cancelButton;

    private AnalyticsEvent _startEvent;

    /// <summary>
    /// Optional; with none set, the buttons only close the window. Init must run before a button
    /// press for the result to be delivered.
    /// </summary>
    private System.Action<bool> _callback;
    public void Init(System.Action<bool> callback)
    {
        _callback = callback;
    }

    public void Start()
    {
        TaskController taskController = FindObjectOfType(typeof(TaskController)) as TaskController;

        if (taskController != null)
        {
            SendAnalytics(taskController);
        }
    }

    private void PrepareEvent(TaskController taskController)
    {
        AppController appController = AppController.GetInstance(); 
        // On PayWall levels no event is built, so none is sent.
        if (appController.currentLevelVersion == LevelType.PayWall)
        {
            return;
        }
        TaskData taskData = taskController.GetCurrentTask();

        AnalyticsEvent e = new AnalyticsEvent();
        e.event_name = "view exit level screen";
        e.event_category = "screen view";
        e.screen = "level exit";
        e.event_id = "2.8";
        // Attempt count for this season, level and level type, as kept by UserDataHolder.
        e.event_count = UserDataHolder.GetLevelAttempt(appController.currentSeason, appController.currentLevel, appController.currentLevelVersion);
        e.event_value = taskController.GetCurrentPoints();
        e.value2 = taskController.GetAmountMoves();
        e.value3 = UserDataHolder.GetStarsForLevel(appController.currentSeason, appController.currentLevel);
        e.value4 = taskData.Moves; //max limit moves
        e.value5 = taskData.Gold;

        _startEvent = e;
    }

    private void SendAnalytics(TaskController taskController)
    {
        AppController appController = AppController.GetInstance();

        PrepareEvent(taskController);
        // _startEvent stays null when PrepareEvent returned early on a PayWall level.
        if (_startEvent != null)
        {
            appController.AnalyticsSender.SendEvent(_startEvent);
        }
    }

    protected override void OnEnable()
    {
        base.OnEnable();
        levelExitButton.OnClickUIItem += OnLevelExitButtonClick;
        cancelButton.OnClickUIItem += OnCancelButtonClick;
    }


    protected override void OnDisable()
    {
        base.OnDisable();
        levelExitButton.OnClickUIItem -= OnLevelExitButtonClick;
        cancelButton.OnClickUIItem -= OnCancelButtonClick;
    }

    protected override void OnCloseButtonClick(tk2dUIItem obj)
    {
        CloseWindow(false);
    }

    private void OnLevelExitButtonClick(tk2dUIItem obj)
    {
        EndExitLevelAnalytics();
        CloseWindow(true);
    }

    private void EndExitLevelAnalytics()
    {
    }

    private void OnCancelButtonClick(tk2dUIItem obj)
    {
        CloseWindow(false);
    }

    private void CloseWindow(bool isExitFromLevel)
    {
        // The callback is invoked first, then the window closes through the base class.
        if (_callback != null)
        {
            _callback(isExitFromLevel);
        }

        OnWindowClose();
    }
}
