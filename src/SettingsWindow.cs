/*
 * Settings panel that shows the social login state and the music and sound options, and lets the
 * player change them. Refresh drives every visible state: the login or logout button, the group's
 * position when there is no login button, and cross marks over disabled music or sound. Login and
 * logout go through the SocialWorker with a busy indicator shown until its callback runs, and that
 * callback calls Refresh. Toggling music or sound flips the stored option, saves it and refreshes,
 * while the language and help buttons open other windows. Each assigned button gets its handler on
 * enable and loses it on disable.
 */
using UnityEngine;

public class SettingsWindow : BaseWindow
{
	public tk2dUIItem LoginButton;
	
	public tk2dUIItem LogoutButton;
	
	public tk2dUIItem MusicButton;

	public tk2dUIItem SoundButton;

	public tk2dUIItem LangButton;
	
	public tk2dUIItem HelpButton;

	public GameObject SettingsGroup;

	public GameObject MusicCrossObject;
	
	public GameObject SoundCrossObject;

	public GameObject Indicator;

	private Vector3 _startPos;

	void Start()
	{
		if (SettingsGroup != null)
		{
			// The group's layout position is captured before the first Refresh, because Refresh
			// may move the group back to this position.
			_startPos = SettingsGroup.transform.localPosition;
		}

		Refresh();
	}
	
	public void Refresh()
	{
		// A player who was logged in before counts as logged in here, so the logout button stays
		// shown without a live session.
		if (AppController.GetInstance().SocialWorker.IsLogined() ||
		    AppController.GetInstance().SocialWorker.WasLoginedBefore())
		{
			if (LoginButton != null)
			{
				LoginButton.gameObject.SetActive(false);
			}
			else if (SettingsGroup != null)
			{
				// With no login button, the group sits at its captured position when the player is
				// logged in.
				SettingsGroup.transform.localPosition = _startPos;
			}

			if (LogoutButton != null)
			{
				LogoutButton.gameObject.SetActive(true);
			}
		}
		else
		{
			if (LoginButton != null)
			{
				LoginButton.gameObject.SetActive(true);
			}
			else if (SettingsGroup != null)
			{
				// With no login button and no login, the group is moved to (0, 0, -1) in place of
				// its captured position.
				SettingsGroup.transform.localPosition = new Vector3(0, 0, -1);
			}

			if (LogoutButton != null)
			{
				LogoutButton.gameObject.SetActive(false);
			}
		}
		
		if (MusicCrossObject != null)
		{
			// The cross is shown while the option is off.
			MusicCrossObject.SetActive(!UserDataHolder.Options.Music);
		}
		
		if (SoundCrossObject != null)
		{
			SoundCrossObject.SetActive(!UserDataHolder.Options.Sound);
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		if (LoginButton != null)
		{
			LoginButton.OnClickUIItem += LoginButton_OnClickUIItem;
		}
		
		if (LogoutButton != null)
		{
			LogoutButton.OnClickUIItem += LogoutButton_OnClickUIItem;
		}
		
		if (MusicButton != null)
		{
			MusicButton.OnClickUIItem += MusicButton_OnClickUIItem;
		}

		if (SoundButton != null)
		{
			SoundButton.OnClickUIItem += SoundButton_OnClickUIItem;
		}

		if (LangButton != null)
		{
			LangButton.OnClickUIItem += LangButton_OnClickUIItem;
		}

		if (HelpButton != null)
		{
			HelpButton.OnClickUIItem += HelpButton_OnClickUIItem;
		}
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if (LoginButton != null)
		{
			LoginButton.OnClickUIItem -= LoginButton_OnClickUIItem;
		}
		
		if (LogoutButton != null)
		{
			LogoutButton.OnClickUIItem -= LogoutButton_OnClickUIItem;
		}
		
		if (MusicButton != null)
		{
			MusicButton.OnClickUIItem -= MusicButton_OnClickUIItem;
		}

		if (SoundButton != null)
		{
			SoundButton.OnClickUIItem -= SoundButton_OnClickUIItem;
		}
		
		if (LangButton != null)
		{
			LangButton.OnClickUIItem -= LangButton_OnClickUIItem;
		}

		if (HelpButton != null)
		{
			HelpButton.OnClickUIItem -= HelpButton_OnClickUIItem;
		}
	}
	
	private void LoginButton_OnClickUIItem(tk2dUIItem obj)
	{
		// The shadow and indicator stay up until OnLoginFinished, which clears them and refreshes
		// whatever the response holds.
		_windowsController.EnableShadow(true);
		if (Indicator != null)
		{
			Indicator.SetActive(true);
		}
		AppController.GetInstance().SocialWorker.Login(SocialNetworkType.Facebook, OnLoginFinished, false);
	}

	private void OnLoginFinished(LoginResponse response)
	{
		if (Indicator != null)
		{
			Indicator.SetActive(false);
		}
		_windowsController.EnableShadow(false);
		Refresh();
	}
	
	private void LogoutButton_OnClickUIItem(tk2dUIItem obj)
	{
		if (Indicator != null)
		{
			Indicator.SetActive(true);
		}
		// Logout shows only the indicator and does not turn the shadow on.
		AppController.GetInstance().SocialWorker.Logout(OnLogoutFinished);
	}

	private void OnLogoutFinished()
	{
		if (Indicator != null)
		{
			Indicator.SetActive(false);
		}
		Refresh();
		// The shadow stays only while windows are open; this one may have closed before logout finished.
		_windowsController.EnableShadow(_windowsController.WindowsCount() > 0);
	}
	
	private void MusicButton_OnClickUIItem(tk2dUIItem obj)
	{
		UserDataHolder.Options.Music = !UserDataHolder.Options.Music;
		UserDataHolder.SaveOptions();
		
		// Only music changes are reported to the AppController, and sound changes are just saved.
		AppController.GetInstance().ReportMusicSettingsChanges();
	
		Refresh();
	}
	
	private void SoundButton_OnClickUIItem(tk2dUIItem obj)
	{
		UserDataHolder.Options.Sound = !UserDataHolder.Options.Sound;
		UserDataHolder.SaveOptions();
		
		Refresh();
	}

	private void LangButton_OnClickUIItem(tk2dUIItem obj)
	{
		var langWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Language) as LangWindow;
		// The language-changed event fires when the language window closes, not when a language is
		// picked.
		langWindow.OnWindowClosed += () => LangManager.FireLangChangedEvent();
	}

	private void HelpButton_OnClickUIItem(tk2dUIItem obj)
	{
		AppController.GetInstance().WindowsController.ShowWindow(WindowType.Help);
	}


}
