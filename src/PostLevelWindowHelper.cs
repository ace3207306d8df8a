/*
 * Chains the windows shown after a level ends, each step starting the next from its close
 * callback. A win prepares offers, then shows an optional champion window, the win window, an
 * optional rating window and an optional opened-bag window, then releases the prepared offer and
 * loads the map scene. A loss shows the end-of-moves window and, if that does not succeed, the
 * lose window. Friends' best scores decide the champion window; they are cached at Start and
 * refreshed by a social event while the helper is enabled.
 */
using System;
using TellaVio;
using UnityEngine;

public class PostLevelWindowHelper : MonoBehaviour
{
	public TaskController TaskController;

	private WindowsController _windowsController;
	private EndBattleResult _endBattleResult;
	private SocialWorker _socialWorker;
	/// <summary>
	/// Starts from the cache and is replaced only by event results whose season and level both
	/// match the current ones.
	/// </summary>
	private FriendsBestScore _friendsBestScore;
	private Action<bool> _looseCallback;
	private int _currentSeason;
	private int _currentLevel;

	private OffersController _actionsController;

	void Start()
	{
		_windowsController = AppController.GetInstance().WindowsController;
		FindSocialWorker();
		_currentSeason = AppController.GetInstance().currentSeason;
		_currentLevel = AppController.GetInstance().currentLevel;
		_friendsBestScore = _socialWorker.GetFriendsBestScoreCache(_currentSeason, _currentLevel);
		_actionsController = AppController.GetInstance().ActionsController;
	}

	void FindSocialWorker()
	{
		if (_socialWorker == null)
		{
			_socialWorker = AppController.GetInstance().SocialWorker;
		}
	}

	void OnEnable()
	{
		// OnEnable runs before Start in Unity, so the social worker is looked up here as well
		// before subscribing.
		FindSocialWorker();
		_socialWorker.OnGetFriendsBestScore += OnFriendScoreRequestFinished;
	}

	void OnDisable()
	{
		// Unsubscribing here stops score results from reaching this helper while it is disabled.
		FindSocialWorker();
		_socialWorker.OnGetFriendsBestScore -= OnFriendScoreRequestFinished;
	}

	private void OnRequestFriendsProgressFinished()
	{
	}

	private void OnFriendScoreRequestFinished(FriendsBestScore bestScore)
	{
		if (bestScore != null && bestScore.Season == _currentSeason && bestScore.Level == _currentLevel)
		{
			_friendsBestScore = bestScore;
		}
	}

	public void ShowEscapedBirdWindow(Action callback)
	{
		EscapedBirdWindow escapedBirdWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.EscapedBird) as EscapedBirdWindow;
		// Buying the bird runs the caller's callback; declining goes to the lose window and never
		// calls it.
		escapedBirdWindow.SetCallback(delegate(bool buyBird)
		{
			if (buyBird)
			{
				UserDataHolder.BuyBird();
				if (callback != null)
				{
					callback();
				}
			}
			else
			{
				ShowLooseWindow();
			}
		});
	}

	public void ShowPostWinWindows(EndBattleResult result)
	{
		_endBattleResult = result;
		
	    PrepareBasicActions();
		ShowChampionWindow();
	}

	void ShowChampionWindow()
	{
		if (Application.internetReachability != NetworkReachability.NotReachable)
		{
			// The champion window shows when any friend entry scored at most the player's points,
			// e.g. friend scores 100 and 250 against 200 points. A null entry clears the result
			// and stops the scan, so any null entry means no window. With no cache or no
			// connection the chain goes straight to the win window.
			bool best = false;
			if (_friendsBestScore != null)
			{
				foreach (FriendsLevelInfo levelInfo in _friendsBestScore.LevelInfo)
				{
					if (levelInfo != null)
					{
						if (levelInfo.Score <= _endBattleResult.levelWinData.Points)
						{
							best = true;
						}
					}
					else
					{
						best = false;
						break;
					}
				}
			}

			if (best)
			{
				ChampionWindow championWindow = _windowsController.ShowWindow(WindowType.Champion) as ChampionWindow;
				championWindow.Init(_friendsBestScore, OnChampionWindowClosed, false);
			}
			else
			{
				OnChampionWindowClosed();
			}
		}
		else
		{
			OnChampionWindowClosed();
		}
	}

	void OnChampionWindowClosed()
	{
		ShowWinWindow(_endBattleResult);
	}

	void ShowWinWindow(EndBattleResult result)
	{
		SoundManager.PlaySound(SoundType.menu_level_win);
		WinWindow winWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.WinLevel) as WinWindow;
		winWindow.Init(result, OnWinWindowClosed);
	}

	void OnWinWindowClosed(VictoryWindowResult result)
	{
		TryShowAppRateWindow();
	}

	private void TryShowAppRateWindow()
	{
		// The rating window appears only on the first win of level number 19 when rating has not
		// been pressed; otherwise the chain continues at once.
		if (!ViralController.IsAppRatePressed() && _endBattleResult.IsFristWin &&
			_endBattleResult.levelWinData.LevelNumber == 19)
		{
			EvaluationWindow evaluationWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Evaluation) as EvaluationWindow;
			evaluationWindow.Init(OnAppRateWindowClose);
		}
		else
		{
			OnAppRateWindowClose();
		}
	}

	void OnAppRateWindowClose()
	{
		TryShowOpenedBagWindow();
	}
	
	private void TryShowOpenedBagWindow()
	{
		int currentBag = _endBattleResult.BagOpened;
		// A negative BagOpened skips the bag window; zero or more is passed to the window's Init.
		if (currentBag >= 0)
		{
			OpenBagWindow openBagWindow = _windowsController.ShowWindow<OpenBagWindow>(WindowType.OpenBag);
			openBagWindow.Init(currentBag, _currentSeason, false);
			openBagWindow.AddCallback(OnOpenBagWindowClosed);
		}
		else
		{
			OnOpenBagWindowClosed();
		}
	}

	private void OnOpenBagWindowClosed()
	{
		ShowActionWindow(FinalLoad);
	}

	private void ShowActionWindow(Action callback)
	{
		// Shows no window itself: it releases the prepared offer and then runs the callback, which
		// on a win loads the map scene.
		ReleaseActions();
		callback();
	}

	public void ShowPostLooseWindows(Action<bool> callback)
	{
		_looseCallback = callback;
		
		ShowEndMovesWindow();
	}
	
	public void ShowPostLoseWindowPermanent()
	{
		// Goes straight to the lost outcome without the end-of-moves window; a callback stored by
		// an earlier ShowPostLooseWindows still receives false.
		OnEndMovesWindowClosed(false);
	}

	private void ShowEndMovesWindow()
	{
		EndMovesWindow endMovesWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.EndMoves) as EndMovesWindow;
		AppController.GetInstance().AnalyticsSender.FReplayReason = FieldReplayReason.MovesEnd;
		endMovesWindow.Init(LooseReason.Steps, TaskController);
		// The window's success flag reaches the stored lose callback first; only failure continues
		// to the lose window.
		endMovesWindow.OnClosed += OnEndMovesWindowClosed;
		SendEndMovesEvent();
	}

	private void OnEndMovesWindowClosed(bool success)
	{
		if (_looseCallback != null)
		{
			_looseCallback(success);
		}

		if (!success)
		{
			ShowLooseWindow();
		}
	}

	private void ShowLooseWindow()
	{
		// Offers are prepared and released around showing the lose window, so a loss also leaves a
		// post-level offer.
		PrepareBasicActions();
		
		SoundManager.PlaySound(SoundType.menu_level_lose);
		LooseWindow looseWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.LooseLevel) as LooseWindow;
		ReleaseActions();
		looseWindow.Init(TaskController);
	}

	private void SendEndMovesEvent()
	{
		AppController appController = AppController.GetInstance();
		TaskData task = TaskController.GetCurrentTask();
		AnalyticsEvent ev = new AnalyticsEvent();
		ev.event_id = "3.1";
		ev.event_name = "view move store";
		ev.event_category = "screen view";
		ev.event_label = "block game after moves end";
		ev.screen = "move store";
		ev.value2 = TaskController.GetAmountMoves();
		ev.value4 = task.Moves;
		appController.AnalyticsSender.SendEvent(ev);
	}

	private void LoadGame()
	{
		AdHelper.ReportSessionStarted();
		UserDataHolder.StartBattle();
		AppController.GetInstance().LoadSceneAsync("game");
	}

	private void LoadMap()
	{
		AppController.GetInstance().LoadSceneAsync("map");
	}

	private void FinalLoad()
	{
		LoadMap();
	}

	public void TryExit()
	{
		_windowsController.ShowWindow<LevelExitWindow>(WindowType.LevelExit).Init(OnExitWindowClosed);
	}

	private void OnExitWindowClosed(bool isExit)
	{
		Debug.Log("OnExitWindowClosed: " + isExit);
		if (isExit)
		{
			ShowLooseWindow();
		}
	}

	private void ReleaseActions()
	{
		TellaVio.OfferType action = _actionsController.ReleaseAction();
		// The released offer goes into the static MapGUIController.PostLevelAction rather than
		// onto this helper.
		MapGUIController.PostLevelAction = action;
	}

	private void PrepareBasicActions()
	{
		Debug.Log("PrepareBasicActions");
		// The three offers are queued, in the order Novice, HalfPrice, Double, only when
		// CheckGamesCountAndIncrese returns true.
		if (_actionsController.CheckGamesCountAndIncrese())
		{
			_actionsController.PrepareAction(OfferType.Novice);
			_actionsController.PrepareAction(OfferType.HalfPrice);
			_actionsController.PrepareAction(OfferType.Double);
		}
	}
}
