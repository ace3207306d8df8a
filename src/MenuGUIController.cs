/*
 * Drives the main menu: it picks which of the Play, Play-as-guest and login buttons are shown from
 * the social login state, runs the social login flow, and handles the language, settings, help,
 * exit and scene-jump buttons. Start reads the shared WindowsController and SocialWorker from
 * AppController, and OnEnable/OnDisable subscribe and unsubscribe every button and event handler
 * in matching pairs. Login results arrive in callbacks that show or hide the shadow and loading
 * indicator and swap the buttons. Static fields keep their values across reloads of the menu
 * scene, so first-launch work happens only once per run.
 */
using UnityEngine;

public class MenuGUIController : PreloaderController
{
    private const string ACTIVE = "active";

    private static bool startActionsShowed;

    public tk2dUIItem PlayAsGuestButton;

    public tk2dUIItem PlayButton;

    public tk2dUIItem ExitButton;

    public tk2dUIItem AuthButton;

    public tk2dUIItem FBAuthButton;

    public tk2dUIItem LanguageButton;

    public tk2dUIItem UnactiveLanguageButton;

    public tk2dUIItem HelpButton;

    public tk2dUIItem SettingsButton;

    public tk2dUIItem CheatButton;

    public tk2dUIItem WindowsTesterButton;

    public tk2dCamera Camera;

    public Transform WindowPoint;

    /// <summary>
    /// Set from AppController in Start; handlers that use these two fields rely on Start having run
    /// first.
    /// </summary>
    private SocialWorker _socialWorker;

    private WindowsController _windowsController;

    public float CheckInternetDelay = 3f;

    public Animator SettingsAnimator;

    public Animator LangAnimator;

    public tk2dSprite LangActiveIcon;

    public tk2dSprite LangAnotherIcon;

    public GUILocalizedText[] LocalizedTexts;

    public GUILocalizedTransform[] LocalizedTransforms;

    public tk2dSprite SocialIcon;

    public tk2dSprite FirstAuthIcon;

    public SettingsPanelController SettingPanel;

    public GameObject Indicator;

    /// <summary>
    /// Zero until RefreshInternetState first runs; it then holds Time.realtimeSinceStartup, and
    /// while that stored time is positive later calls skip the refresh.
    /// </summary>
    private float lastCheckInterent;

    /// <summary>
    /// Static, so it stays false after the first menu Start and the payment init below runs once
    /// per process, not on every return to the menu.
    /// </summary>
    private static bool firstLaunch = true;

    /// <summary>
    /// Set while the exit window is open, so repeated Escape presses or exit clicks do not stack
    /// more exit windows; the window's callback clears it.
    /// </summary>
    private bool _isExitWindowActive;

    /// <summary>
    /// Places the window anchor before any window can be opened, sets up the menu visuals, and
    /// shows Play instead of the login buttons when a login exists from an earlier session.
    /// </summary>
    protected override void Start()
	{
		AppController.GetInstance().WindowsController.SetWindowPoint(WindowPoint.position);
		RescaleBackground();
		ChangeLogoSprite();
		MapGUIController.FromStart = true;
		_socialWorker = AppController.GetInstance().SocialWorker;
		_windowsController = AppController.GetInstance().WindowsController;
        // Both branches do the same button swap; the first-launch branch also initialises payments
        // beforehand.
        if (firstLaunch)
        {
            AppController.GetInstance().PaymentController.Init();
            if (_socialWorker.WasLoginedBefore())
            {
                if (AuthButton != null)
                {
                    AuthButton.gameObject.SetActive(false);
                }
                if (FBAuthButton != null)
                {
                    FBAuthButton.gameObject.SetActive(false);
                }
                PlayButton.gameObject.SetActive(true);
                PlayAsGuestButton.gameObject.SetActive(false);
            }
        }
        else if (_socialWorker.WasLoginedBefore())
        {
            if (AuthButton != null)
            {
                AuthButton.gameObject.SetActive(false);
            }
            if (FBAuthButton != null)
            {
                FBAuthButton.gameObject.SetActive(false);
            }
            PlayButton.gameObject.SetActive(true);
            PlayAsGuestButton.gameObject.SetActive(false);
        }
        firstLaunch = false;

        // The first-login icon stays visible only while the player has never logged in.
        if (FirstAuthIcon != null)
        {
            FirstAuthIcon.gameObject.SetActive(_socialWorker.NeverLoginedBefore());
        }

        RefreshLangIcons();
    }

    /// <summary>
    /// A successful invite stores the action time in the user data; a failed one stores nothing.
    /// </summary>
    private void OnInviteFriendsFinished(bool success)
    {
        if (success)
        {
            UserDataHolder.WriteInActionTime();
        }
    }

    public void ShowLoginWindow()
    {
    }

    /// <summary>
    /// Reads Unity's reported reachability only, so any carrier or local network counts as online
    /// even without real access.
    /// </summary>
    public bool IsInternet()
    {
        return Application.internetReachability != NetworkReachability.NotReachable;
    }

    /// <summary>
    /// Shows or hides the login buttons by reachability, guarded by lastCheckInterent so only the
    /// first call does the work.
    /// </summary>
    public void RefreshInternetState()
    {
        if (lastCheckInterent <= 0f)
        {
            lastCheckInterent = Time.realtimeSinceStartup;
            RefreshAuthButton();
        }
    }

    /// <summary>
    /// Logs in again with the network type used last time; the shadow and indicator stay on until
    /// OnLoginRefreshFinished turns them off.
    /// </summary>
    private void RefreshLogin()
    {
        _windowsController.EnableShadow(true);
        Indicator.SetActive(true);
        Debug.Log("refresh login started");
        _socialWorker.Login(_socialWorker.GetPrevNetworkType(), OnLoginRefreshFinished, false);
    }

    /// <summary>
    /// Success shows Play and hides the login buttons; any other code shows the login buttons and
    /// Play-as-guest instead.
    /// </summary>
    private void OnLoginRefreshFinished(LoginResponse response)
    {
        if (response.Code == BaseResponse.CODE_SUCCESS)
        {
            Debug.Log("success refresh login");
            if (AuthButton != null)
            {
                AuthButton.gameObject.SetActive(false);
            }
            if (FBAuthButton != null)
            {
                FBAuthButton.gameObject.SetActive(false);
            }
            PlayButton.gameObject.SetActive(true);
            PlayAsGuestButton.gameObject.SetActive(false);
            SendLoginFinishedAnalytics();
        }
        else
        {
            Debug.Log("refresh failed");
            if (AuthButton != null)
            {
                AuthButton.gameObject.SetActive(true);
            }
            if (FBAuthButton != null)
            {
                FBAuthButton.gameObject.SetActive(true);
            }
            PlayButton.gameObject.SetActive(false);
            PlayAsGuestButton.gameObject.SetActive(true);
        }

        // Rechecked after either outcome because a successful login changes the never-logged-in
        // state.
        if (FirstAuthIcon != null)
            FirstAuthIcon.gameObject.SetActive(_socialWorker.NeverLoginedBefore());

        _windowsController.EnableShadow(false);
        Indicator.SetActive(false);
    }

	/// <summary>
	/// Unity calls OnEnable before Start, so the logout event is reached through AppController here
	/// because _socialWorker is still unset. PlayButton, PlayAsGuestButton and WindowsTesterButton
	/// are used without a null check and must be assigned; the other buttons are optional.
	/// </summary>
	private void OnEnable()
	{
		LangManager.OnLanguageChanged += LangManager_OnLanguageChanged;
		AppController.GetInstance().SocialWorker.OnLogoutFinished += OnLogoutFinished;
		PlayButton.OnClickUIItem += OnPlayButtonPressed;
		PlayAsGuestButton.OnClickUIItem += OnPlayAsGuestButtonPressed;
		if (ExitButton != null)
		{
			ExitButton.OnClickUIItem += OnExitButtonPressed;
		}
		if (AuthButton != null)
		{
			AuthButton.OnClickUIItem += OnLoginButtonFacebook;
		}
		if (FBAuthButton != null)
		{
			FBAuthButton.OnClickUIItem += OnLoginOnlyFacebook;
		}
		if (LanguageButton != null)
		{
			LanguageButton.OnClickUIItem += OnLanguageButtonPressed;
		}
		if (SettingPanel != null)
		{
			SettingPanel.OnClickSettingsButton += OnSettingPanelClick;
		}
		if (UnactiveLanguageButton != null)
		{
			UnactiveLanguageButton.OnClickUIItem += OnAnoterButtonPressed;
		}
		if (CheatButton != null)
		{
			CheatButton.OnClickUIItem += CheatButton_OnClickUIItem;
		}
		if (HelpButton != null)
		{
			HelpButton.OnClickUIItem += HelpButton_OnClickUIItem;
		}
		if (SettingsButton != null)
		{
			SettingsButton.OnClickUIItem += SettingsButton_OnClickUIItem;
		}
		WindowsTesterButton.OnClickUIItem += WindowsTesterButton_OnClickUIItem;
	}

	/// <summary>
	/// Removes exactly the handlers OnEnable added, with the same null checks, so a disabled or
	/// reloaded menu leaves no handlers on shared objects such as LangManager or SocialWorker.
	/// </summary>
	private void OnDisable()
	{
		LangManager.OnLanguageChanged -= LangManager_OnLanguageChanged;
		AppController.GetInstance().SocialWorker.OnLogoutFinished -= OnLogoutFinished;
		PlayButton.OnClickUIItem -= OnPlayButtonPressed;
		PlayAsGuestButton.OnClickUIItem -= OnPlayAsGuestButtonPressed;
		if (ExitButton != null)
		{
			ExitButton.OnClickUIItem -= OnExitButtonPressed;
		}
		if (AuthButton != null)
		{
			AuthButton.OnClickUIItem -= OnLoginButtonFacebook;
		}
		if (FBAuthButton != null)
		{
			FBAuthButton.OnClickUIItem -= OnLoginOnlyFacebook;
		}
		if (LanguageButton != null)
		{
			LanguageButton.OnClickUIItem -= OnLanguageButtonPressed;
		}
		if (SettingPanel != null)
		{
			SettingPanel.OnClickSettingsButton -= OnSettingPanelClick;
		}
		if (UnactiveLanguageButton != null)
		{
			UnactiveLanguageButton.OnClickUIItem -= OnAnoterButtonPressed;
		}
		if (CheatButton != null)
		{
			CheatButton.OnClickUIItem -= CheatButton_OnClickUIItem;
		}
		if (HelpButton != null)
		{
			HelpButton.OnClickUIItem -= HelpButton_OnClickUIItem;
		}
		if (SettingsButton != null)
		{
			SettingsButton.OnClickUIItem -= SettingsButton_OnClickUIItem;
		}
		WindowsTesterButton.OnClickUIItem -= WindowsTesterButton_OnClickUIItem;
	}

	private void WindowsTesterButton_OnClickUIItem(tk2dUIItem obj)
	{
		Application.LoadLevel("windows_tester");
	}

	private void LangManager_OnLanguageChanged()
	{
		ChangeLogoSprite();
	}

	/// <summary>
	/// The buttons are recomputed only when the settings window closes, from IsLogined, because a
	/// login or logout may have happened inside that window.
	/// </summary>
	private void SettingsButton_OnClickUIItem(tk2dUIItem obj)
	{
		(AppController.GetInstance().WindowsController.ShowWindow(WindowType.Settings) as SettingsWindow).OnWindowClosed += delegate
		{
			if (_socialWorker.IsLogined())
			{
				if (AuthButton != null)
				{
					AuthButton.gameObject.SetActive(false);
				}
				if (FBAuthButton != null)
				{
					FBAuthButton.gameObject.SetActive(false);
				}
				PlayButton.gameObject.SetActive(true);
				PlayAsGuestButton.gameObject.SetActive(false);
			}
			else
			{
				Debug.Log("refresh failed");
				if (AuthButton != null)
				{
					AuthButton.gameObject.SetActive(true);
				}
				if (FBAuthButton != null)
				{
					FBAuthButton.gameObject.SetActive(true);
				}
				PlayButton.gameObject.SetActive(false);
				PlayAsGuestButton.gameObject.SetActive(true);
			}
			if (FirstAuthIcon != null)
				FirstAuthIcon.gameObject.SetActive(_socialWorker.NeverLoginedBefore());
		};
	}

	private void CheatButton_OnClickUIItem(tk2dUIItem obj)
	{
		Application.LoadLevel("cheat");
	}

	private void OnPlayAsGuestButtonPressed(tk2dUIItem obj)
	{
		AppController.GetInstance().LoadSceneAsync("map");
	}

	private void OnPlayButtonPressed(tk2dUIItem obj)
	{
		AppController.GetInstance().LoadSceneAsync("map");
	}

	/// <summary>
	/// Also called from Update on Escape with a null item, which the method never reads.
	/// </summary>
	private void OnExitButtonPressed(tk2dUIItem obj)
	{
        if (!_isExitWindowActive)
        {
            _isExitWindowActive = true;
            ExitWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.ExitGame) as ExitWindow;
            // Clears the guard when the exit window reports it has closed, so a later press can
            // open it again.
            window.SetCallback(() =>
            {
                _isExitWindowActive = false;   
            });
        }
	}

	/// <summary>
	/// Toggles the "active" bool on the language animator, opening or closing the language picker.
	/// </summary>
	private void OnLanguageButtonPressed(tk2dUIItem obj)
	{
		if (LangAnimator.GetBool("active"))
		{
			LangAnimator.SetBool("active", false);
		}
		else
		{
			LangAnimator.SetBool("active", true);
		}
	}

	/// <summary>
	/// Only two languages are handled: RU switches to EN, and any other current language switches
	/// to RU. The picker is closed first, then the listed texts and transforms are refreshed, the
	/// choice is saved, and the icons are swapped.
	/// </summary>
	private void OnAnoterButtonPressed(tk2dUIItem obj)
	{
		LangAnimator.SetBool("active", false);
		if (LangManager.CurrentLanguage == LangType.RU)
		{
			LangManager.ChangeLanguage(LangType.EN);
		}
		else
		{
			LangManager.ChangeLanguage(LangType.RU);
		}
		for (int i = 0; i < LocalizedTexts.Length; i++)
		{
			LocalizedTexts[i].UpdateText();
		}
		for (int j = 0; j < LocalizedTransforms.Length; j++)
		{
			LocalizedTransforms[j].UpdateTransform();
		}
		ChangeLogoSprite();
		// Saves the language so it is kept on the next launch.
		UserDataHolder.Options.Language = LangManager.CurrentLanguage;
		UserDataHolder.SaveOptions();
		RefreshLangIcons();
	}

	private void OnLoginButtonFacebook(tk2dUIItem obj)
	{
		AuthWindow authWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Auth) as AuthWindow;
		authWindow.Init(OnLoginWindowClosed);
	}

	/// <summary>
	/// Receives the network chosen in the auth window. A zero type starts nothing; otherwise the
	/// start event is sent, the shadow and indicator go on, and OnLoginFinished turns them off
	/// again.
	/// </summary>
	private void OnLoginWindowClosed(SocialNetworkType type)
	{
		if (type != 0)
		{
			SendStartLoginEvent(type);
			LoginOptions loginOptions = new LoginOptions();
			loginOptions.SocialNetwork = type;
			_windowsController.EnableShadow(true);
			Indicator.SetActive(true);
			AppController.GetInstance().SocialWorker.Login(type, OnLoginFinished, false);
		}
	}

	/// <summary>
	/// Only Facebook, OK and VK produce an event; any other type returns before sending. For
	/// example, a Facebook choice gives the label "ssc via fb".
	/// </summary>
	private void SendStartLoginEvent(SocialNetworkType type)
	{
		AppController instance = AppController.GetInstance();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "10.6";
		analyticsEvent.event_name = "auth-window";
		analyticsEvent.event_category = "screen view";
		analyticsEvent.event_label = "ssc via ";
		switch (type)
		{
		case SocialNetworkType.Facebook:
			analyticsEvent.event_label += "fb";
			break;
		case SocialNetworkType.OK:
			analyticsEvent.event_label += "ok";
			break;
		case SocialNetworkType.VK:
			analyticsEvent.event_label += "vk";
			break;
		default:
			return;
		}
		analyticsEvent.screen = "authorization";
		// value3 carries the auth reward only while the player has never logged in, otherwise 0.
		analyticsEvent.value3 = ((!AppController.GetInstance().SocialWorker.NeverLoginedBefore()) ? 0 : Constants.AUTH_REWARD);
		instance.AnalyticsSender.SendEvent(analyticsEvent);
	}

	/// <summary>
	/// Skips the network picker and logs in with Facebook directly, but only when reachable;
	/// otherwise the no-internet window is shown and no login starts.
	/// </summary>
	private void OnLoginOnlyFacebook(tk2dUIItem obj)
	{
		if (IsInternet())
		{
			OnLoginWindowClosed(SocialNetworkType.Facebook);
		}
		else
		{
			AppController.GetInstance().ShowNoInternetWindow(null);
		}
	}

	/// <summary>
	/// The shadow and indicator are cleared before the result is checked, so they go off on both
	/// success and failure.
	/// </summary>
	private void OnLoginFinished(LoginResponse response)
	{
		_windowsController.EnableShadow(false);
		if (Indicator != null)
		{
			Indicator.SetActive(false);
		}
		if (response.Code == BaseResponse.CODE_SUCCESS)
		{
			if (AuthButton != null)
			{
				AuthButton.gameObject.SetActive(false);
			}
			if (FBAuthButton != null)
			{
				FBAuthButton.gameObject.SetActive(false);
			}
			PlayButton.gameObject.SetActive(true);
			PlayAsGuestButton.gameObject.SetActive(false);
			SendLoginFinishedAnalytics();

            // A reward token in the response opens a coins window for the auth reward amount.
            if (response.RewardToken)
            {
                RewardWindow rewardWindow = _windowsController.ShowWindow<RewardWindow>(WindowType.Reward);
                rewardWindow.Init(RewardTypes.Coins, Constants.AUTH_REWARD);
            }
		}
		else
		{
			if (AuthButton != null)
			{
				AuthButton.gameObject.SetActive(true);
			}
			if (FBAuthButton != null)
			{
				FBAuthButton.gameObject.SetActive(true);
			}
			PlayButton.gameObject.SetActive(false);
			PlayAsGuestButton.gameObject.SetActive(true);
		}
		if (FirstAuthIcon != null)
			FirstAuthIcon.gameObject.SetActive(_socialWorker.NeverLoginedBefore());
	}

	private void HelpButton_OnClickUIItem(tk2dUIItem obj)
	{
		AppController.GetInstance().WindowsController.ShowWindow(WindowType.Help);
	}

	/// <summary>
	/// Unlike the start event, the label uses the network the SocialWorker reports as current, and
	/// no reward value is set.
	/// </summary>
	private void SendLoginFinishedAnalytics()
	{
		AppController instance = AppController.GetInstance();
		AnalyticsEvent analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "10.7";
		analyticsEvent.event_name = "auth-pass";
		analyticsEvent.event_category = "system";
		analyticsEvent.event_label = "ssc via ";
		switch (AppController.GetInstance().SocialWorker.GetCurrentType())
		{
		case SocialNetworkType.Facebook:
			analyticsEvent.event_label += "fb";
			break;
		case SocialNetworkType.OK:
			analyticsEvent.event_label += "ok";
			break;
		case SocialNetworkType.VK:
			analyticsEvent.event_label += "vk";
			break;
		default:
			return;
		}
		analyticsEvent.screen = "authorization";
		instance.AnalyticsSender.SendEvent(analyticsEvent);
	}

	/// <summary>
	/// Escape (the Android back key in Unity) opens the exit window, through the same guard as the
	/// exit button.
	/// </summary>
	private void Update()
	{
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            OnExitButtonPressed(null);
        }
    }

    /// <summary>
    /// Shows both login buttons when reachable and hides them when not; Play and Play-as-guest are
    /// left unchanged.
    /// </summary>
    private void RefreshAuthButton()
    {
        if (IsInternet())
        {
            if (AuthButton != null)
            {
                AuthButton.gameObject.SetActive(true);
            }
            if (FBAuthButton != null)
            {
                FBAuthButton.gameObject.SetActive(true);
            }
        }
        else
        {
            if (AuthButton != null)
            {
                AuthButton.gameObject.SetActive(false);
            }
            if (FBAuthButton != null)
            {
                FBAuthButton.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// The active icon shows the current language and the other icon shows the language the toggle
    /// will switch to.
    /// </summary>
    private void RefreshLangIcons()
    {
        if (LangManager.CurrentLanguage == LangType.RU)
        {
            if (LangActiveIcon != null)
            {
                LangActiveIcon.SetSprite("iconRu");
            }
            if (LangAnotherIcon != null)
            {
                LangAnotherIcon.SetSprite("iconEn");
            }
        }
        else
        {
            if (LangActiveIcon != null)
            {
                LangActiveIcon.SetSprite("iconEn");
            }
            if (LangAnotherIcon != null)
            {
                LangAnotherIcon.SetSprite("iconRu");
            }
        }
    }

    /// <summary>
    /// Closes the settings animation, then the shadow and indicator stay on until the logout event
    /// reaches OnLogoutFinished.
    /// </summary>
    private void OnLogoutButtonPressed(tk2dUIItem obj)
    {
        if (SettingsAnimator != null)
        {
            SettingsAnimator.SetBool("active", false);
        }
        _windowsController.EnableShadow(true);
        Indicator.SetActive(true);
        AppController.GetInstance().SocialWorker.Logout();
    }

    private void OnLogoutFinished()
    {
        // The shadow is removed only when no window is open, so an open window keeps its own
        // shadow.
        if (_windowsController.WindowsCount() <= 0)
        {
            _windowsController.EnableShadow(false);
        }
        Indicator.SetActive(false);
        if (AuthButton != null)
        {
            AuthButton.gameObject.SetActive(true);
        }
        if (FBAuthButton != null)
        {
            FBAuthButton.gameObject.SetActive(true);
        }
        PlayButton.gameObject.SetActive(false);
        PlayAsGuestButton.gameObject.SetActive(true);
        // Texts are refreshed because some of them may depend on the login state.
        for (int i = 0; i < LocalizedTexts.Length; i++)
        {
            LocalizedTexts[i].UpdateText();
        }
    }

    /// <summary>
    /// Runs only when the settings panel reports it is active now, so a click that closes the panel
    /// does nothing.
    /// </summary>
    private void OnSettingPanelClick(tk2dUIItem obj)
    {
        if (SettingPanel != null && SettingPanel.IsActiveNow())
        {
            SendSettingsClick();
        }
    }

    private void SendSettingsClick()
    {
    }

    private void SendExit()
    {
    }

    /// <summary>
    /// No comic is shown; this goes straight to the close step.
    /// </summary>
    private void ShowComicsWindow()
    {
        OnComicsWindowClose();
    }

    /// <summary>
    /// Marks the first launch as done and saves it before starting the battle, so the start-up path
    /// is not taken again.
    /// </summary>
    private void OnComicsWindowClose()
    {
        UserDataHolder.SetApplicationFirstLaunch(false);
        UserDataHolder.WriteUserData();
        // Starts season 0, level 0, normal version.
        AppController.GetInstance().currentSeason = 0;
        AppController.GetInstance().currentLevel = 0;
        AppController.GetInstance().currentLevelVersion = LevelType.Normal;
        AppController.GetInstance().StartBattle();
    }
}
