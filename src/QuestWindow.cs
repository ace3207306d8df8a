/*
 * Shows the progress of a three-step quest and grants its coin reward once. RefreshWindow, run
 * from Init, reads the quest state to mark each step. It enables the invite button while friends
 * are missing and shows the working OK button only when levels and friends are both done. OK
 * re-reads the state and, only when both are met and the reward was not yet taken, records the
 * reward, closes with true and opens a reward window; otherwise it closes with false. Start sends
 * an open-screen analytics event.
 */
using UnityEngine;
using System;



public class QuestWindow : BaseWindow 
{
	#region Public fields

	public tk2dUIItem OkButton;
	public GameObject OkButtonDisabled;
	public TextMeshController CoinsText;
	public GameObject[] Completed;
	public GameObject[] Uncompleted;

	private Action<bool> _callback;

	[SerializeField]
	private tk2dUIItem _inviteButton;

	#endregion

	#region Private fields

	private SocialWorker _socialWorker;

	#endregion

	#region Window mehods

	public void Init(Action<bool> callback)
	{
		FindSocialWorker();

		RefreshWindow ();

		_callback = callback;
	}

	private void FindSocialWorker()
	{
		if (_socialWorker == null)
		{
			_socialWorker = AppController.GetInstance().SocialWorker;
		}
	}

	void Start()
	{
		SendOpenQuestAnalytics ();
	}

	protected override void OnEnable()
	{
		base.OnEnable ();

		OkButton.OnClickUIItem += OnOkButtonClick;
		_inviteButton.OnClickUIItem += _inviteButton_OnClickUIItem;
	}

	protected override void OnDisable()
	{
		base.OnDisable ();

		OkButton.OnClickUIItem -= OnOkButtonClick;
		_inviteButton.OnClickUIItem -= _inviteButton_OnClickUIItem;
	}

	void _inviteButton_OnClickUIItem (tk2dUIItem obj)
	{
		if (_socialWorker.WasLoginedBefore())
		{
			// Players who logged in before go straight to friend selection for invites; others are
			// sent to log in, and the quest window stays open.
			SelectFriendsWindow window = _windowsController.ShowWindow<SelectFriendsWindow> (WindowType.InviteFriends);
			window.Init (SelectFriendsWindowType.SendInvite);
		}
		else 
		{
			_socialWorker.LoginAnyPlace ();
		}
	}

	protected override void OnCloseButtonClick(tk2dUIItem obj)
	{
		CloseWindow (false);
	}
	#endregion
	
	#region QuestWindow
	
	protected void OnOkButtonClick(tk2dUIItem obj)
	{
		ViralDataModel.ViralQuestData state = ViralController.CheckViralQuest ();

		// The state is checked again instead of trusting the OK button, and AlreadyCompleted stops
		// a second reward.
		if (state.Friends && state.Levels && !state.AlreadyCompleted)
		{	
			UserDataHolder.OnQuestRewardCompleted ();
			ViralController.ReportQuestRewardToken ();
			// The callback sees true before the analytics event is sent and before the reward
			// window opens.
			CloseWindow (true);
			SendQuestAnalytics ();

			RewardWindow rewardWindow = _windowsController.ShowWindow<RewardWindow>(WindowType.Reward);
			rewardWindow.Init (RewardTypes.Coins, Constants.QUEST_COINS);
		}
		else 
		{
			CloseWindow (false);
		}


	}

	public void RefreshWindow()
	{


		CoinsText.Text = Constants.QUEST_COINS.ToString();
		CoinsText.Commit();

		ViralDataModel.ViralQuestData state = ViralController.CheckViralQuest ();

		// Step 0 always shows as done, and steps 1 and 2 follow Levels and Friends. Completed
		// needs at least three entries, while null Uncompleted slots are skipped.
		Completed [0].SetActive (true);
		if (Uncompleted[0] != null)
		{
			Uncompleted [0].SetActive (false);
		}

		Completed [1].SetActive (state.Levels);
		if (Uncompleted[1] != null)
		{
			Uncompleted [1].SetActive (!state.Levels);
		}
		
		Completed [2].SetActive (state.Friends);
		if (Uncompleted[2] != null)
		{
			Uncompleted [2].SetActive (!state.Friends);
		}

		if (!state.Friends)
		{
			_inviteButton.enabled = true;
		}
		else 
		{
			_inviteButton.enabled = false;
		}
		
		if (state.Levels && state.Friends)
		{	
			OkButton.gameObject.SetActive (true);
			OkButtonDisabled.SetActive (false);
		}
		else
		{
			OkButton.gameObject.SetActive (false);
			OkButtonDisabled.SetActive (true);
		}
	}

	private void CloseWindow(bool rewardToken)
	{
		if (_callback != null)
			_callback (rewardToken);
		
		OnWindowClose ();
	}
	
	#endregion
	private void SendOpenQuestAnalytics()
	{
		AppController appController = AppController.GetInstance ();
		AnalyticsEvent data = new AnalyticsEvent ();
		
		data.event_id = "10.3";
		
		data.event_name = "app task";
		data.event_category = "screen view";
		data.screen = "app task";
		
		// The value counts finished steps, starting from the always-done first one: levels done
		// but friends not gives 2.
		data.event_value = 1;
		
		ViralDataModel.ViralQuestData state = ViralController.CheckViralQuest ();
		if (state.Levels)
		{
			data.event_value++;
		}
		if (state.Friends)
		{
			data.event_value++;
		}
		
		data.value5 = 3;
		
		appController.AnalyticsSender.SendEvent (data);
	}
	
	private void SendQuestAnalytics()
	{
		AppController appController = AppController.GetInstance ();
		AnalyticsEvent data = new AnalyticsEvent ();
		
		data.event_id = "10.4";
		
		data.event_name = "app task";
		data.event_category = "app gift";
		data.event_label = "get coins";
		data.screen = "app task";
		
		data.event_value = 3;
		data.coin_operations = Constants.QUEST_COINS;

		data.value5 = 3;
		
		appController.AnalyticsSender.SendEvent (data);
	}
}
