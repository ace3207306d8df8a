/*
 * Window shown before a level, with a task panel, stars earned so far, and numbered place labels
 * on top of the inherited friends leaderboard. Init reads the current season and level from
 * AppController and draws the leaderboard from cache. When online and logged in, it also requests
 * fresh best scores, whose arrival redraws the leaderboard through the base class's subscription.
 * Start fills the title, stars and place labels.
 */
using UnityEngine;

[System.Serializable]
public class LevelStartWindowTaskData
{
	public TextMeshController TargetText;
	public tk2dSprite TargetIcon;
}

public class LevelStartWindow : LevelMiniTopWindow
{
	public TaskPanelController TaskPanel;
	public tk2dSprite[] Stars;
	public LevelStartWindowTaskData[] Tasks;
    [SerializeField]
    private TextMeshController[] _placeText;

	public void Init()
	{
        FindSocialWorker();

		if(TaskPanel != null)
		{
			int season = AppController.GetInstance().currentSeason;
			int level = AppController.GetInstance().currentLevel;
		
			// The task panel shows the Normal variant of the level's task.
			TaskData taskData = AppController.GetInstance().GetTaskForLevel(season, level, LevelType.Normal);
			TaskPanel.Init(taskData);
		}
		
		this._season = AppController.GetInstance().currentSeason;
		this._level = AppController.GetInstance().currentLevel;
		
		this.RefreshMiniTop();
		
		if (Application.internetReachability != NetworkReachability.NotReachable && Integration.IsLogined())
        {
			_socialWorker.GetFriendsBestScore(_season, _level);	
		}
	}

    private void Start()
    {
        RefreshTitle();
        RefreshStars();

        RefeshPlaceTexts();
    }

    protected override void OnEnable()
    {
        base.OnEnable();

        OnWindowClosed += LevelStartWindow_OnWindowClosed;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        OnWindowClosed -= LevelStartWindow_OnWindowClosed;
    }

    public override void OnWindowShowed() {
    }

    public override void OnWindowHide()
    {
    }

    private void LevelStartWindow_OnWindowClosed()
    {
    }

    private void RefreshStars() {
        int season = AppController.GetInstance().currentSeason;
        int level = AppController.GetInstance().currentLevel;
		
        int stars = UserDataHolder.GetStarsForLevel(season, level);
        for (int i = 0; i < Stars.Length; i++)
        {
            // The first slots up to the earned star count are lit; slot 2 gets the center sprite
            // and the others the corner one. With 2 stars, slots 0 and 1 get Star_corner and the
            // rest keep their existing sprite.
            if (Stars[i] != null && i < stars)
            {
                if (i == 2) {
                    Stars[i].SetSprite("Star_center");
                }
                else {
                    Stars[i].SetSprite("Star_corner");
                }
            }
        }
    }

    private void RefeshPlaceTexts()
    {
        for (int i = 0; i < _placeText.Length; i++)
        {
            string placeStr = LangManager.GetText(LangElement.LevelStartWindowMiniTopPosition);
            // Places are numbered from 1, so slot 0 is formatted with "1".
            _placeText[i].Text = string.Format(placeStr, (i + 1).ToString());
            _placeText[i].Commit();
        }
    }
}
