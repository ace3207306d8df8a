/*
 * Acts as the app root: it survives scene loads, exposes itself through a static instance and
 * wires startup, level data access, pause handling, scene loading and background music. Start sets
 * the instance and initializes analytics, options and language, then runs Loading. After one
 * frame, Loading builds the LevelLoader, initializes social, offers and user data, requests the
 * menu scene and starts ad and remote level checks. Level queries delegate to that LevelLoader.
 * StartBattle counts an ad session before loading the game scene asynchronously, and
 * OnLevelWasLoaded hides the loading indicator and switches music for the new scene.
 */
using UnityEngine;
using System;
using System.Collections;

public class AppController : MonoBehaviour 
{
    public const string MAP_SCENE_NAME = "map";
    public const string GAME_SCENE_NAME = "game";
    public const string MENU_SCENE_NAME = "menu";
    public const string FISH_SCENE_NAME = "seafriends";

    /// <summary>
    /// Upper bound for GetClapedDeltaTime; a 0.2 second frame after a hitch is reported as 0.066.
    /// </summary>
    private const float MAX_DELTA_TIME = 0.066f;

    private LevelLoader _levelLoader;
    /// <summary>
    /// Set in Start, so GetInstance returns null before that.
    /// </summary>
    private static AppController _instance;
    
    /// <summary>
    /// Zero-based season and level plus the level type, read by LoadCurrentLevel and the level
    /// numbering methods.
    /// </summary>
    public int currentLevel;
	public int currentSeason;
	public LevelType currentLevelVersion;


	public WindowsController WindowsController;
	public SocialWorker SocialWorker;
	public PaymentController PaymentController;
	public System.Action OnApplicationUnpause;
	public AvatarLoader AvatarLoader;
	
	public LoaderController LoadingIndicator;
	public AudioSource TitleMusic;
	public AudioSource GameMusic;
    public AnalyticsSender AnalyticsSender;

    public OffersController ActionsController;

    public RemoteLevelLoader RemoteLevelLoader;
    
	// Use this for initialization
	void Start () 
	{                
		_instance = this;        
		DontDestroyOnLoad(gameObject);                
        
        AnalyticsSender.Init();
        SendStartEvent("run", "1.1");

        UserDataHolder.LoadOptions();

		PostWallPictures.Init();

		LangManager.LoadData();
		LangManager.ChangeLanguage(UserDataHolder.Options.Language);
        SendStartEvent("system-language", "1.2");

		StartCoroutine(Loading());


        // Only iPhone builds get a 60 frame target; other platforms keep the engine default.
        if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            Application.targetFrameRate = 60;            
        }


        // -1 is Unity's never-sleep value, so the screen does not dim during play.
        Screen.sleepTimeout = -1;

        LocalNotificationManager.Init();
    }

    private void SendStartEvent(string evName, string eventId)
    {
        var ev = new AnalyticsEvent();
        ev.event_name = evName;
        ev.event_category = "system";
        ev.screen = "loading";
        ev.event_id = eventId;
        AnalyticsSender.SendEvent(ev);
    }
	
	public static AppController GetInstance()
	{
		return _instance;
	}

	/// <summary>
	/// _levelLoader is assigned only in Loading after its first yield, so these level queries need
	/// that coroutine to have run past it.
	/// </summary>
	public LevelFieldData LoadLevel(int seasonIndex, int levelIndex, LevelType type)
	{
		return _levelLoader.GetLevel (seasonIndex, levelIndex, type);
	}

	public LevelFieldData LoadCurrentLevel()
	{
		return _levelLoader.GetLevel (currentSeason, currentLevel, currentLevelVersion);
	}

	public SeasonBlockData LoadLevelBlockData(int seasonIndex)
	{
		return _levelLoader.GetSeasonBlockData (seasonIndex);
	}

	public TaskData GetTaskForLevel(int seasonIndex, int levelIndex, LevelType type = LevelType.Normal)
	{
		return _levelLoader.GetTaskForLevel (seasonIndex, levelIndex, type);
	}

	private void OnApplicationPause(bool isPaused)
	{
		// Nothing is refreshed or reported while the preloader scene is loaded. On resume, data is
		// refreshed and remote levels are rechecked before OnApplicationUnpause listeners run, and
		// an analytics event goes out for both pause and resume.
		if(Application.loadedLevelName != "preloader") 
		{			
			if (!isPaused) 
			{
				UserDataHolder.RefreshDataAfterUnpause ();
                ViralController.RefreshDataAfterUnpause();
                RemoteLevelLoader.CheckLevels();
                FireOnApplicationUnpauseEvent();
            }

            SendPauseData(isPaused);
        }
	}

    private void SendPauseData(bool isPaused)
    {
        var analytics = new AnalyticsEvent();
        if (isPaused)
        {
            analytics.event_name = "app deactivate";
            analytics.event_id = "10.15";
        }
        else
        {
            analytics.event_name = "app activate";
            analytics.event_id = "10.14";
        }
        analytics.event_category = "system";
        analytics.screen = "system";
        AnalyticsSender.SendEvent(analytics);
    }
	#region Internet

	public bool IsInternet()
	{
		return (Application.internetReachability == NetworkReachability.NotReachable) ? false : true;
	}

	public void ShowNoInternetWindow(Action callback = null)
	{
        SendNoInternetEvent();

        var errorWindow = WindowsController.ShowWindow(WindowType.Error) as ErrorWindow;
        errorWindow.Init(ErrorWindow.ErrorWindowType.NoConnection);
    }

    private void SendNoInternetEvent()
    {
        var analytics = new AnalyticsEvent();
        analytics.event_id = "10.25";
        analytics.event_name = "auth-no-internet";
        analytics.event_category = "screen view";         
        analytics.screen = "no internet";
        analytics.event_label = "ssc via ";
        // For Facebook the label becomes "ssc via fb"; for any other network type the method
        // returns without sending the event.
        switch (SocialWorker.GetCurrentType())
        {
            case SocialNetworkType.Facebook:
                analytics.event_label += "fb";
                break;
            case SocialNetworkType.OK:
                analytics.event_label += "ok";
                break;
            case SocialNetworkType.VK:
                analytics.event_label += "vk";
                break;
            default:
                return;
        }
        AnalyticsSender.SendEvent(analytics);
    }
    #endregion

    public float GetClapedDeltaTime()
    {
        return Time.deltaTime < MAX_DELTA_TIME ? Time.deltaTime : MAX_DELTA_TIME;
    }

    private IEnumerator Loading()
	{
        // Waits one frame so the rest of Start, including the frame rate and notification setup,
        // runs before the loading below.
        yield return null;
        _levelLoader = new LevelLoader();
        
        
        _levelLoader.Init();
        RemoteLevelLoader.Init(_levelLoader);
        

        SendStartEvent("init-level", "1.3");

        SocialWorker.Init();
        ActionsController.Init();
        
		UserDataHolder.LoadUserData();
        SendStartEvent("init-user", "1.4");

		ViralController.Init ();
		// The menu scene load is requested before ads and remote levels are set up; AdHelper.Init
		// then reads the stored session count.
		Application.LoadLevel(MENU_SCENE_NAME);
        SendStartEvent("appstart", "1.5");


        AdHelper.Init();
        RemoteLevelLoader.CheckLevels();
    }

    /// <summary>
    /// Maps season and level to one zero-based index. With currentSeason 1 and currentLevel 4 it
    /// gives MAX_LEVEL_IN_SEASON + 4, and the readable number below adds 1.
    /// </summary>
    public int GetCurrentLevelEnumeration()
	{
		return currentSeason * Constants.MAX_LEVEL_IN_SEASON + currentLevel;	
	}

	public int GetCurrentReadableLevelNubmer()
	{
		return GetCurrentLevelEnumeration() + 1;
	}

	#region Fire events

	private void FireOnApplicationUnpauseEvent()
	{
		if (OnApplicationUnpause != null)
		{
			OnApplicationUnpause();
		}
	}
	#endregion

	#region Sprite loading
	private void OnLevelWasLoaded(int level)
	{
		if(LoadingIndicator != null)
		{
			LoadingIndicator.gameObject.SetActive(false);
		}
		
		if(WindowsController != null)
		{
			WindowsController.OnSceneChanged();
		}
		
		PlayBackroundMusic();
	}
	
	/// <summary>
	/// Does nothing when music is off. Otherwise the game scene gets GameMusic and every other
	/// scene gets TitleMusic, and the isPlaying checks keep a track that is already playing from
	/// restarting.
	/// </summary>
	private void PlayBackroundMusic()
	{
		if(UserDataHolder.Options.Music)
		{
			if(Application.loadedLevelName == GAME_SCENE_NAME)
			{
				if(!GameMusic.isPlaying)
				{
					GameMusic.Play();
				}
				if(TitleMusic.isPlaying)
				{
					TitleMusic.Stop();
				}
			}
			else
			{
				if(!TitleMusic.isPlaying)
				{
					TitleMusic.Play();
				}
				if(GameMusic.isPlaying)
				{
					GameMusic.Stop();
				}
			}
		}
	}

	private void StopBackgroundMusic()
	{
		if(GameMusic.isPlaying)
		{
			GameMusic.Stop();
		}
		if(TitleMusic.isPlaying)
		{
			TitleMusic.Stop();
		}
	}

	#endregion
	/// <summary>
	/// The battle counts toward the ad session cap before the user data and scene change.
	/// </summary>
	public void StartBattle ()
	{
        AdHelper.ReportSessionStarted();
		UserDataHolder.StartBattle();
		LoadSceneAsync (GAME_SCENE_NAME);
	}

	/// <summary>
	/// The loading indicator shown here is hidden again in OnLevelWasLoaded once the new scene
	/// arrives.
	/// </summary>
	public void LoadSceneAsync(string sceneName)
	{
		if(LoadingIndicator != null)
		{
			LoadingIndicator.Refresh();
			LoadingIndicator.gameObject.SetActive(true);
		}
		StartCoroutine (LoadScene (sceneName));
	}

	IEnumerator LoadScene(string sceneName)
	{
		yield return Application.LoadLevelAsync(sceneName);
	}
	
	public void ReportMusicSettingsChanges()
	{
		if(UserDataHolder.Options.Music)
		{
			PlayBackroundMusic();
		}
		else
		{
			StopBackgroundMusic();
		}
	}

    public static AnalyticsSender GetAnalyticsSender()
    {
        return _instance.AnalyticsSender;
    }
}
