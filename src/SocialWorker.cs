/*
 * Drives social-network sign-in and the social features built on it inside a Unity scene. A login
 * runs as a chain of callbacks: Login checks reachability and the sync guard, the integration
 * signs in, LoginIenumerator fetches in-app friends, OnGetAppFriendsFinished fetches invitable
 * friends, OnGetInvFriendsFinished strips app friends from that list, RefreshData syncs with the
 * game server, and OnRefreshDataFinihed saves the session, while every failure in the chain goes
 * to OnLoginQueryFailed. The saved SocialData decides whether the player counts as logged in
 * before. The server sync fills the Reqeusts and Responses mail lists, which accepting posts later
 * trims. Wall posts, invites, app requests, profile and friend queries fall back to the network
 * chooser and a login when the integration is not signed in. Init has to run before the other
 * methods, since it creates the collections and loads the saved data they read.
 */
using ServerDataModel;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SocialWorker : MonoBehaviour
{
    /// <summary>
    /// Result codes this class puts into responses it builds itself, next to the codes from
    /// BaseResponse and the integration; callers compare against them to tell a missing connection,
    /// a chooser closed with None and a rejected second sync apart.
    /// </summary>
    public const int CODE_NO_INTERNET = -99;
    public const int CODE_USER_CANCEL = -101;
    public const int CODE_ALREADY_SYNC = -103;

    public SocialNetworkType LastNetwork;

    /// <summary>
    /// Listeners subscribe here for login, posting, invite, message and sync results; the class
    /// raises them only behind null checks, because invoking an event with no subscribers would
    /// throw.
    /// </summary>
    public event Action OnLogoutFinished;
    public event Action<bool, PostWallData> OnPostFinished;
    public event Action<bool, InviteData> OnInviteFinished;
    public event Action<bool> OnInviteWindowFinished;
    public event Action<bool, InviteData> OnAppRequestFinished;
    public event Action<int, bool> OnConsumeMessageFinished;
    public event Action<bool> OnConsumeMessagePackFinished;
    public event Action<bool, InviteData> OnGetCoinsFromFriendFinished;
    public event Action<bool> OnServerSyncFinished;
    public event Action<LoginResponse> OnLoginFinished;
    public event Action<InviteData, PostMessageType, bool> OnSendMessageFinished;
    /// <summary>
    /// FireOnMessageAccepted passes the request flag as the third argument and the success flag as
    /// the fourth.
    /// </summary>
    public event Action<InviteData, PostMessageType, bool, bool> OnMessageAccepted;
    public event Action<FriendsBestScore> OnGetFriendsBestScore;

    /// <summary>
    /// Game-server client assigned from outside this class and used by RefreshData,
    /// AcceptRequestImpl, SendMessageImpl and GetFriendsBestScore, so it must be set before any of
    /// those run.
    /// </summary>
    public ServerWorker ServerWorker;

    /// <summary>
    /// Persisted session record, read in Init, rewritten after each successful login and on logout;
    /// a saved Type marks a current saved session (WasLoginedBefore), a non-empty UserId marks that
    /// a login ever completed (NeverLoginedBefore), and Logout resets only the Type.
    /// </summary>
    private SocialData _socialData;

    /// <summary>
    /// Friends already in the app, filled in the second login step and cleared on logout;
    /// RefreshData sends their uids to the server and the viral report counts them.
    /// </summary>
    private List<SocialProfile> _appFriends;
    /// <summary>
    /// Invitable friends with every app friend removed, set in the third login step and cleared on
    /// logout.
    /// </summary>
    private List<SocialProfile> _invitableFriends;
    /// <summary>
    /// Signed-in user's profile from the integration, set during a full login and nulled on logout,
    /// so it is null until a login completes in this session.
    /// </summary>
    private SocialProfile _userProfile;
    private bool socialProfileChanged;

    /// <summary>
    /// Local cache of friends' best scores and progress, loaded in Init and cleaned on logout.
    /// </summary>
    private SocialDataHolder _socialDataHolder;

    /// <summary>
    /// Set by Login when called with sync true and cleared in StartSync's callback, so a second
    /// sync started while one is running is turned away with CODE_ALREADY_SYNC.
    /// </summary>
    private bool _isSyncStarted;

    /// <summary>
    /// Pending mail from the last server sync, keyed by message type and holding friend ppids; both
    /// maps are rebuilt on each successful sync, trimmed when a message is accepted and emptied on
    /// logout.
    /// </summary>
    public Dictionary<PostMessageType, List<string>> Reqeusts;
    public Dictionary<PostMessageType, List<string>> Responses;

    /// <summary>
    /// Friend ids the server lists as already sent keys and as lives on countdown; each successful
    /// sync replaces both lists wholesale.
    /// </summary>
    public List<string> AlreadySendPaywalls;
    public List<string> AlreadySendLives;

    /// <summary>
    /// Starts true; after every successful sync it is true only when the server's posted-lives
    /// counter is zero or less.
    /// </summary>
    public bool IsLivesRequestAvaliable = true;

    /// <summary>
    /// Starts the integration, loads the saved session and the score cache, and creates the lists
    /// and maps that other methods read without null checks, which is why it must come first.
    /// </summary>
    public void Init()
    {
        Integration.Init();
        _socialData = PlayerPrefsSaver.ReadSocialData();

        _appFriends = new List<SocialProfile>();
        _invitableFriends = new List<SocialProfile>();
        _socialDataHolder = new SocialDataHolder();
        _socialDataHolder.ReadData();

        Reqeusts = new Dictionary<PostMessageType, List<string>>();
        Responses = new Dictionary<PostMessageType, List<string>>();

        AlreadySendPaywalls = new List<string>();
        AlreadySendLives = new List<string>();

        // Login sets this localized close label again before every sign-in attempt.
        WebViewObject.ExitButtonLabel = LangManager.GetText(LangElement.ButtonLabelClose);
    }

    /// <summary>
    /// Starts the login chain and reports the outcome once through callback, from
    /// OnRefreshDataFinihed on success or OnLoginQueryFailed on failure. With sync true it is the
    /// background resync path: a second sync is refused while one runs, OnLoginFinished is not
    /// raised and a failure never triggers a logout. Offline it fails at once with
    /// CODE_NO_INTERNET.
    /// </summary>
    public void Login(SocialNetworkType type, Action<LoginResponse> callback, bool sync = false)
    {
        WebViewObject.ExitButtonLabel = LangManager.GetText(LangElement.ButtonLabelClose);
        if (IsInternet())
        {
            if (sync)
            {
                // The refusal goes out with sync true, so it neither raises OnLoginFinished nor
                // logs out, and it returns before the flag is touched, leaving the running sync's
                // state alone.
                if (_isSyncStarted)
                {
                    var alreadySyncResponse = new LoginResponse();
                    alreadySyncResponse.Text = "syncronization already started";
                    alreadySyncResponse.Code = CODE_ALREADY_SYNC;
                    Debug.Log("syncronization already started");
                    OnLoginQueryFailed(callback, alreadySyncResponse, true);
                    return;
                }
                // The flag stays set through every asynchronous step that follows; in this class
                // only StartSync's callback clears it.
                _isSyncStarted = true;
            }

            // The start-of-login analytics event is sent only when no network type is saved, so a
            // relogin over a saved session sends nothing.
            if(!WasLoginedBefore())
            {
                SendStartLoginEvent(type);
            }

            Integration.Login(new LoginOptions()
            {
                SocialNetwork = type
            }, response =>
            {
                    // The integration result is passed on with the original callback and sync
                    // flag, whether the sign-in succeeded or not.
                    OnNetworkLoginFinished(response, callback, sync);
            }
            );
        }
        else
        {
            LoginResponse response = new LoginResponse();
            response.Text = "No internet";
            response.Code = CODE_NO_INTERNET;
            OnLoginQueryFailed(callback, response, sync);
        }
    }

    /// <summary>
    /// Only Facebook, OK and VK produce an event; any other type returns before SendEvent, so
    /// nothing is sent.
    /// </summary>
    private void SendStartLoginEvent(SocialNetworkType type)
    {
        var appController = AppController.GetInstance();
        AnalyticsEvent startLoginEvent = new AnalyticsEvent();
        startLoginEvent.event_id = "10.18";
        startLoginEvent.event_name = "auth-openform";
        startLoginEvent.event_category = "system";
        startLoginEvent.event_label = string.Empty;
        switch (type)
        {
            case SocialNetworkType.Facebook:
                startLoginEvent.event_label = "fb";
                break;
            case SocialNetworkType.OK:
                startLoginEvent.event_label = "ok";
                break;
            case SocialNetworkType.VK:
                startLoginEvent.event_label = "vk";
                break;
            default:
                return;
        }
        startLoginEvent.screen = "social";
        appController.AnalyticsSender.SendEvent(startLoginEvent);
    }

    /// <summary>
    /// Called at the end of every OnLoginQueryFailed, so each failed login, including cancels and
    /// refused syncs, is reported with the response text as its label.
    /// </summary>
    private void SendLoginFailEvent(string text)
    {
        AnalyticsEvent loginFailedEvent = new AnalyticsEvent();
        loginFailedEvent.event_id = "10.19";
        loginFailedEvent.event_name = "auth-fail";
        loginFailedEvent.event_category = "system";
        loginFailedEvent.event_label = text;
        loginFailedEvent.screen = "social";
        AppController.GetInstance().AnalyticsSender.SendEvent(loginFailedEvent);
    }

    /// <summary>
    /// The label is the fixed prefix plus the network code, so a Facebook login gives "ssc via fb";
    /// unlisted types return without sending, and the event also carries 300 in coin_operations.
    /// </summary>
    private void SendFirstLoginEvent(SocialNetworkType type)
    {
        var appController = AppController.GetInstance();
        AnalyticsEvent startLoginEvent = new AnalyticsEvent();
        startLoginEvent.event_id = "10.26";
        startLoginEvent.event_name = "auth-pass-first";
        startLoginEvent.event_category = "app gift";
        startLoginEvent.event_label = "ssc via ";

        switch (type)
        {
            case SocialNetworkType.Facebook:
                startLoginEvent.event_label += "fb";
                break;
            case SocialNetworkType.OK:
                startLoginEvent.event_label += "ok";
                break;
            case SocialNetworkType.VK:
                startLoginEvent.event_label += "vk";
                break;
            default:
                return;
        }
        startLoginEvent.screen = "authorization";
        startLoginEvent.coin_operations = 300;
        appController.AnalyticsSender.SendEvent(startLoginEvent);
    }


    /// <summary>
    /// Shows the network chooser and logs in with the picked network, passing a callback that does
    /// nothing, so the result reaches code only through OnLoginFinished; choosing None skips the
    /// login entirely.
    /// </summary>
    public void LoginAnyPlace()
    {
        var auth = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Auth) as AuthWindow;
        auth.Init((SocialNetworkType result) =>
        {
            if(result != SocialNetworkType.None)
                Login(result, EmptyLoginCallback);
        });
    }

    private void EmptyLoginCallback(LoginResponse response)
    {

    }

    /// <summary>
    /// Receives the integration's result for success and failure alike; the success check happens
    /// later, in LoginIenumerator.
    /// </summary>
    private void OnNetworkLoginFinished(LoginResponse loginResponse, Action<LoginResponse> callback, bool sync = false)
    {
        // This checks the stored UserId before OnRefreshDataFinihed overwrites it, so the
        // first-login analytics event fires on the first network login that names its network,
        // even if the later friends fetch or server sync fails.
        if (NeverLoginedBefore())
        {
            SendFirstLoginEvent(loginResponse.Type);
        }
        StartCoroutine(LoginIenumerator(loginResponse, callback, sync));
    }

    /// <summary>
    /// Waits for unused assets to unload and then one more frame before going on with the login. On
    /// success it asks for in-app friends; on failure the integration's response goes to the
    /// failure path as it is, except that an offline state replaces its code with CODE_NO_INTERNET.
    /// </summary>
    private IEnumerator LoginIenumerator(LoginResponse loginResponse, Action<LoginResponse> callback, bool sync = false)
    {
        yield return Resources.UnloadUnusedAssets();
        yield return null;

        // Reachability is checked again because the sign-in and the asset unload take time, and
        // the connection can be lost in between.
        if (IsInternet())
        {
            if (loginResponse.Code == BaseResponse.CODE_SUCCESS)
            {
                var options = new GetFriendsOptions();
                options.InApp = true;
                // GetFriends calls the integration directly only while Integration.IsLogined is
                // true; otherwise it would open the chooser and start a nested login.
                GetFriends(options, (FriendsListResponse inAppFriends) =>
                {
                    OnGetAppFriendsFinished(inAppFriends, callback, loginResponse, sync);
                }
                );
            }
            else
            {
                OnLoginQueryFailed(callback, loginResponse, sync);
            }
        }
        else
        {
            loginResponse.Code = CODE_NO_INTERNET;
            OnLoginQueryFailed(callback, loginResponse, sync);
        }
    }

    /// <summary>
    /// Second step: stores the in-app friends and requests the invitable list. A failed fetch
    /// copies that call's code into loginResponse, so the caller sees why the login failed.
    /// </summary>
    private void OnGetAppFriendsFinished(FriendsListResponse friendsListResponse, Action<LoginResponse> callback, LoginResponse loginResponse, bool sync = false)
    {
        if (IsInternet())
        {
            if (friendsListResponse.Code == BaseResponse.CODE_SUCCESS)
            {
                SendAppFriendReadyEvent();
                Debug.Log("OnGetAppFriendsFinished");
                // Stored before the invitable fetch, because the next step filters against this
                // list and RefreshData sends its uids to the server.
                _appFriends = friendsListResponse.FriendsList;
                var options = new GetFriendsOptions();
                options.InApp = false;
                GetFriends(options, (FriendsListResponse invFriends) =>
                {
                    OnGetInvFriendsFinished(invFriends, callback, loginResponse, sync);
                }
                );
            }
            else
            {
                loginResponse.Code = friendsListResponse.Code;
                OnLoginQueryFailed(callback, loginResponse, sync);
            }
        }
        else
        {
            loginResponse.Code = CODE_NO_INTERNET;
            OnLoginQueryFailed(callback, loginResponse, sync);
        }
    }

    /// <summary>
    /// Third step: strips app friends from the invitable list, stores it with the user profile,
    /// then syncs with the game server; a failed fetch or lost connection goes to the failure path
    /// with the matching code.
    /// </summary>
    private void OnGetInvFriendsFinished(FriendsListResponse invFriends, Action<LoginResponse> callback, LoginResponse loginResponse, bool sync = false)
    {
        if (IsInternet())
        {
            if (invFriends.Code == BaseResponse.CODE_SUCCESS)
            {
                SendAllFriendReadyEvent();
                // Example: app friends with uids A and B against invitable A, C, A; for A, the
                // first match removes A and j steps back, C is kept, the second A is removed, and
                // B matches nothing, leaving invitable C.
                for (int i = 0; i < _appFriends.Count; i++)
                {
                    // The inner loop removes from the list it is indexing and steps j back, so the
                    // next element, shifted into slot j, is checked too. Each app friend is
                    // compared against every invitable friend, so the cost grows with the product
                    // of both list sizes.
                    for (int j = 0; j < invFriends.FriendsList.Count; j++)
                    {
                        if (_appFriends[i].Uid == invFriends.FriendsList[j].Uid)
                        {
                            Debug.Log(_appFriends[i].Name);
                            invFriends.FriendsList.Remove(invFriends.FriendsList[j]);
                            j--;
                        }
                    }
                }
                _invitableFriends = invFriends.FriendsList;
                // Taken here so RefreshData can send the user's first name, last name and sex with
                // the sync.
                _userProfile = Integration.GetUserProfile();

                // The server sync result decides whether the login completes or fails.
                RefreshData(loginResponse, dataRefreshed =>
                {
                    OnRefreshDataFinihed(dataRefreshed, loginResponse, callback, sync);
                }
                );
            }
            else
            {
                loginResponse.Code = invFriends.Code;
                OnLoginQueryFailed(callback, loginResponse, sync);
            }
        }
        else
        {
            loginResponse.Code = CODE_NO_INTERNET;
            OnLoginQueryFailed(callback, loginResponse, sync);
        }
    }

    private void FireOnLoginFinishedEvent(LoginResponse loginResponse)
    {
        if(OnLoginFinished != null)
        {
            OnLoginFinished(loginResponse);
        }
    }

    /// <summary>
    /// Final step. After a successful sync it decides the reward flag, overwrites the saved session
    /// with this login's id, type and token, saves it along with the user data, and only then calls
    /// the callback; a failed sync turns the whole login into a failure.
    /// </summary>
    private void OnRefreshDataFinihed(bool dataRefreshed, LoginResponse loginResponse, Action<LoginResponse> callback, bool sync=false)
    {
        if (dataRefreshed)
        {
            // This runs before the saved UserId is replaced below, so RewardToken is true only for
            // the first login that completes against the saved data; after this pass
            // NeverLoginedBefore is false for any login with a non-empty id.
            if (NeverLoginedBefore())
            {
                UserDataHolder.OnSucessLoginedFirstTime();
                loginResponse.RewardToken = true;
            }
            else
            {
                loginResponse.RewardToken = false;
            }
            _socialData.Clear();
            _socialData.UserId = loginResponse.UserId;
            _socialData.Type = loginResponse.Type;
            _socialData.AccessToken = loginResponse.AccessToken;
            // The viral report fires on every successful login with three or more app friends, not
            // only the first; two friends give no report.
            if (_appFriends.Count >= 3)
            {
                ViralController.Report3FriendsInGame();
            }
            PlayerPrefsSaver.WriteSocialData(_socialData);
            // The last type and id stored here are what RefreshData compares on the next login to
            // decide whether to reset progress.
            UserDataHolder.SetLastSocialType(_socialData.Type);
            UserDataHolder.SetLastSocialUserId(_socialData.UserId);
            UserDataHolder.WriteUserData();
            // The per-call callback runs before OnLoginFinished, and sync logins skip the event,
            // so only the caller learns of a resync.
            callback(loginResponse);

            if (!sync)
            {
                FireOnLoginFinishedEvent(loginResponse);
            }
        }
        else
        {
            // The network login itself succeeded here, but a failed server sync is reported with
            // code -11.
            loginResponse.Code = -11;
            OnLoginQueryFailed(callback, loginResponse, sync);
        }
    }

    /// <summary>
    /// Common failure exit of the login chain. For a non-sync login where the integration is still
    /// signed in but no network type is saved, it logs out first and delivers the result from the
    /// logout callback, so the integration is not left signed in without saved session data. In
    /// sync mode no event is raised and no logout happens. The fail analytics event is sent as soon
    /// as the branch is chosen, even while the delivery still waits for the logout.
    /// </summary>
    private void OnLoginQueryFailed(Action<LoginResponse> callback, LoginResponse response, bool sync)
    {
        if (Integration.IsLogined() && !sync)
        {
            if (!WasLoginedBefore())
            {
                // This logout also empties friends, mail and the score cache; the login result is
                // delivered inside the logout callback, before OnLogoutFinished is raised.
                Logout(() =>
                {
                    if (!sync)
                    {
                        FireOnLoginFinishedEvent(response);
                    }
                    callback(response);
                });
            }
            else
            {
                if(!sync)
                {
                    FireOnLoginFinishedEvent(response);
                }
                callback(response);
            }
        }
        else
        {
            if (!sync)
            {
                FireOnLoginFinishedEvent(response);
            }
            callback(response);
        }
        SendLoginFailEvent(response.Text);
    }

    /// <summary>
    /// Sent once the in-app friends fetch succeeds; the event carries no label.
    /// </summary>
    private void SendAppFriendReadyEvent()
    {
        var appController = AppController.GetInstance();
        AnalyticsEvent appFriendReadyEvent = new AnalyticsEvent();
        appFriendReadyEvent.event_id = "10.20";
        appFriendReadyEvent.event_name = "get-friends-in-app";
        appFriendReadyEvent.event_category = "system";
        appFriendReadyEvent.screen = "social";
        appController.AnalyticsSender.SendEvent(appFriendReadyEvent);
    }

    /// <summary>
    /// Sent once the invitable friends fetch succeeds, before the app friends are filtered out of
    /// it.
    /// </summary>
    private void SendAllFriendReadyEvent()
    {
        var appController = AppController.GetInstance();
        AnalyticsEvent allFriendReadyEvent = new AnalyticsEvent();
        allFriendReadyEvent.event_id = "10.21";
        allFriendReadyEvent.event_name = "get-all-friends";
        allFriendReadyEvent.event_category = "system";
        allFriendReadyEvent.screen = "social";
        appController.AnalyticsSender.SendEvent(allFriendReadyEvent);
    }

    /// <summary>
    /// Builds the auth payload from the user id, the app friends' uids, the network type and, when
    /// a profile is known, names and sex, decides whether local progress must be reset, then syncs
    /// with the server. A non-null reply is applied and rebuilds the mail lists before reporting
    /// true; a null reply reports false and leaves local state unchanged.
    /// </summary>
    private void RefreshData(LoginResponse response, Action<bool> callback)
    {
        AuthRequestData data = new AuthRequestData();

        data.Id = response.UserId;

        List<string> friendIds = new List<string>();

        foreach (SocialProfile profile in _appFriends)
        {
            friendIds.Add(profile.Uid);
        }

        data.Friends = friendIds;
        data.type = response.Type;

        if (_userProfile != null)
        {
            data.FirstName = _userProfile.FirstName;
            data.LastName = _userProfile.LastName;
            data.sex = _userProfile.Sex;
        }

        // Progress is reset when the saved last network differs from this one, or when it is the
        // same network with a different, non-empty saved id. Example: last VK user 1 then VK user
        // 2 resets; last VK then Facebook resets; no saved network never resets; same network with
        // an empty saved id does not reset.
        bool resetProgress = false;

        if (UserDataHolder.GetLastSocialType() != SocialNetworkType.None)
        {
            if (UserDataHolder.GetLastSocialType() == response.Type)
            {
                if (!string.IsNullOrEmpty(UserDataHolder.GetLastSocialUserId()) && UserDataHolder.GetLastSocialUserId() != response.UserId)
                {
                    resetProgress = true;
                }
            }
            else
            {
                resetProgress = true;
            }
        }

        // resetProgress is worked out before the request and applied only on a non-null reply,
        // ahead of ChangeLocalData, so the server data is written over a reset profile.
        ServerWorker.Sync(data, syncResponse =>
        {
            if (syncResponse != null)
            {
                if (resetProgress)
                {
                    UserDataHolder.ResetUserProgress();
                }
                UserDataHolder.ChangeLocalData(syncResponse);

                // Both maps must be emptied before refilling, because AddRequest and AddResponse
                // use Dictionary.Add, which throws when the key is already present.
                Reqeusts.Clear();
                Responses.Clear();

                AddRequest(PostMessageType.Lives, syncResponse.sync.requests.get_life);
                AddRequest(PostMessageType.Paywall, syncResponse.sync.requests.get_keys);

                AddResponse(PostMessageType.Lives, syncResponse.sync.responses.get_life);
                AddResponse(PostMessageType.Paywall, syncResponse.sync.responses.get_keys);
                AddResponse(PostMessageType.Boosters, syncResponse.sync.responses.get_boosters);
                AddResponse(PostMessageType.NewFriend, syncResponse.sync.responses.invited_friends);

                // New lists are built from the server's lists, so later local edits to these
                // fields leave the reply object alone.
                AlreadySendPaywalls = new List<string>(syncResponse.sync.already_sent_keys);
                AlreadySendLives = new List<string>(syncResponse.sync.countdown_sent_lives);

                // Example: a get_life counter of 0 makes lives requests available; 1 or more
                // blocks them until a later sync.
                if (syncResponse.sync.posts.get_life <= 0)
                {
                    IsLivesRequestAvaliable = true;
                }
                else
                {
                    IsLivesRequestAvaliable = false;
                }

                callback(true);
            }
            else
            {
                callback(false);
            }
        }
        );
    }

    /// <summary>
    /// Keeps only each mail item's ppid, in server order and with duplicates; a null mail list
    /// throws in the foreach, and adding a type already present throws, which the clear in
    /// RefreshData prevents.
    /// </summary>
    private void AddRequest(PostMessageType type, List<BaseSocialMailItem> mail)
    {
        List<string> ppids = new List<string>();

        foreach (BaseSocialMailItem item in mail)
        {
            ppids.Add(item.ppid);
        }

        Reqeusts.Add(type, ppids);
    }

    /// <summary>
    /// Same as AddRequest but fills Responses, under the same rule that the type must not be
    /// present yet.
    /// </summary>
    private void AddResponse(PostMessageType type, List<BaseSocialMailItem> mail)
    {
        List<string> ppids = new List<string>();

        foreach (BaseSocialMailItem item in mail)
        {
            ppids.Add(item.ppid);
        }

        Responses.Add(type, ppids);
    }

    private void SendUserDataReadyEvent()
    {
        var appController = AppController.GetInstance();
        AnalyticsEvent serverUserDataReadyEvent = new AnalyticsEvent();
        serverUserDataReadyEvent.event_id = "10.22";
        serverUserDataReadyEvent.event_name = "get-user-data";
        serverUserDataReadyEvent.event_category = "system";
        serverUserDataReadyEvent.screen = "appserver";
        appController.AnalyticsSender.SendEvent(serverUserDataReadyEvent);
    }

    private void SendGameServerErrorAnalytics()
    {
        var appController = AppController.GetInstance();
        AnalyticsEvent errorGameServerAnalyticsEvent = new AnalyticsEvent();
        errorGameServerAnalyticsEvent.event_id = "10.13";
        errorGameServerAnalyticsEvent.event_name = "critical error";
        errorGameServerAnalyticsEvent.event_category = "error";
        errorGameServerAnalyticsEvent.event_label = "no internet or internal server error";
        errorGameServerAnalyticsEvent.screen = "error dialog";
        appController.AnalyticsSender.SendEvent(errorGameServerAnalyticsEvent);
    }

    /// <summary>
    /// Reruns the full login with the saved network type in sync mode, then clears the sync flag
    /// and raises OnServerSyncFinished with true only for CODE_SUCCESS. Sync mode keeps
    /// OnLoginFinished silent and never logs out on failure, so login listeners do not see a
    /// background resync.
    /// </summary>
    public void StartSync()
    {
        Debug.Log("Start sync");
        Login(_socialData.Type, (LoginResponse result) =>
        {
            // A call turned away because a sync is running leaves that sync's flag and result alone.
            if (result.Code == CODE_ALREADY_SYNC)
            {
                return;
            }
            _isSyncStarted = false;
            if (OnServerSyncFinished != null)
            {
                OnServerSyncFinished(result.Code == BaseResponse.CODE_SUCCESS);
            }
        }, true);
    }

    /// <summary>
    /// Posts through the integration while it is signed in; otherwise it opens the network chooser,
    /// logs in and then posts. Offline it answers CODE_NO_INTERNET first and shows the no-internet
    /// window after the callback returns.
    /// </summary>
    public void PostWall(PostWallData post, Action<BaseResponse> callback)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (Integration.IsLogined())
            {
                Integration.WallPost(post, callback);
            }
            else
            {
                ChooseSocialNetwork((SocialNetworkType type) =>
                {
                    OnPostWallSocialNetworkChoosen(type, post, callback);
                }
                );
            }
        }
        else
        {
            BaseResponse response = new BaseResponse();
            response.Code = CODE_NO_INTERNET;
            response.Text = "No internet";
            callback(response);
            ShowNoInternetMessage();
        }
    }

    /// <summary>
    /// None from the chooser is reported as CODE_USER_CANCEL with the text Cancel, and no login is
    /// attempted.
    /// </summary>
    public void OnPostWallSocialNetworkChoosen(SocialNetworkType type, PostWallData post, Action<BaseResponse> callback)
    {
        if (type == SocialNetworkType.None)
        {
            BaseResponse response = new BaseResponse();
            response.Text = "Cancel";
            response.Code = CODE_USER_CANCEL;
            callback(response);
            return;
        }

        Login(type, (LoginResponse loginResponse) =>
        {
            PostWallLoginFinished(loginResponse, post, callback);
        }
        );
    }

    /// <summary>
    /// Maps the login result onto the post callback: success goes on to post, the login's own
    /// cancel code becomes CODE_USER_CANCEL, and any other code passes through with its text.
    /// Example: a login that fails offline reaches the caller as CODE_NO_INTERNET rather than as a
    /// post error.
    /// </summary>
    public void PostWallLoginFinished(LoginResponse loginResponse, PostWallData post, Action<BaseResponse> callback)
    {
        BaseResponse response = new BaseResponse();

        switch (loginResponse.Code)
        {
            case BaseResponse.CODE_SUCCESS:
                Integration.WallPost(post, callback);
                return;
            case LoginResponse.CODE_CANCEL:
                response.Text = "Cancel";
                response.Code = CODE_USER_CANCEL;
                break;
            default:
                response.Text = loginResponse.Text;
                response.Code = loginResponse.Code;
                break;
        }
        callback(response);
    }

    /// <summary>
    /// Variant without a per-call callback: the outcome reaches listeners only through
    /// OnPostFinished.
    /// </summary>
    public void PostWallNoCallback(PostWallData data)
    {
        PostWall(data, (BaseResponse response) =>
        {
            FirePostFinishedEvent(response, data);
        }
        );
    }

    /// <summary>
    /// UserDataHolder.ReportPayPost runs only when OnPostFinished has a subscriber, the post
    /// returned CODE_SUCCESS and Price is above zero; a price of 0 gives a plain success event.
    /// </summary>
    public void FirePostFinishedEvent(BaseResponse response, PostWallData data)
    {
        if (OnPostFinished != null)
        {
            if (response.Code == BaseResponse.CODE_SUCCESS)
            {
                if (data.Price > 0)
                {
                    UserDataHolder.ReportPayPost(data.Price);
                }
                OnPostFinished(true, data);
            }
            else
            {
                OnPostFinished(false, data);
            }
        }
    }

    /// <summary>
    /// Same flow as PostWall, ending in Integration.InviteFriends: used directly when signed in,
    /// otherwise after the chooser and a login whose result is mapped as in PostWallLoginFinished.
    /// </summary>
    public void Invite(InviteData invite, Action<BaseResponse> callback)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (Integration.IsLogined())
            {
                Integration.InviteFriends(invite, callback);
            }
            else
            {
                ChooseSocialNetwork((SocialNetworkType type) =>
                {
                    if (type == SocialNetworkType.None)
                    {
                        BaseResponse response = new BaseResponse();
                        response.Text = "Cancel";
                        response.Code = CODE_USER_CANCEL;
                        callback(response);
                        return;
                    }

                    Login(type, (LoginResponse loginResponse) =>
                    {
                        BaseResponse response = new BaseResponse();

                        switch (loginResponse.Code)
                        {
                            case BaseResponse.CODE_SUCCESS:
                                Integration.InviteFriends(invite, callback);
                                return;
                            case LoginResponse.CODE_CANCEL:
                                response.Text = "Cancel";
                                response.Code = CODE_USER_CANCEL;
                                break;
                            default:
                                response.Text = loginResponse.Text;
                                response.Code = loginResponse.Code;
                                break;
                        }
                        callback(response);
                    });
                });
            }
        }
        else
        {
            BaseResponse response = new BaseResponse();
            response.Code = CODE_NO_INTERNET;
            response.Text = "No internet";
            callback(response);
            ShowNoInternetMessage();
        }
    }

    /// <summary>
    /// Raises OnInviteFinished with true only for CODE_SUCCESS, whatever other code came back.
    /// </summary>
    public void Invite(InviteData invite)
    {
        Invite(invite, (BaseResponse result) =>
        {
            if (OnInviteFinished != null)
            {
                OnInviteFinished(result.Code == BaseResponse.CODE_SUCCESS, invite);
            }
        }
        );
    }

    /// <summary>
    /// Same connect-or-choose-then-login flow as PostWall, ending in Integration.SendAppRequest;
    /// AcceptPost and SendPostMessage call it only while already signed in.
    /// </summary>
    private void SendAppRequest(InviteData data, Action<BaseResponse> callback)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (Integration.IsLogined())
            {
                Integration.SendAppRequest(data, callback);
            }
            else
            {
                ChooseSocialNetwork((SocialNetworkType type) =>
                {
                    if (type == SocialNetworkType.None)
                    {
                        BaseResponse response = new BaseResponse();
                        response.Text = "Cancel";
                        response.Code = CODE_USER_CANCEL;
                        callback(response);
                        return;
                    }
                    Login(type, (LoginResponse loginResponse) =>
                    {
                        BaseResponse response = new BaseResponse();

                        switch (loginResponse.Code)
                        {
                            case BaseResponse.CODE_SUCCESS:
                                Integration.SendAppRequest(data, callback);
                                return;
                            case LoginResponse.CODE_CANCEL:
                                response.Text = "Cancel";
                                response.Code = CODE_USER_CANCEL;
                                break;
                            default:
                                response.Text = loginResponse.Text;
                                response.Code = loginResponse.Code;
                                break;
                        }
                        callback(response);
                    }
                    );
                }
                );
            }
        }
        else
        {
            BaseResponse response = new BaseResponse();
            response.Code = CODE_NO_INTERNET;
            response.Text = "No internet";
            callback(response);
            ShowNoInternetMessage();
        }
    }

    /// <summary>
    /// The current local time is stored as text in yyyy.MM.dd HH:mm:ss form before the result is
    /// checked, so a cancelled or failed request updates it too; OnAppRequestFinished then gets
    /// true only for CODE_SUCCESS.
    /// </summary>
    public void SendAppRequest(InviteData data)
    {
        SendAppRequest(data, (BaseResponse result) =>
        {
            var timeString = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
            UserDataHolder.SetMovesFromFriendsTime(timeString);
            if (OnAppRequestFinished != null)
            {
                OnAppRequestFinished(result.Code == BaseResponse.CODE_SUCCESS, data);
            }
        }
        );
    }

    /// <summary>
    /// When signed in it reuses the saved network type without asking; otherwise the chooser picks
    /// one. Offline it shows the no-internet window.
    /// </summary>
    public void ShowInviteFriendsWindow(InviteData inviteData = null)
    {
        if(IsInternet())
        {
            if(!IsLogined())
            {
                ChooseSocialNetwork((SocialNetworkType selectedType)=>
                {
                    OnInviteChooseSocialNetwork(selectedType, inviteData);
                });
            }
            else
            {
                OnInviteChooseSocialNetwork(_socialData.Type, inviteData);
            }
        }
        else
        {
            AppController.GetInstance().ShowNoInternetWindow(()=>
            {
                OnInviteFriendsFinished(false);
            });
        }
    }

    /// <summary>
    /// When already signed in it skips Login and builds a success response with the chosen type, so
    /// OnInviteLoginFinished gets the same shape either way; None or a lost connection ends the
    /// flow.
    /// </summary>
    private void OnInviteChooseSocialNetwork(SocialNetworkType type, InviteData inviteData)
    {
        if (IsInternet())
        {
            if (type != SocialNetworkType.None)
            {
                if (!IsLogined())
                {
                    Login(type, (LoginResponse result) =>
                     {
                         OnInviteLoginFinished(result, inviteData);
                     }
                    );
                }
                else
                {
                    var response = new LoginResponse();
                    response.Type = type;
                    response.Code = BaseResponse.CODE_SUCCESS;
                    OnInviteLoginFinished(response, inviteData);
                }
            }
            else
            {
                OnInviteFriendsFinished(false);
            }
        }
        else
        {
            AppController.GetInstance().ShowNoInternetWindow(() =>
            {
                OnInviteFriendsFinished(false);
            }
            );
        }
    }

    /// <summary>
    /// Routes on Type alone: Facebook opens the friend selection window for sending invites, any
    /// other real network shows the bad-network window, and None ends without a window.
    /// OnInviteWindowFinished fires when the selection window reports that it closed.
    /// </summary>
    private void OnInviteLoginFinished(LoginResponse response, InviteData inviteData)
    {
        if (response.Type == SocialNetworkType.Facebook)
        {
            var friendsWindow = AppController.GetInstance().WindowsController
                .ShowWindow(WindowType.InviteFriends) as SelectFriendsWindow;
            friendsWindow.Init(SelectFriendsWindowType.SendInvite, false);
            friendsWindow.SetInviteData(inviteData);
            friendsWindow.AddCallback(OnInviteWindowClosed);
        }
        else if(response.Type != SocialNetworkType.None)
        {
            var badNetworkWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.BadSocialNetworkWindow);
            badNetworkWindow.OnWindowClosed += ()=> { OnInviteFriendsFinished(false); };
        }
        else
        {
            OnInviteFriendsFinished(false);
        }
    }

    private void OnInviteFriendsFinished(bool state)
    {
    }

    /// <summary>
    /// Reports true whenever the selection window closes, whether or not any invite was sent.
    /// </summary>
    private void OnInviteWindowClosed()
    {
        if (OnInviteWindowFinished != null)
        {
            OnInviteWindowFinished(true);
        }
    }

    /// <summary>
    /// A request (isRequest true) first sends an app request through the integration and tells the
    /// server only after that succeeds; without a live integration session it fails without opening
    /// the chooser. A non-request goes to the server directly. Results reach listeners through
    /// FireOnMessageAccepted, while offline it only shows the no-internet window and raises
    /// nothing.
    /// </summary>
    public void AcceptPost(InviteData data, PostMessageType type, bool isRequest)
    {
        if (IsInternet())
        {
            if (isRequest)
            {
                if(Integration.IsLogined())
                {
                    SendAppRequest(data, (BaseResponse appRequestResult) =>
                    {
                        if(appRequestResult.Code == BaseResponse.CODE_SUCCESS)
                        {
                            AcceptRequestImpl(data, type, isRequest, (bool success) =>
                            {
                                FireOnMessageAccepted(data, type, success, isRequest);
                            });
                        }
                        else
                        {
                            FireOnMessageAccepted(data, type, false, isRequest);
                        }
                    });
                }
                else
                {
                    FireOnMessageAccepted(data, type, false, isRequest);
                }
            }
            else
            {
                AcceptRequestImpl(data, type, isRequest, (bool success)=>
                {
                    FireOnMessageAccepted(data, type, success, isRequest);
                });
            }
        }
        else
        {
            ShowNoInternetMessage();
        }
    }

    /// <summary>
    /// Needs a saved network type rather than a live session: it sends the saved user id and type,
    /// the message category, the request flag and the friend ids from data.UserIds. A null reply,
    /// success false, no saved type or no connection all give false.
    /// </summary>
    private void AcceptRequestImpl(InviteData data, PostMessageType type, bool isRequest, Action<bool> callback)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (WasLoginedBefore())
            {
                AcceptRequestData requestData = new AcceptRequestData();
                requestData.Category = type;
                requestData.Id = _socialData.UserId;
                requestData.IsRequest = isRequest;
                requestData.Friends = new List<string>();
                foreach (string userId in data.UserIds)
                {
                    requestData.Friends.Add(userId);
                }
                requestData.type = _socialData.Type;

                ServerWorker.AcceptPost(requestData, (BaseServerResponse response) =>
                {
                    if (response != null)
                    {
                        if (response.success)
                        {
                            callback(true);
                        }
                        else
                        {
                            callback(false);
                        }
                    }
                    else
                    {
                        callback(false);
                    }
                }
                );
            }
            else
            {
                callback(false);
            }
        }
        else
        {
            callback(false);
        }
    }


    /// <summary>
    /// Raises both events first, so listeners see values from before any reward, then on success
    /// applies rewards and trims pending mail. For a response, boosters add one random bonus per
    /// friend id, lives and new friends pass the id count, and paywall unlocks once; for a request,
    /// the ids are only dropped from Reqeusts. Example: accepting lives from 3 friends calls
    /// RestoreLivesWithFriends(3) and removes those 3 ppids from Responses.
    /// </summary>
    private void FireOnMessageAccepted(InviteData data, PostMessageType type, bool success, bool isRequest)
    {
        if (OnMessageAccepted != null)
        {
            OnMessageAccepted(data, type, isRequest, success);
        }
        if (OnConsumeMessagePackFinished != null)
        {
            OnConsumeMessagePackFinished(success);
        }

        if (success)
        {
            if (!isRequest)
            {
                switch (type)
                {
                    case PostMessageType.Boosters:

                        List<BonusTypes> rewardedBoosters = new List<BonusTypes>();

                        foreach (var ppid in data.UserIds)
                        {
                            rewardedBoosters.Add(UserDataHolder.AddRandomBonus());
                        }

                        break;
                    case PostMessageType.Lives:
                        UserDataHolder.RestoreLivesWithFriends(data.UserIds.Length);
                        break;
                    case PostMessageType.NewFriend:
                        UserDataHolder.AddCoinsWithFriend(data.UserIds.Length);
                        break;
                    case PostMessageType.Paywall:
                        UserDataHolder.UnlockPaywallWithFriend();
                        break;
                }

                // List.Remove takes out only the first matching entry, so a ppid the server listed
                // twice stays pending once.
                if (Responses.ContainsKey(type))
                {
                    foreach (var friendUid in data.UserIds)
                    {
                        if (Responses[type].Contains(friendUid))
                        {
                            Responses[type].Remove(friendUid);
                        }
                    }
                }
            }
            else
            {
                if (Reqeusts.ContainsKey(type))
                {
                    foreach (var friendUid in data.UserIds)
                    {
                        if (Reqeusts[type].Contains(friendUid))
                        {
                            Reqeusts[type].Remove(friendUid);
                        }
                    }
                }
            }
        }
    }

    /// <summary>
    /// Sums entries over every type in both maps, duplicates included; for example 2 lives requests
    /// and 3 booster responses give 5. The null checks let it return 0 before Init.
    /// </summary>
    public int GetTotalMessagesCount()
    {
        var total = 0;

        if(Reqeusts != null)
        {
            foreach (KeyValuePair<PostMessageType, List<string>> pair in Reqeusts)
            {
                total += pair.Value.Count;
            }
        }

        if (Responses != null)
        {
            foreach (KeyValuePair<PostMessageType, List<string>> pair in Responses)
            {
                total += pair.Value.Count;
            }
        }

        return total;
    }

    /// <summary>
    /// Needs a live integration session and sends an app request first; only after that succeeds is
    /// the message recorded on the server with a copy of the friend ids. Every outcome goes out
    /// through OnSendMessageFinished, and offline the no-internet window is shown after the event.
    /// </summary>
    public void SendPostMessage(InviteData data, PostMessageType type)
    {
        if (IsInternet())
        {
            if (Integration.IsLogined())
            {
                SendAppRequest(data, (BaseResponse appRequestResult) =>
                {
                    if (appRequestResult.Code == BaseResponse.CODE_SUCCESS)
                    {
                        SendMessageImpl(new List<string>(data.UserIds), type, (bool serverSuccess) =>
                        {
                            FireOnSendMessageFinished(data, type, serverSuccess);
                        });
                    }
                    else
                    {
                        FireOnSendMessageFinished(data, type, false);
                    }
                });
            }
            else
            {
                FireOnSendMessageFinished(data, type, false);
            }
        }
        else
        {
            FireOnSendMessageFinished(data, type, false);
            ShowNoInternetMessage();
        }
    }

    private void FireOnSendMessageFinished(InviteData data, PostMessageType type, bool success)
    {
        if(OnSendMessageFinished != null)
        {
            OnSendMessageFinished(data, type, success);
        }
    }

    /// <summary>
    /// Needs a saved network type. Returns false on a null reply, when the server reports no
    /// success, with no saved type, or offline, where the no-internet window is shown before the
    /// callback.
    /// </summary>
    private void SendMessageImpl(List<string> data, PostMessageType type, Action<bool> callback)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (WasLoginedBefore())
            {
                PostRequestData requestData = new PostRequestData();
                // The saved user id, as for accepts and best scores: _userProfile is filled only
                // by a full login this session.
                requestData.Id = _socialData.UserId;
                requestData.type = _socialData.Type;
                requestData.requestType = type;
                requestData.Friends = data;

                ServerWorker.PostMessage(requestData, (BaseServerResponse sendMessageResult) =>
                {
                    if (sendMessageResult != null)
                    {
                        if (sendMessageResult.success)
                        {
                            callback(true);
                        }
                        else
                        {
                            callback(false);
                        }
                    }
                    else
                    {
                        callback(false);
                    }
                }
                );
            }
            else
            {
                callback(false);
            }
        }
        else
        {
            ShowNoInternetMessage();
            callback(false);
        }
    }

    /// <summary>
    /// Does nothing when the integration is not signed in. A reply is stored in the score cache and
    /// raises OnGetFriendsBestScore with an object carrying the level and season; a null reply
    /// raises the event with null. The public parameters are season then level, while the cache
    /// calls take level first.
    /// </summary>
    public void GetFriendsBestScore(int seasonIndex, int levelIndex)
    {
        if (IsLogined())
        {
            Debug.Log("GetFriendsBestScore started");
            BestScoreRequestData requestData = new BestScoreRequestData();
            requestData.Id = _socialData.UserId;
            requestData.type = _socialData.Type;
            requestData.season = seasonIndex;
            requestData.level = levelIndex;

            ServerWorker.GetBestFriends(requestData, (BestScoreResponse response) =>
            {
                if (response != null)
                {
                    Debug.Log("GetBestFriends data count:" + response.data.Count);
                    FriendsBestScore data = new FriendsBestScore();
                    data.Level = levelIndex;
                    data.Season = seasonIndex;

                    foreach (BestScoreResponseItem item in response.data)
                    {
                        FriendsLevelInfo info = new FriendsLevelInfo();
                        info.Score = item.data.score;
                        info.Uid = item.ppid;
                    }
                    this._socialDataHolder.AddBestScore(response, levelIndex, seasonIndex);
                    this.FireOnGetFriendsBestScore(data);
                }
                else
                {
                    FireOnGetFriendsBestScore(null);
                }
            }
            );
        }
    }

    /// <summary>
    /// Reads only the local cache, with no network call; the holder takes level before season, the
    /// reverse of this method's parameters.
    /// </summary>
    public FriendsBestScore GetFriendsBestScoreCache(int seasonIndex, int levelIndex)
    {
        return _socialDataHolder.GetBestScore(levelIndex, seasonIndex);
    }

    private void FireOnGetFriendsBestScore(FriendsBestScore data)
    {
        if (OnGetFriendsBestScore != null)
        {
            OnGetFriendsBestScore(data);
        }
    }

    /// <summary>
    /// Same connect-or-choose-then-login flow as PostWall, ending in Integration.GetUserProfile
    /// with the caller's options.
    /// </summary>
    public void GetUserProfile(GetProfileOptions options, Action<ProfileResponse> callback)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (Integration.IsLogined())
            {
                Integration.GetUserProfile(options, callback);
            }
            else
            {
                ChooseSocialNetwork((SocialNetworkType type) =>
                {
                    if (type == SocialNetworkType.None)
                    {
                        ProfileResponse response = new ProfileResponse();
                        response.Text = "Cancel";
                        response.Code = CODE_USER_CANCEL;
                        callback(response);
                        return;
                    }

                    Login(type, (LoginResponse loginResponse) =>
                    {
                        ProfileResponse response = new ProfileResponse();

                        switch (loginResponse.Code)
                        {
                            case BaseResponse.CODE_SUCCESS:
                                Integration.GetUserProfile(options, callback);
                                return;
                            case LoginResponse.CODE_CANCEL:
                                response.Text = "Cancel";
                                response.Code = CODE_USER_CANCEL;
                                break;
                            default:
                                response.Text = loginResponse.Text;
                                response.Code = loginResponse.Code;
                                break;
                        }
                        callback(response);
                    }
                    );
                }
                );
            }
        }
        else
        {
            ProfileResponse response = new ProfileResponse();
            response.Code = CODE_NO_INTERNET;
            response.Text = "No internet";
            callback(response);
            ShowNoInternetMessage();
        }
    }

    /// <summary>
    /// Same connect-or-choose-then-login flow as PostWall, ending in Integration.GetFriends; the
    /// login chain itself calls it twice, once for in-app and once for invitable friends.
    /// </summary>
    public void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback)
    {
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (Integration.IsLogined())
            {
                Integration.GetFriends(options, callback);
            }
            else
            {
                ChooseSocialNetwork((SocialNetworkType type) =>
                {
                    if (type == SocialNetworkType.None)
                    {
                        FriendsListResponse response = new FriendsListResponse();
                        response.Text = "Cancel";
                        response.Code = CODE_USER_CANCEL;
                        callback(response);
                        return;
                    }

                    Login(type, (LoginResponse loginResponse) =>
                    {
                        FriendsListResponse response = new FriendsListResponse();

                        switch (loginResponse.Code)
                        {
                            case BaseResponse.CODE_SUCCESS:
                                Integration.GetFriends(options, callback);
                                return;
                            case LoginResponse.CODE_CANCEL:
                                response.Text = "Cancel";
                                response.Code = CODE_USER_CANCEL;
                                break;
                            default:
                                response.Text = loginResponse.Text;
                                response.Code = loginResponse.Code;
                                break;
                        }
                        callback(response);
                    }
                    );
                });
            }
        }
        else
        {
            FriendsListResponse response = new FriendsListResponse();
            response.Code = CODE_NO_INTERNET;
            response.Text = "No internet";
            callback(response);
            ShowNoInternetMessage();
        }
    }

    /// <summary>
    /// Opens the auth window and hands it the callback; the callers in this class treat a None
    /// result as a cancel.
    /// </summary>
    public void ChooseSocialNetwork(Action<SocialNetworkType> callback)
    {
        var auth = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Auth) as AuthWindow;
        auth.Init(callback);
    }

    public void ShowNoInternetMessage()
    {
        AppController.GetInstance().ShowNoInternetWindow();
    }

    /// <summary>
    /// True while a network type is saved; Logout resets the type, so it turns false after a
    /// logout.
    /// </summary>
    public bool WasLoginedBefore()
    {
        return _socialData.Type != SocialNetworkType.None;
    }

    /// <summary>
    /// Looks at the saved user id, which Logout keeps, so after a logout both this and
    /// WasLoginedBefore return false.
    /// </summary>
    public bool NeverLoginedBefore()
    {
        return string.IsNullOrEmpty(_socialData.UserId);
    }

    public SocialNetworkType GetPrevNetworkType()
    {
        return _socialData.Type;
    }

    /// <summary>
    /// Returns a random run of 50 consecutive friends, not 50 random ones. Random.Range with ints
    /// excludes the upper bound, hence the + 1: for 60 friends the start is 0 to 10. Up to 50
    /// friends returns the stored list itself.
    /// </summary>
    public List<SocialProfile> Get50InvitableFriends()
    {
        if (_invitableFriends.Count <= 50)
        {
            return _invitableFriends;
        }

        List<SocialProfile> result = new List<SocialProfile>();

        int difference = _invitableFriends.Count - 50;
        int randomFrom = UnityEngine.Random.Range(0, difference + 1);

        result = _invitableFriends.GetRange(randomFrom, 50);

        return result;
    }

    /// <summary>
    /// Uniform pick from the invitable list; returns null when the list is missing or empty.
    /// </summary>
    public SocialProfile GetRandomizedFriend()
    {
        if (_invitableFriends != null && _invitableFriends.Count > 0)
        {
            int index = UnityEngine.Random.Range(0, _invitableFriends.Count);
            return _invitableFriends[index];
        }
        return null;
    }

    /// <summary>
    /// Picks count distinct app friends by rejection: a draw equal by reference to an earlier slot
    /// is dropped and i steps back to draw again, so the last picks take more draws as the pool
    /// runs out. Count above the list size is clamped, so asking for 5 of 3 returns all 3 in random
    /// order; an empty list returns null, and count 0 with friends returns an empty array.
    /// </summary>
    public SocialProfile[] GetRandomizedAppFriends(int count)
    {
        if (count > _appFriends.Count)
        {
            count = _appFriends.Count;
        }
        SocialProfile[] randomFriends = new SocialProfile[count];

        if (_appFriends != null && _appFriends.Count > 0)
        {
            int currentIndex = -1;
            for (int i = 0; i < count; i++)
            {
                currentIndex = UnityEngine.Random.Range(0, _appFriends.Count);
                for (int j = 0; j < i; j++)
                {
                    if (randomFriends[j] == _appFriends[currentIndex])
                    {
                        currentIndex = -1;
                        break;
                    }
                }
                if(currentIndex >=0)
                {
                    randomFriends[i] = _appFriends[currentIndex];
                }
                else
                {
                    i--;
                }
            }
            return randomFriends;
        }
        return null;
    }

    public int GetAppFriendsCount()
    {
        return _appFriends.Count;
    }

    /// <summary>
    /// Returns the live list, so changes a caller makes to it change this class's friends too.
    /// </summary>
    public List<SocialProfile> GetAppFriends()
    {
        return _appFriends;
    }

    public List<SocialProfile> GetInvitableFriends()
    {
        return _invitableFriends;
    }

    public bool IsLogined()
    {
        return Integration.IsLogined();
    }

    public SocialNetworkType GetCurrentType()
    {
        return _socialData.Type;
    }

    public SocialProfile GetCurrentSocialProfile()
    {
        return _userProfile;
    }

    /// <summary>
    /// Once the integration reports back, whatever its result, it clears and saves the network
    /// type, empties mail, friends, profile and the score cache, reports to ViralController, then
    /// calls the callback and raises OnLogoutFinished in that order. The type handed to the
    /// integration is read at call time, before the callback resets it, and the saved user id is
    /// kept.
    /// </summary>
    public void Logout(Action callback = null)
    {
        Integration.Logout((BaseResponse result) =>
        {
            _socialData.Type = SocialNetworkType.None;
            PlayerPrefsSaver.WriteSocialData(_socialData);
            ViralController.ReportLogout();
            Reqeusts.Clear();
            Responses.Clear();
            if(_invitableFriends != null)
                _invitableFriends.Clear();
            if(_appFriends != null)
                _appFriends.Clear();
            _userProfile = null;
            _socialDataHolder.Clean();
            ViralController.ReportClearFriends();
            if (callback != null)
                callback();
            if (OnLogoutFinished != null)
            {
                OnLogoutFinished();
            }
        }
        , _socialData.Type);
    }

    /// <summary>
    /// Only the NotReachable state counts as offline; any reachable state passes, even if the
    /// servers cannot be reached.
    /// </summary>
    public bool IsInternet()
    {
        return !(Application.internetReachability == NetworkReachability.NotReachable);
    }

    public bool IsSyncStarted()
    {
        return this._isSyncStarted;
    }

    /// <summary>
    /// Linear search by uid among app friends only; invitable friends are not searched, and a miss
    /// returns null.
    /// </summary>
    public SocialProfile GetFriendSocialProfile(string uid)
    {
        for (int i = 0; i < this._appFriends.Count; i++)
        {
            if (this._appFriends[i].Uid == uid)
            {
                return this._appFriends[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Linear search of the cached progress list by Id; the first match wins, and a miss returns
    /// null.
    /// </summary>
    public FriendsProgress GetFriendProgress(string uid)
    {
        SocialDataContainer container = this.GetContainer();
        using (List<FriendsProgress>.Enumerator enumerator = container.FriendProgressList.GetEnumerator())
        {
            while (enumerator.MoveNext())
            {
                FriendsProgress current = enumerator.Current;
                if (uid == current.Id)
                {
                    return current;
                }
            }
        }
        return null;
    }

    public SocialDataContainer GetContainer()
    {
        return _socialDataHolder.Container;
    }

    /// <summary>
    /// Returns the same live list as GetAppFriends.
    /// </summary>
    public List<SocialProfile> GetCurrentAppFrirends()
    {
        return _appFriends;
    }
}
