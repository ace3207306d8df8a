/*
 * Lets the player pick friends and sends them an invite, or a request for lives or food, through
 * the social worker. Init chooses the friend source and filters for the window type, and Start
 * sets the titles and sends the open analytics event. Selecting friends swaps in the active send
 * button, and sending starts the indicator and dispatches by type. Invite results end the
 * indicator, store _sendResult and close the window on success. Message results only end the
 * indicator. A successful indicator animation closes the window and runs the callback.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;

public class SelectFriendsWindow : BaseWindow
{
	#region Public fields


	public event Action OnSend;

	/// <summary>
	/// Raised from the close button with the last invite result, which stays false until an invite
	/// succeeds.
	/// </summary>
	public event Action<bool> OnSendFinished;

	public TextMeshController WindowTitle;
	
	public tk2dUIItem SendButton;
	
	public TextMeshController SendButtonTitle;
	
	public GameObject SendButtonDisabled;
	
	public TextMeshController SendButtonDisabledTitle;
	
	public FriendsList FriendsList;
	
	public BaseAsyncIndication Indication;	



	#endregion
	
	#region Private fields
	
	private InviteData _inviteData;
	
	private bool _isPopupWindow;

	private SelectFriendsWindowType _selectFriendsType;

    /// <summary>
    /// Holds the latest invite outcome: Start resets it, OnInviteFinished sets it, and the close
    /// button and OnShareEnds read it.
    /// </summary>
    private bool _sendResult = false;

	private SocialWorker _socialWorker;
	private bool _test;

	private Action _callback;

	#endregion

	#region Public methods
	
	public void Init(SelectFriendsWindowType windowType, bool test = false)
	{
		FindSocialWorker();

		_selectFriendsType = windowType;
		_test = test;

		// Test mode uses fake friends; otherwise invites go to invitable friends and requests go
		// to friends already in the app.
		if (!test)
		{
			if (_selectFriendsType == SelectFriendsWindowType.SendInvite)
			{
				FriendsList.Init (FriendsListType.InvitableFriends);
			}
			else
			{
				// Filters are added before FriendsList.Init. Food and lives requests use the
				// social worker's lists of earlier sends, while SendLives gets no filter.
				if (_selectFriendsType == SelectFriendsWindowType.RequestFood)
				{
					FriendsList.AddFilter (_socialWorker.AlreadySendPaywalls);
				}
				else if (_selectFriendsType == SelectFriendsWindowType.RequestLives)
				{
					FriendsList.AddFilter (_socialWorker.AlreadySendLives);
				}

				FriendsList.Init (FriendsListType.AppFriends);
			}
		}
		else
		{
			FriendsList.Init(FriendsListType.FakeFriends);		
		}
	}

	public void AddCallback(Action callback)
	{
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
        _sendResult = false;
	    Refresh();

		SendOpenWindowAnalytics ();
	}

	private void Refresh()
	{
		// Each window type sets its own title and send-button text; other types keep the prefab
		// text.
		switch (_selectFriendsType)
		{
			case SelectFriendsWindowType.SendInvite:
				SetWindowTitle(LangElement.SelectFriendsWindowSendInviteTitle);
				SetSendButtonTitle(LangElement.SelectFriendsWindowSendInviteButton);
				break;
			case SelectFriendsWindowType.SendLives:
				SetWindowTitle(LangElement.SelectFriendsWindowSendLivesTitle);
				SetSendButtonTitle(LangElement.SelectFriendsWindowSendLivesButton);
				break;
			case SelectFriendsWindowType.RequestLives:
				SetWindowTitle(LangElement.SelectFriendsWindowRequestLivesTitle);
				SetSendButtonTitle(LangElement.SelectFriendsWindowRequestLivesButton);
				break;
			case SelectFriendsWindowType.RequestFood:
				SetWindowTitle(LangElement.SelectFriendsWindowRequestFoodTitle);
				SetSendButtonTitle(LangElement.SelectFriendsWindowRequestFoodButton);
				break;
		}		
	}


	public void SetPopupWindow(bool popup)
	{
		_isPopupWindow = popup;
	}

	public void SetInviteData(InviteData inviteData)
	{
		_inviteData = inviteData;
	}
	

	
	
	private void SetWindowTitle(LangElement element)
	{
		if (WindowTitle != null)
		{
			WindowTitle.Text = LangManager.GetText(element);
			WindowTitle.Commit();
		}
	}
	
	private void SetSendButtonTitle(LangElement element)
	{
		if (SendButtonTitle != null)
		{
			SendButtonTitle.Text = LangManager.GetText(element);
			SendButtonTitle.Commit();
		}
				
		// The cast uses Unity's object-to-bool conversion, which is false for null or destroyed
		// objects, so a missing disabled title is skipped.
		if ((bool)SendButtonDisabledTitle)
		{
			SendButtonDisabledTitle.Text = LangManager.GetText(element);
			SendButtonDisabledTitle.Commit();
		}
	}
	
	
	
	#endregion
	
	#region Window callbacks

	
	protected override void OnEnable()
	{
		// The social worker is fetched before subscribing because OnEnable can run before Init.
		FindSocialWorker ();

		base.OnEnable();


		SendButton.OnClickUIItem += OnSendButtonClick;
		FriendsList.OnSelectedChange += OnFriensSelectedChange;
		_socialWorker.OnInviteFinished += OnInviteFinished;
		_socialWorker.OnSendMessageFinished += OnSendMessageFinished;
		Indication.OnAnimationFinished += Indication_OnAnimationFinished;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		
		SendButton.OnClickUIItem -= OnSendButtonClick;
		FriendsList.OnSelectedChange -= OnFriensSelectedChange;
		// This is the same instance as _socialWorker, which is found in OnEnable.
		AppController.GetInstance().SocialWorker.OnInviteFinished -= OnInviteFinished;
		_socialWorker.OnSendMessageFinished -= OnSendMessageFinished;
		Indication.OnAnimationFinished -= Indication_OnAnimationFinished;
	}

	void Indication_OnAnimationFinished(bool success)
	{
		if (success)
		{
			CloseWindowWithCallback ();
		}
	}

	private void OnSendMessageFinished(InviteData data, PostMessageType type, bool success)
	{
		// Any send-message result ends the indication, with no check of data or type; closing then
		// waits for the indicator animation.
		Indication.ReportOperationEnd (success);
	}

    protected override void OnCloseButtonClick(tk2dUIItem obj)
    {
		// Listeners learn whether an invite went through before the window closes by the callback
		// path.
		if (OnSendFinished != null)
		{
			OnSendFinished(_sendResult);
		}

		CloseWindowWithCallback ();
    }

	#endregion
	
	#region Friends list callbacks
	
	private void OnFriensSelectedChange()
	{
		List<SocialProfile> selectedFriends = FriendsList.GetSelectedItems();
		
		if (SendButton != null)
		{
			// Exactly one of the active and disabled send buttons shows, and the active one needs
			// at least one selected friend.
			SendButton.gameObject.SetActive(selectedFriends.Count > 0);
		}
		if (SendButtonDisabled != null)
		{
			SendButtonDisabled.SetActive(selectedFriends.Count <= 0);
		}
	}
	
	#endregion
	
	#region Buttons callbacks
	
	private void OnSendButtonClick(tk2dUIItem sender)
	{
		// When offline, nothing is sent and the indicator does not start; only the no-internet
		// window is shown.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			AppController.GetInstance().ShowNoInternetWindow(null);
		}
		else 
		{
			// The indicator starts before the send, so a result reported at once still ends it.
			// SendLives has no send action here, so it ends at once as failed.
			Indication.ReportOperationStart();

			switch (_selectFriendsType)
			{
				case SelectFriendsWindowType.SendInvite:
					SendInvite();
					break;
				case SelectFriendsWindowType.SendLives:
					Indication.ReportOperationEnd(false);
					break;
				case SelectFriendsWindowType.RequestFood:
					SendPostMessage (PostMessageType.Paywall);
					break;
				case SelectFriendsWindowType.RequestLives:
					SendPostMessage (PostMessageType.Lives);
					break;
			}
		}
	}
	
	#endregion
	
	#region Public methods
	
	private void SendInvite()
	{
		List<SocialProfile> selectedFriends = FriendsList.GetSelectedItems();
		List<LangElement> langIds = new List<LangElement>(){LangElement.playWithFriends1, LangElement.playWithFriends2, LangElement.playWithFriends3, LangElement.playWithFriends4};
		// Random.Range with ints excludes the upper bound, so one of the four messages is chosen,
		// with an index from 0 to 3.
		int rand = UnityEngine.Random.Range(0, langIds.Count);
		string inviteMessage = LangManager.GetText(langIds[rand]);
		
		_inviteData = new InviteData(inviteMessage, "https://play.example/holiday-game");
		_inviteData.LinkSet.Add(SocialNetworkType.Facebook, "https://play.example/holiday-game");
		_inviteData.LinkSet.Add(SocialNetworkType.VK, "http://vk-app.example/holiday-game");
		_inviteData.LinkSet.Add(SocialNetworkType.OK, "http://ok-app.example/holiday-game");
		
		// User ids follow the order of the selected list; with no friends selected the array is
		// empty.
		_inviteData.UserIds = new string[selectedFriends.Count];
		for (int i = 0; i < selectedFriends.Count; i++)
		{
			_inviteData.UserIds[i] = selectedFriends[i].Uid;
		}
		
		AppController.GetInstance().SocialWorker.Invite(_inviteData);
		
		// OnSend fires right after the invite is handed to the social worker, not when it
		// finishes.
		if (OnSend != null)
			OnSend();
	}
	

	private void OnInviteFinished(bool result, InviteData data)
	{
		_sendResult = result;

		// The indicator gets the result first. On success the window then closes at once through
		// OnWindowClose, which does not run _callback.
		Indication.ReportOperationEnd(result);

		if (_sendResult)
			OnWindowClose();
		
		// Analytics count only successful invites that named at least one user;
		// SendInviteAnalytics reads the stored _inviteData.
		if (result && data.UserIds.Length > 0)
		{
			SendInviteAnalytics();
		}
	}
	
	/// <summary>
	/// Called from outside the window. A failed or absent invite result closes the window and runs
	/// the callback, while a success leaves it open.
	/// </summary>
	public void OnShareEnds()
	{
		SendButton.gameObject.SetActive(true);
	    if (!_sendResult)
	    {
	        CloseWindowWithCallback();
	    }
	}
	#endregion
	
	
	
	
	#region Analytics
	
	private void SendOpenWindowAnalytics()
	{
		// Only the invite window reports an open event; SendLives and the request types send none.
		switch (_selectFriendsType)
		{
			case SelectFriendsWindowType.SendInvite:
				SendOpenInviteWindowAnalytics();
				break;
			case SelectFriendsWindowType.SendLives:
				break;
				
		}
	}


	private void SendPostMessage(PostMessageType type)
	{
		string message = string.Empty;
		// Types other than Lives and Paywall get an empty message.
		switch (type)
		{
			case PostMessageType.Lives:
				message = LangManager.GetText(LangElement.lifeFromFriends);
				break;
				
			case PostMessageType.Paywall :
				message = LangManager.GetText(LangElement.keyFromFriends);
				break;
		}
		
		_inviteData = new InviteData(message, "https://play.example/holiday-game");
		
		List<SocialProfile> selectedFriends = FriendsList.GetSelectedItems();
		List<string> ids = new List<string>();
		foreach (var friend in selectedFriends)
		{
			ids.Add(friend.Uid);
		}
		_inviteData.UserIds = ids.ToArray();
		
		if (!_test)
		{
			_socialWorker.SendPostMessage (_inviteData, type);
		}
		else
		{
			// Test mode logs one id per line and, after three seconds, reports the send as failed
			// through the same handler a real result uses.
			string uidsLog = string.Empty;
			foreach (var uid in _inviteData.UserIds)
			{
				uidsLog += uid + "\r\n";
			}
			Debug.Log(uidsLog);
			StartCoroutine(TestSendMessage(false, type));
		}
	}

	private IEnumerator TestSendMessage(bool result, PostMessageType type)
	{
		yield return new WaitForSeconds (3.0f);
		OnSendMessageFinished (_inviteData, type, result);
	}


	private void SendOpenInviteWindowAnalytics()
	{
		AppController appController = AppController.GetInstance ();
		AnalyticsEvent data = new AnalyticsEvent ();
		
		data.event_id = "8.1";
		
		data.event_name = "invite";
		data.event_category = "screen view";
		if (_isPopupWindow)
		{
			data.event_label = "popup screen";
		}
		else
		{
			data.event_label = "add friend button";
		}
		data.screen = "invite friends";
		
		appController.AnalyticsSender.SendEvent (data);
	}

	private void SendInviteAnalytics()
	{
		AppController appController = AppController.GetInstance ();
		AnalyticsEvent data = new AnalyticsEvent ();
		
		data.event_id = "8.2";
		
		data.event_name = "invite";
		data.event_category = "invitation";
		if (_isPopupWindow)
		{
			data.event_label = "popup screen";
		}
		else
		{
			data.event_label = "add friend button";
		}
		data.screen = "invite friends";
		
		// The viral action id is raised before it is read, so each event carries the new value;
		// value3 is the number of invited users.
		ViralController.IncreaseViralActionId();
		data.event_count = ViralController.GetViralActionId();
		data.value3 = _inviteData.UserIds.Length;
		
		appController.AnalyticsSender.SendEvent (data);
	}

	private void CloseWindowWithCallback()
	{
		// Here the window closes before _callback runs, the reverse of the close order in the
		// other windows.
		OnWindowClose();

		if (_callback != null)
			_callback ();
	}


	
	#endregion
}
