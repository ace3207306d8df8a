/*
 * Shows the current level's task from the scene's TaskController. It closes itself after
 * Constants.LEVEL_TASKS_WINDOW_TIME_DELAY seconds or at the first mouse press, whichever comes
 * first.
 */
using UnityEngine;

public class LevelTasksWindow : BaseWindow
{
	public TaskPanelController TaskPanel;
	
	private float _showTime = 0;
	
	private void Start()
	{
		int season = AppController.GetInstance().currentSeason;
		int level = AppController.GetInstance().currentLevel;
		
		TaskController taskController = FindObjectOfType(typeof(TaskController)) as TaskController;
		// A TaskController must be in the scene, since GetCurrentTask is called on it without a
		// null check.
		TaskData taskData = taskController.GetCurrentTask();
		if(TaskPanel != null)
		{
			TaskPanel.Init(taskData);
		}
	}
	
	private void Update()
	{
		_showTime += Time.deltaTime;
		if (_showTime >= Constants.LEVEL_TASKS_WINDOW_TIME_DELAY || Input.GetMouseButtonDown(0)) 
		{
			OnWindowClose();
		}
	}
}
