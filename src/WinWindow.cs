/*
 * Victory window shown after a level: it displays the earned stars, the score and the ranked place
 * labels, then hands control back through a callback with a VictoryWindowResult. When the share
 * checkbox is on and the network is reachable, Play builds a wall post for Facebook, OK and VK and
 * sends it through the SocialWorker. With the checkbox off, Play moves straight on with Next.
 * While enabled, the window listens for post completion, and a successful post sends an analytics
 * event and closes with Next. Each exit calls PrepareMapController first and then CloseWindow,
 * which fires the callback before the base close.
 */
using System;
using UnityEngine;

public class WinWindow : LevelMiniTopWindow
{
	public tk2dUIToggleButton ShareCheckbox;

	public GameObject[] ActiveStars;

	public TextMeshController LevelScore;

	public BaseAsyncIndication Indication;

	[SerializeField]
	private TextMeshController[] _placeTextMesh;

	/// <summary>
	/// Set in Init. When it is null, closing fires no callback.
	/// </summary>
	private Action<VictoryWindowResult> _callback;

	private EndBattleResult _battleResult;

	/// <summary>
	/// The post sent by StartShare, used to tell its completion report apart from other posts.
	/// </summary>
	private PostWallData _postWallData;

	public void Init(EndBattleResult result, Action<VictoryWindowResult> callback)
	{
		_battleResult = result;
		_callback = callback;

		RefeshWindow(result.levelWinData);

		FindSocialWorker();

		_season = AppController.GetInstance().currentSeason;
		_level = AppController.GetInstance().currentLevel;


		// Each place label gets the localized mask filled with its 1-based rank, so index 0 shows
		// place 1.
		for (int i = 0; i < _placeTextMesh.Length; i++)
		{
			string mask = LangManager.GetText(LangElement.WinWindowPositionLabel);
			_placeTextMesh[i].Text = string.Format(mask, i + 1);
			_placeTextMesh[i].Commit();
		}

		RefreshMiniTop();
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		FindSocialWorker();

		_socialWorker.OnPostFinished += OnPostWallFinished;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		FindSocialWorker();

		_socialWorker.OnPostFinished -= OnPostWallFinished;
	}

	protected override void OnCloseButtonClick(tk2dUIItem obj)
	{
		// Closing prepares the map with false as the third argument, while Next and a successful
		// post pass true.
		MapGUIController.PrepareMapController(_battleResult.IsFristWin, _battleResult.LastLevelInSeason, false);
		CloseWindow(VictoryWindowResult.Close);
	}

	protected override void OnPlayButtonClick(tk2dUIItem obj)
	{
		// With sharing on, the window stays open until a post finishes. Without a network, only
		// the no-internet window is shown.
		if (ShareCheckbox.IsOn)
		{
			if (Application.internetReachability != NetworkReachability.NotReachable)
			{
				StartShare();
			}
			else
			{
				AppController.GetInstance().ShowNoInternetWindow(null);
			}
		}
		else
		{
			MapGUIController.PrepareMapController(_battleResult.IsFristWin, _battleResult.LastLevelInSeason, true);
			CloseWindow(VictoryWindowResult.Next);
		}
	}

	private void OnPostWallFinished(bool success, PostWallData data)
	{
		// Only the post this window started ends the busy indication.
		if (_postWallData != null && data == _postWallData)
		{
			Indication.ReportOperationEnd(success);
		}

		// Any successful post reaching this handler, not only this window's, sends the analytics
		// and moves on as Next does; a failed post leaves it open.
		if (success)
		{
			SendAmountWinSharedAnalytics();
						
			MapGUIController.PrepareMapController(_battleResult.IsFristWin, _battleResult.LastLevelInSeason, true);
			CloseWindow(VictoryWindowResult.Next);
		}

	}

	private void CloseWindow(VictoryWindowResult result)
	{
		// The callback runs before OnWindowClose.
		FireCallback(result);
		OnWindowClose();
	}

	private void RefeshWindow(LevelEndData data)
	{
		for (int i = 0; i < ActiveStars.Length; i++)
		{
			// Stars light from index 0 upward, so with 2 stars and 3 objects, indices 0 and 1 are
			// on and index 2 is off.
			if (i < data.Stars)
			{
				ActiveStars[i].SetActive(true);
			}
			else
			{
				ActiveStars[i].SetActive(false);
			}
		}

		LevelScore.Text = data.Points.ToString();
		LevelScore.Commit();
	}

	private void FireCallback(VictoryWindowResult result)
	{
		if (_callback != null)
		{
			_callback(result);
		}
	}

	private void StartShare()
	{
		// Unused assets are unloaded before the post is built.
		Resources.UnloadUnusedAssets();

		int levelNumber = AppController.GetInstance().GetCurrentReadableLevelNubmer();
		string message = LangManager.GetText(LangElement.PostWinLevelMessage);
		string picture = PostWallPictures.GetLevelCompleteCommonPicture(_socialWorker.GetCurrentType());
		string windowTitleMask = LangManager.GetText(LangElement.PostWinLevelTitle);
		string windowTitle = string.Format(windowTitleMask, levelNumber);
		string link = "https://apps.facebook.com/YOUR_APP_NAMESPACE";
		PostWallData data = new PostWallData(message, windowTitle, link, picture);

		// Each of the three networks gets its own link, message and picture, and the message text
		// is the same for all of them.
		data.LinkSet.Add(SocialNetworkType.Facebook, "https://apps.facebook.com/YOUR_APP_NAMESPACE");
		data.LinkSet.Add(SocialNetworkType.OK, "http://ok.ru/game/YOUR_APP_NAME");
		data.LinkSet.Add(SocialNetworkType.VK, "http://vk.com/appYOUR_APP_ID");

		data.MessageSet.Add(SocialNetworkType.Facebook, message);
		data.MessageSet.Add(SocialNetworkType.OK, message);
		data.MessageSet.Add(SocialNetworkType.VK, message);

		data.PictureSet.Add(SocialNetworkType.Facebook, PostWallPictures.GetLevelCompleteCommonPicture(SocialNetworkType.Facebook));
		data.PictureSet.Add(SocialNetworkType.OK, PostWallPictures.GetLevelCompleteCommonPicture(SocialNetworkType.OK));
		data.PictureSet.Add(SocialNetworkType.VK, PostWallPictures.GetLevelCompleteCommonPicture(SocialNetworkType.VK));

		// The formatted title, which holds the readable level number, is also passed as AppTitle.
		data.AdditionalData.Add(AdditionalPostDataType.AppTitle, windowTitle);

		_socialWorker.PostWallNoCallback(data);

		// The indication starts after the post is handed to the worker. _postWallData is stored
		// after that so OnPostWallFinished can match the report.
		Indication.ReportOperationStart();

		_postWallData = data;
	}


	private void SendAmountWinSharedAnalytics()
	{
		var controller = AppController.GetInstance();
		var analyticsEvent = new AnalyticsEvent();
		analyticsEvent.event_id = "7.1";
		analyticsEvent.event_name = "boast of victory";
		analyticsEvent.event_category = "wall post";
		analyticsEvent.screen = "level win";

		// The viral action id is incremented before it is read, so the event carries the new
		// value.
		ViralController.IncreaseViralActionId();
		analyticsEvent.event_count = ViralController.GetViralActionId();

		controller.AnalyticsSender.SendEvent(analyticsEvent);
	}
}
