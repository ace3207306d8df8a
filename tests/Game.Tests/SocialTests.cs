using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Social and the game server, through Integration and ServerWorker against the stand-in server.
/// Each player plays on a device of their own (a data folder of its own); the server is shared.
/// </summary>
public class SocialTests : MapTests.MapTest
{
    /// <summary>
    /// Facebook user ids of the two players, also used as device folder names; a '-tablet' suffix
    /// makes a second device for the same player.
    /// </summary>
    private const string Anna = "100001";
    private const string Boris = "100002";

    public SocialTests()
    {
        // Every test starts online; a test that goes offline sets this back itself.
        StandIn.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    /// <summary>
    /// Starts the game on the device, where the Facebook sign-in gives the user, with the saved progress
    /// (else what the device holds), up to the menu.
    /// </summary>
    private void OpenOn(string device, string user, UserData saved = null)
    {
        // Writes the current device's PlayerPrefs to disk before the data folder changes, so
        // reopening that device later finds them.
        PlayerPrefs.Save();
        StandIn.DataPath = Path.Combine(DataRoot, device);
        StandIn.Reset();
        // Set after Reset so the sign-in on this device returns this user; saved progress, when
        // given, is written after Reset as well and replaces what the folder held.
        FB.StandInUserId = user;
        if (saved != null)
        {
            PlayerPrefsSaver.WriteUserData(saved);
        }
        Preloader.Build();
        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "menu", 5f));
        StandIn.Step();
        // App is built anew with each start, so the reference is taken again.
        App = AppController.GetInstance();
    }

    private void LogInFromTheMenu()
    {
        MenuGUIController menu = Object.FindObjectOfType<MenuGUIController>();
        menu.AuthButton.Click();
        Window<AuthWindow>(WindowType.Auth).FacebookButton.Click();
        // The login has finished once the menu's Play button shows.
        Assert.True(StandIn.RunUntil(() => menu.PlayButton.gameObject.activeSelf, 5f));
    }

    /// <summary>The menu's Play button (Play as guest before a login) to the map, which syncs a player who logged in before.</summary>
    private void Play()
    {
        MenuGUIController menu = Object.FindObjectOfType<MenuGUIController>();
        (menu.PlayButton.gameObject.activeSelf ? menu.PlayButton : menu.PlayAsGuestButton).Click();
        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "map", 5f));
        StandIn.Step();
        Map = Object.FindObjectOfType<MapGUIController>();
        // An offer window may open over the map; it is closed so later clicks reach the map.
        OfferWindow offer = Object.FindObjectOfType<OfferWindow>();
        if (offer != null)
        {
            offer.Close();
            StandIn.Step();
        }
        // Play returns only after the sync the map starts has finished.
        Assert.True(StandIn.RunUntil(() => !App.SocialWorker.IsSyncStarted(), 5f));
    }

    /// <summary>The game comes back from the background: the map syncs again.</summary>
    private void Resume()
    {
        // A pause followed by a resume starts a sync, and the wait ends when it has finished.
        StandIn.SendMessageToAll("OnApplicationPause", true);
        StandIn.SendMessageToAll("OnApplicationPause", false);
        Assert.True(StandIn.RunUntil(() => !App.SocialWorker.IsSyncStarted(), 5f));
    }

    /// <summary>The friend picker starts with every friend it lists selected; Send sends to them.</summary>
    private string[] SendToListedFriends()
    {
        SelectFriendsWindow picker = Window<SelectFriendsWindow>(WindowType.InviteFriends);
        StandIn.Step();
        // The list is read before Send because closing destroys the window; Unity's overloaded ==
        // then reports the destroyed window as null, which ends the wait.
        string[] listed = picker.FriendsList.GetSelectedItems().Select(f => f.Uid).ToArray();
        picker.SendButton.Click();
        Assert.True(StandIn.RunUntil(() => picker == null, 5f));
        return listed;
    }

    /// <summary>Opens the mailbox and presses the first panel's button; true when the mailbox shows success.</summary>
    private bool AcceptFirstMail()
    {
        Map.MailButton.MainButton.Click();
        MailWindow mail = Window<MailWindow>(WindowType.Mail);
        bool? done = null;
        // The indicator's callback reports whether the mailbox action succeeded; done stays null
        // until it fires.
        mail.Indication.OnAnimationFinished += ok => done = ok;
        // Only the first panel is pressed, so each caller expects exactly one message to act on.
        mail.GetComponentInChildren<MailWindowPanel>().transform.Find("_mainButton").GetComponent<tk2dUIItem>().Click();
        Assert.True(StandIn.RunUntil(() => done != null, 5f));
        mail.CloseButton.Click();
        StandIn.Step();
        return done.Value;
    }

    [Fact]
    public void LogInFromTheMenuGetsProfileFriendsSessionAndTheFirstLoginCoinsAndLogOutFromSettings()
    {
        // Boris signs in first on his own device, so the server lists him as a player of the game
        // among Anna's friends.
        OpenOn(Boris, Boris, Progress(0, 3, 3));
        LogInFromTheMenu();
        OpenOn(Anna, Anna, Progress(0, 3, 3));
        // Turned on before the login; the auth_message line checked below is read from
        // StandIn.Log.
        App.SocialWorker.ServerWorker.DebugMode = true;
        int coins = UserDataHolder.GetCoins();

        LogInFromTheMenu();

        // The first login pays 300 coins and shows a reward window. Friends are split into Boris,
        // who plays, and the two other ids, who can be invited.
        Assert.Equal(coins + 300, UserDataHolder.GetCoins());
        Assert.True(App.WindowsController.HasActiveWindow(WindowType.Reward));
        Assert.Equal("Anna", App.SocialWorker.GetCurrentSocialProfile().FirstName);
        Assert.Equal(new[] { Boris }, App.SocialWorker.GetAppFriends().Select(f => f.Uid));
        Assert.Equal(new[] { "100003", "100004" }, App.SocialWorker.GetInvitableFriends().Select(f => f.Uid));
        Assert.True(App.SocialWorker.ServerWorker.IsAuthorized());
        Assert.Contains(StandIn.Log, line => line.StartsWith("auth_message") && line.Contains("\"first_name\":\"Anna\"") && line.Contains("\"last_name\":\"Berg\""));
        Assert.Equal(Anna, PlayerPrefsSaver.ReadSocialData().UserId);

        // Opened again without saved progress: Play restores the login and authorises again, and
        // the first-login coins are not paid a second time.
        OpenOn(Anna, Anna);
        Play();
        Assert.True(App.SocialWorker.IsLogined());
        Assert.True(App.SocialWorker.ServerWorker.IsAuthorized());
        Assert.Equal(coins + 300, UserDataHolder.GetCoins());

        Map.SettingsPanel.OpenSettingsButton.Click();
        Window<SettingsWindow>(WindowType.Settings).LogoutButton.Click();
        // Logout removes the FB key and empties the friends list.
        Assert.True(StandIn.RunUntil(() => !App.SocialWorker.WasLoginedBefore(), 5f));
        Assert.False(App.SocialWorker.IsLogined());
        Assert.False(PlayerPrefs.HasKey("FB"));
        Assert.Empty(App.SocialWorker.GetAppFriends());
        NoExceptions();
    }

    [Fact]
    public void TheSignInWindowShownAgainUnderTheFirstLoginRewardClosesWithItsCloseButton()
    {
        OpenOn(Anna, Anna, Progress(0, 3, 3));
        LogInFromTheMenu();
        // Closing the reward window leaves the sign-in window, shown again beneath it, on top.
        Window<RewardWindow>(WindowType.Reward).OkButton.Click();
        StandIn.Step();

        Window<AuthWindow>(WindowType.Auth).CloseButton.Click();
        StandIn.Step();

        Assert.False(App.WindowsController.HasActiveWindow(WindowType.Auth));
        NoExceptions();
    }

    [Fact]
    public void ASyncAskedForWhileOneRunsLeavesThatOneRunningAndOnlyItsResultIsReported()
    {
        OpenOn(Anna, Anna, Progress(0, 3, 3));
        LogInFromTheMenu();
        Play();
        System.Collections.Generic.List<bool> results = new System.Collections.Generic.List<bool>();
        // Every reported result is collected; the second StartSync, made while the first runs,
        // adds none.
        App.SocialWorker.OnServerSyncFinished += results.Add;

        App.SocialWorker.StartSync();
        App.SocialWorker.StartSync();

        Assert.True(App.SocialWorker.IsSyncStarted());
        Assert.True(StandIn.RunUntil(() => !App.SocialWorker.IsSyncStarted(), 5f));
        Assert.Equal(new[] { true }, results);
        NoExceptions();
    }

    [Fact]
    public void ProgressPlayedOfflineMergesOnTheNextSyncAndSurvivesAnotherDevice()
    {
        OpenOn(Anna, Anna, Progress(0, 0, 0));
        LogInFromTheMenu();
        Play();
        // Offline, the win is kept locally and the first resume cannot sync it; the second resume,
        // back online, sends it to the server.
        StandIn.Reachability = NetworkReachability.NotReachable;
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Season = 0, LevelNumber = 0, Points = 5000, Stars = 2 });
        Resume();
        StandIn.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Resume();

        // A second device of the same player, with fresh progress, gets the score at login.
        OpenOn(Anna + "-tablet", Anna, Progress(0, 0, 0));
        LogInFromTheMenu();
        Assert.Equal(5000, UserDataHolder.GetScoreForLevel(0, 0));
        Play();
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Season = 0, LevelNumber = 1, Points = 7000, Stars = 3 });
        Resume();

        // Back on the first device, the scores played on both devices are merged.
        OpenOn(Anna, Anna);
        Play();

        Assert.Equal(5000, UserDataHolder.GetScoreForLevel(0, 0));
        Assert.Equal(7000, UserDataHolder.GetScoreForLevel(0, 1));
        NoExceptions();
    }

    [Fact]
    public void ASessionTheServerNoLongerKnowsSignsInAgainAndTheSyncGoesThrough()
    {
        OpenOn(Anna, Anna, Progress(0, 0, 0));
        LogInFromTheMenu();
        Play();
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Season = 0, LevelNumber = 0, Points = 5000, Stars = 2 });

        // A new server knows no session, so the resume's sync meets an unknown session and signs
        // in again; the score still reaches that server, which the tablet reads before the server
        // is disposed.
        using (StandInServer restarted = new StandInServer())
        {
            Program.UseServer(restarted.Url);
            Resume();
            OpenOn(Anna + "-tablet", Anna, Progress(0, 0, 0));
            LogInFromTheMenu();
        }

        Assert.Equal(5000, UserDataHolder.GetScoreForLevel(0, 0));
        NoExceptions();
    }

    [Fact]
    public void AFriendAsksForLivesYouAcceptInTheMailboxAndTheFriendGetsThemOnTheNextSync()
    {
        OpenOn(Anna, Anna, Progress(0, 3, 3));
        LogInFromTheMenu();
        UserData saved = Progress(0, 3, 3);
        // Boris starts with two lives; the one lives gift he accepts brings him to the three
        // checked at the end.
        saved.Lives = 2;
        OpenOn(Boris, Boris, saved);
        LogInFromTheMenu();
        Play();
        Map.BuyLivesWindow.Click();
        Window<BuyLivesWindow>(WindowType.BuyLives).AskFriendButton.Click();
        Assert.Equal(new[] { Anna }, SendToListedFriends());

        OpenOn(Anna, Anna);
        Play();
        // Anna's sync brings Boris's lives request, keyed by message type; accepting it sends
        // lives back, which Boris then accepts from his own mailbox.
        Assert.Equal(new[] { Boris }, App.SocialWorker.Reqeusts[PostMessageType.Lives]);
        Assert.True(AcceptFirstMail());

        OpenOn(Boris, Boris);
        Play();
        Assert.True(AcceptFirstMail());

        Assert.Equal(3, UserDataHolder.GetLives());
        Assert.Equal(0, App.SocialWorker.GetTotalMessagesCount());
        NoExceptions();
    }

    [Fact]
    public void AKeyFromAFriendOpensTheNextSeasonOnceTheSeasonIsPlayedThrough()
    {
        OpenOn(Anna, Anna, Progress(0, 3, 3));
        LogInFromTheMenu();
        UserData saved = Progress(0, 20, 3);
        // Boris has played the whole season and has an earlier paywall attempt, so the map's
        // paywall button leads to the closed-season window and its ask button.
        saved.Seasons[0].PaywallLevel.AttemptDate = Ago(60);
        OpenOn(Boris, Boris, saved);
        LogInFromTheMenu();
        Play();
        Part<PlayPaywallButtonController>().GetComponentInChildren<tk2dUIItem>().Click();
        Window<ClosedSeasonWindow>(WindowType.OpenSeason).transform.Find("_askButton").GetComponent<tk2dUIItem>().Click();
        Assert.Equal(new[] { Anna }, SendToListedFriends());

        OpenOn(Anna, Anna);
        Play();
        // Anna accepts the request, which sends a key back to Boris as a response.
        Assert.True(AcceptFirstMail());

        OpenOn(Boris, Boris);
        Play();
        // The key arrives as a paywall response from Anna; accepting it opens season 0 and moves
        // the map to season 1.
        Assert.Equal(new[] { Anna }, App.SocialWorker.Responses[PostMessageType.Paywall]);
        Assert.True(AcceptFirstMail());

        Assert.True(UserDataHolder.IsSeasonOpened(0));
        Assert.Equal(1, Map.GetCurrentSeason());
        NoExceptions();
    }

    [Fact]
    public void InvitingSendsTheGameToTheFriendsWhoDoNotPlayIt()
    {
        OpenOn(Anna, Anna, Progress(0, 3, 3));
        LogInFromTheMenu();
        Play();

        Map.InviteButton.Click();

        // In this test only Anna has signed in, so Boris is invitable along with the two other
        // ids, and all three start selected.
        Assert.Equal(new[] { Boris, "100003", "100004" }, SendToListedFriends());
        NoExceptions();
    }

    [Fact]
    public void SendingFromASendLivesPickerEndsItsIndicatorAsFailed()
    {
        OpenOn(Boris, Boris, Progress(0, 3, 3));
        LogInFromTheMenu();
        OpenOn(Anna, Anna, Progress(0, 3, 3));
        LogInFromTheMenu();
        Play();
        // The picker is opened in send-lives mode from code rather than from a map button; Send
        // then ends with the indicator reporting failure.
        SelectFriendsWindow picker = App.WindowsController.ShowWindow(WindowType.InviteFriends) as SelectFriendsWindow;
        picker.Init(SelectFriendsWindowType.SendLives, false);
        StandIn.Step();
        bool? done = null;
        picker.Indication.OnAnimationFinished += ok => done = ok;

        picker.SendButton.Click();

        Assert.True(StandIn.RunUntil(() => done != null, 5f));
        Assert.False(done.Value);
        NoExceptions();
    }

    [Fact]
    public void APaidPostcardTakesItsCoinsOnlyAfterTheWallPostAndOfflineTheNoInternetWindowShows()
    {
        OpenOn(Anna, Anna, Progress(0, 3, 3));
        LogInFromTheMenu();
        Play();
        int coins = UserDataHolder.GetCoins();
        Map.PostcardsButton.Click();
        StandIn.Step();
        // The paid card is the button of the second slot, found by object names.
        tk2dUIItem paidCard = Window<SendPostcardWindow>(WindowType.SendPostcard).transform.Find("_slots1").Find("_mainButton").GetComponent<tk2dUIItem>();

        // Offline, the click shows the no-internet error window and takes no coins; back online,
        // the same click posts the card and takes 30 coins.
        StandIn.Reachability = NetworkReachability.NotReachable;
        paidCard.Click();
        StandIn.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.Equal(coins, UserDataHolder.GetCoins());
        Window<ErrorWindow>(WindowType.Error).CloseButton.Click();
        StandIn.Step();
        paidCard.Click();

        Assert.Equal(coins - 30, UserDataHolder.GetCoins());
        NoExceptions();
    }

    [Fact]
    public void FriendsBestScoresFillTheLevelStartMiniTopAndTheirAvatarsLoad()
    {
        OpenOn(Boris, Boris, Progress(0, 3, 3));
        LogInFromTheMenu();
        Play();
        // Boris scores 7000 on the first level and syncs it, so the server has it when Anna opens
        // that level's start window.
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Season = 0, LevelNumber = 0, Points = 7000, Stars = 3 });
        Resume();
        OpenOn(Anna, Anna, Progress(0, 3, 3));
        LogInFromTheMenu();
        Play();

        Map.Buttons[0].Click();
        LevelStartWindow start = Window<LevelStartWindow>(WindowType.LevelStart);
        StandIn.Run(1f);

        MiniTopItem[] items = start.GetComponentsInChildren<MiniTopItem>();
        Assert.Equal(new[] { "7000", "6000", "1000" }, items.Select(i => i.GetComponentInChildren<TextMeshController>().Text));
        Assert.True(items[0].transform.Find("_realAvatarRenderer").GetComponent<Renderer>().enabled);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "avatars", "Facebook" + Boris + ".png")));
        NoExceptions();
    }

    [Fact]
    public void AWinIsPostedToTheWallFromTheWinWindowAndTheMapGoesOnToTheNextLevel()
    {
        // The server's set makes level 4 a quick one: swapping the top row's third and fourth pieces
        // makes the three reds it asks for.
        JsonNode set = JsonNode.Parse(Server.Levels);
        // Replaces level index 3, the one Map.Buttons[3] opens, with a four-by-three board of five
        // moves.
        set["data"]["seasons"][0]["levels"][3] = JsonNode.Parse("{\"cols\":4,\"rows\":3,\"moves\":5,\"bronze\":500,\"silver\":1000,"
            + "\"gold\":100000,\"factor\":{\"green\":1,\"purple\":1},\"targets\":{\"red\":{\"count\":3}},\"items\":["
            + "[{\"tile\":\"red\"},{\"tile\":\"red\"},{\"tile\":\"yellow\"},{\"tile\":\"red\"}],"
            + "[{\"tile\":\"yellow\"},{\"tile\":\"blue\"},{\"tile\":\"blue\"},{\"tile\":\"yellow\"}],"
            + "[{\"tile\":\"blue\"},{\"tile\":\"yellow\"},{\"tile\":\"yellow\"},{\"tile\":\"blue\"}]]}");
        // Set before OpenOn so the level set the game fetches at start already holds the quick
        // level.
        Server.Levels = set.ToJsonString();
        OpenOn(Anna, Anna, Progress(0, 3, 3));
        LogInFromTheMenu();
        Play();
        Map.Buttons[3].Click();
        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == AppController.GAME_SCENE_NAME, 5f));
        FieldController field = Object.FindObjectOfType<FieldController>();
        // Input stays locked while the board builds, so the presses wait for it, up to 20 s.
        Assert.True(StandIn.RunUntil(() => !field.GetInputLockedState(), 20f));
        // Pressing the fish at J 0, I 2 and then I 3 selects one and swaps it with the other.
        foreach (Fish fish in field.FieldGenerator.FieldParent.GetComponentsInChildren<Fish>().Where(f => f.Coords.J == 0 && f.Coords.I >= 2))
        {
            fish.gameObject.SendMessage("OnMouseDown");
        }
        Assert.True(StandIn.RunUntil(() => App.WindowsController.HasActiveWindow(WindowType.WinLevel), 30f));
        WinWindow win = Window<WinWindow>(WindowType.WinLevel);
        // The viral action id goes up by one when the win is posted to the wall.
        int shared = ViralController.GetViralActionId();

        win.ShareCheckbox.IsOn = true;
        // With Share ticked, Play posts the win and closes the window; the map then loads and
        // starts level index 4.
        win.playButton.Click();
        StandIn.Step();

        Assert.False(App.WindowsController.HasActiveWindow(WindowType.WinLevel));
        Assert.Equal(shared + 1, ViralController.GetViralActionId());
        // As with Next unshared, the map goes on to the next level.
        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "map", 10f));
        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == AppController.GAME_SCENE_NAME, 10f));
        Assert.Equal(4, App.currentLevel);
        NoExceptions();
    }

    [Fact]
    public void AChangedLevelSetOnTheServerReplacesTheBundledOne()
    {
        // Every 15-move level in the server's set becomes 33 moves before the game starts. The
        // first level reading 33 shows the remote set, stored under LOCAL_LEVELS_KEY, replaced the
        // bundled one.
        Server.Levels = Server.Levels.Replace("\"moves\":15,", "\"moves\":33,");

        OpenOn(Anna, Anna, Progress(0, 3, 3));

        Assert.True(StandIn.RunUntil(() => PlayerPrefs.HasKey(RemoteLevelLoader.LOCAL_LEVELS_KEY), 5f));
        Assert.Equal(33, App.GetTaskForLevel(0, 0).Moves);
        NoExceptions();
    }
}
