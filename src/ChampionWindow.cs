/*
 * Presents the player as level champion in a mini top with up to two friends and their scores, and
 * lets the player share the result to the social wall. Init builds the entries from the current
 * social profile, UserDataHolder scores and friendsData, then hands them to the MiniTopController.
 * Sharing builds a PostWallData, posts it without a callback and starts the async indication. When
 * the SocialWorker reports that the matching post finished, the indication ends; a successful
 * animation then runs the callback and closes the window. A test flag swaps in fixed profiles and
 * simulates posting with a delayed coroutine.
 */
using System.Collections;
using NorlaVan.Common.Anticheat;
using UnityEngine;
using System.Collections.Generic;

public class ChampionWindow : BaseWindow
{
    public tk2dUIItem ShareButton;
    public TextMeshController WindowTitle;

    private AvatarLoader _loader;
    private bool[] _avatarLoaded;
    public BaseAsyncIndication Indication;
    private System.Action _callback;
    private SocialWorker _socialWorker;
    private PostWallData _postWallData;
	/// <summary>
	/// When set, profiles are fixed sample data and TestShare simulates sharing instead of a real
	/// post.
	/// </summary>
	private bool _test;

    [SerializeField]
    private MiniTopController _miniTop;
	
	/// <summary>
	/// test defaults to false, and the player's score is read for the current season and level.
	/// </summary>
	public void Init(FriendsBestScore friendsData, System.Action callback, bool test = false)
	{
        FindSocialWorker();
		_avatarLoaded = new bool[3];
        for (int i=0; i<_avatarLoaded.Length; i++)
		{
			_avatarLoaded[i] = false;
		}
		_callback = callback;
		_test = test;
		
		MiniTopPersonData userData = new MiniTopPersonData();
		// Slot 0 starts as a dummy and is overwritten only by the profile fields; without a
		// profile, the dummy name and picture remain.
		userData.MakeDummy(0);
		SocialProfile profile = _socialWorker.GetCurrentSocialProfile();
		if (test)
		{
			profile = new SocialProfile();
			profile.FirstName = "Alex";
			profile.LastName = "Sample";
			profile.Name = profile.FirstName + " " + profile.LastName;
			profile.PictureUrl = "http://avatars.example/test_user_1.jpg";
            profile.Uid = "1000000000";
		}
		if (profile != null)
		{
			userData.Id = profile.Uid;
			userData.Name = profile.Name;
			userData.PictureUrl = profile.PictureUrl;
		}
		userData.Score = UserDataHolder.GetScoreForLevel(AppController.GetInstance().currentSeason, AppController.GetInstance().currentLevel);

		// There are exactly two friend slots, each first filled by MakeDummy(i). A slot takes real
		// data only when friendsData and its LevelInfo exist and hold an entry at that index.
		MiniTopPersonData[] friendsArr = new MiniTopPersonData[2];
		for (int i=0; i<friendsArr.Length; i++)
		{
            friendsArr[i] = new MiniTopPersonData();
            friendsArr[i].MakeDummy(i);
            // This unbraced if governs the if below it, so both conditions must hold before
            // LevelInfo is indexed.
            if (friendsData != null && friendsData.LevelInfo != null)
			if (i < friendsData.LevelInfo.Count)
			{
				friendsArr[i].Id = friendsData.LevelInfo[i].Uid;
				friendsArr[i].Score = friendsData.LevelInfo[i].Score;
				// Id and score come from LevelInfo even when no social profile is found; name and
				// picture then stay as the dummy's.
				SocialProfile friendProfile = _socialWorker.GetFriendSocialProfile(friendsData.LevelInfo[i].Uid);
				if (test)
				{
					if (i == 0)
					{
						friendProfile = new SocialProfile();
						friendProfile.FirstName = "Иван";
						friendProfile.LastName = "Петров";
						friendProfile.Name = friendProfile.FirstName + " " + friendProfile.LastName;
						friendProfile.PictureUrl = "http://avatars.example/test_user_2.jpg";
                        friendProfile.Uid = "1000000001";
					}
					else 
					{
						friendProfile = new SocialProfile();
						friendProfile.FirstName = "Пётр";
						friendProfile.LastName = "Сидоров";
						friendProfile.Name = friendProfile.FirstName + " " + friendProfile.LastName;
						friendProfile.PictureUrl = "http://avatars.example/test_user_3.jpg";
                        friendProfile.Uid = "1000000002";
					}

				}
				if (friendProfile != null)
				{
					friendsArr[i].Name = friendProfile.Name;
					friendsArr[i].PictureUrl = friendProfile.PictureUrl;
				}
			}
		}

        _miniTop.Init(userData, friendsArr);
    }
	
	private void Start()
    {
        RefreshWindow();
        SendOpenChempionWindowAnalytics();
    }

    public void SetCallback(System.Action callback)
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

    protected override void OnEnable()
    {
        base.OnEnable();
        FindSocialWorker();
        // CloseButton is wired to OnCloseButtonPressed here, and each subscription is undone in
        // OnDisable.
        CloseButton.OnClickUIItem += OnCloseButtonPressed;
        ShareButton.OnClickUIItem += OnShareButtonPressed;
        _socialWorker.OnPostFinished += OnPostFinished;
        Indication.OnAnimationFinished += OnIndicationAnimationFinished;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        FindSocialWorker();
        CloseButton.OnClickUIItem -= OnCloseButtonPressed;
        ShareButton.OnClickUIItem -= OnShareButtonPressed;
        _socialWorker.OnPostFinished -= OnPostFinished;
        Indication.OnAnimationFinished -= OnIndicationAnimationFinished;
    }

    private void CloseWindow()
    {
        if (_callback != null)
        {
            _callback.Invoke();
        }
        OnWindowClose();
    }

    /// <summary>
    /// Only a successful indication closes the window; a failed one leaves it open.
    /// </summary>
    private void OnIndicationAnimationFinished(bool success)
    {
        if (success)
        {
            CloseWindow();
        }
    }

    private void OnCloseButtonPressed(tk2dUIItem obj)
    {
        CloseWindow();
    }

    private void OnPostFinished(bool success, PostWallData data)
    {
        // Reference equality ties the result to the post started by StartShare, so results for
        // other posts do not touch the indication.
        if (_postWallData != null && _postWallData == data)
        {
            Indication.ReportOperationEnd(success);
        }

        // The analytics event is sent for any successful result, whether it matched this post or
        // not.
        if (success)
        {  
            SendPostWallAnalytics();
        }
    }

    private void OnShareButtonPressed(tk2dUIItem obj)
    {
        StartShare();
    }

	private IEnumerator TestShare(bool result)
	{
		Debug.Log("start share");
		// Waits two seconds, then reports the given result for the current post data, as a real
		// post would.
		yield return new WaitForSeconds(2);
		OnPostFinished(result, _postWallData);
		Debug.Log("end share");
	}

    private void StartShare()
    {
        Resources.UnloadUnusedAssets();
        int level = AppController.GetInstance().GetCurrentReadableLevelNubmer();
        int score = UserDataHolder.GetScoreForLevel(AppController.GetInstance().currentSeason, AppController.GetInstance().currentLevel);
        string message = LangManager.GetText(LangElement.PostChampionMessage);
        string image = PostWallPictures.GetLevelChampionPicture(_socialWorker.GetCurrentType());
        string textTemplate = LangManager.GetText(LangElement.PostChampionTitle);
        // The title template takes the readable level number and the player's score.
        string text = string.Format(textTemplate, level, score);
        
        // Link, message and picture are also registered per network type for all three networks;
        // the default picture is the one for the network currently in use.
        PostWallData data = new PostWallData(message, text, "https://apps.facebook.com/YOUR_APP_NAME", image);
        data.LinkSet.Add(SocialNetworkType.Facebook, "https://apps.facebook.com/YOUR_APP_NAME");
        data.LinkSet.Add(SocialNetworkType.OK, "http://ok.ru/game/YOUR_APP_NAME");
        data.LinkSet.Add(SocialNetworkType.VK, "http://vk.com/appYOUR_APP_ID");
        data.MessageSet.Add(SocialNetworkType.Facebook, message);
        data.MessageSet.Add(SocialNetworkType.OK, message);
        data.MessageSet.Add(SocialNetworkType.VK, message);
        data.PictureSet.Add(SocialNetworkType.Facebook, PostWallPictures.GetLevelChampionPicture(SocialNetworkType.Facebook));
        data.PictureSet.Add(SocialNetworkType.OK, PostWallPictures.GetLevelChampionPicture(SocialNetworkType.OK));
        data.PictureSet.Add(SocialNetworkType.VK, PostWallPictures.GetLevelChampionPicture(SocialNetworkType.VK));
        data.AdditionalData.Add(AdditionalPostDataType.AppTitle, text);
        // Stored before posting so that OnPostFinished can recognise the result of this post.
        _postWallData = data;
        if (!_test)
        {
            _socialWorker.PostWallNoCallback(data);
        }
		else
		{
			StartCoroutine(TestShare(true));
		}
        // The indication starts after the post call; in test mode, the coroutine's delay keeps its
        // end after this start.
        Indication.ReportOperationStart();
    }
    
    public void RefreshWindow()
    {
    }

    private void SendPostWallAnalytics () 
    {
        AppController currentApp = AppController.GetInstance();
        AnalyticsEvent level_champion_post = new AnalyticsEvent();
        level_champion_post.event_id = "7.3";
        level_champion_post.event_name = "level champion";
        level_champion_post.event_category = "wall post";
        level_champion_post.screen = "level champion";
        ViralController.IncreaseViralActionId();
        // The viral action id is incremented before it is read, so each post reports a new value.
        level_champion_post.event_count = ViralController.GetViralActionId();
        currentApp.AnalyticsSender.SendEvent(level_champion_post);
    }

    private void SendOpenChempionWindowAnalytics () 
    {
        AppController currentApp = AppController.GetInstance();
        AnalyticsEvent level_champion = new AnalyticsEvent();
        level_champion.event_id = "7.2";
        level_champion.event_name = "level champion";
        level_champion.event_category = "screen view";
        currentApp.AnalyticsSender.SendEvent(level_champion);
    }
}
