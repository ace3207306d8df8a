using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Social and the game server, through Integration and ServerWorker against the stand-in server.
/// Each player plays on a device of their own (a data folder of its own); the server is shared.
/// </summary>
public class SocialTests : MapTests.MapTest
{
    private const string Anna = "100001";
    private const string Boris = "100002";

    public SocialTests()
    {
        StandIn.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
    }

    /// <summary>
    /// Starts the game on the device, where the Facebook sign-in gives the user, with the saved progress
    /// (else what the device holds), and goes to the map, which syncs a player who logged in before.
    /// </summary>
    private void OpenOn(string device, string user, UserData saved = null)
    {
        PlayerPrefs.Save();
        StandIn.DataPath = Path.Combine(DataRoot, device);
        StandIn.Reset();
        FB.StandInUserId = user;
        Start(saved ?? PlayerPrefsSaver.ReadUserData());
        Assert.True(StandIn.RunUntil(() => !App.SocialWorker.IsSyncStarted(), 5f));
    }

    /// <summary>The map's mail button asks a player who never logged in to log in.</summary>
    private void LogInFromTheMap()
    {
        Map.MailButton.MainButton.Click();
        Window<AuthWindow>(WindowType.Auth).FacebookButton.Click();
        Assert.True(StandIn.RunUntil(() => !App.WindowsController.HasActiveWindow(WindowType.Auth), 5f));
    }

    /// <summary>The friend picker starts with every friend it lists selected; Send sends to them.</summary>
    private string[] SendToListedFriends()
    {
        SelectFriendsWindow picker = Window<SelectFriendsWindow>(WindowType.InviteFriends);
        StandIn.Step();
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
        mail.Indication.OnAnimationFinished += ok => done = ok;
        mail.GetComponentInChildren<MailWindowPanel>().transform.Find("_mainButton").GetComponent<tk2dUIItem>().Click();
        Assert.True(StandIn.RunUntil(() => done != null, 5f));
        mail.CloseButton.Click();
        StandIn.Step();
        return done.Value;
    }

    [Fact]
    public void LogInGetsProfileFriendsSessionFirstLoginCoinsAndIsRestoredOnTheNextStart()
    {
        OpenOn(Boris, Boris, Progress(0, 3, 3));
        LogInFromTheMap();
        OpenOn(Anna, Anna, Progress(0, 3, 3));
        App.SocialWorker.ServerWorker.DebugMode = true;
        int coins = UserDataHolder.GetCoins();

        LogInFromTheMap();

        Assert.Equal(coins + 300, UserDataHolder.GetCoins());
        Assert.Equal("Anna", App.SocialWorker.GetCurrentSocialProfile().FirstName);
        Assert.Equal(new[] { Boris }, App.SocialWorker.GetAppFriends().Select(f => f.Uid));
        Assert.Equal(new[] { "100003", "100004" }, App.SocialWorker.GetInvitableFriends().Select(f => f.Uid));
        Assert.True(App.SocialWorker.ServerWorker.IsAuthorized());
        Assert.Contains(StandIn.Log, line => line.StartsWith("auth_message") && line.Contains("\"first_name\":\"Anna\"") && line.Contains("\"last_name\":\"Berg\""));

        OpenOn(Anna, Anna);

        Assert.True(App.SocialWorker.IsLogined());
        Assert.True(App.SocialWorker.ServerWorker.IsAuthorized());
        Assert.Equal(coins + 300, UserDataHolder.GetCoins());
        NoExceptions();
    }

    [Fact]
    public void ProgressPlayedOfflineMergesOnTheNextSyncAndSurvivesAnotherDevice()
    {
        OpenOn(Anna, Anna, Progress(0, 0, 0));
        LogInFromTheMap();
        StandIn.Reachability = NetworkReachability.NotReachable;
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Season = 0, LevelNumber = 0, Points = 5000, Stars = 2 });
        ToMap();
        StandIn.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        ToMap();
        Assert.True(StandIn.RunUntil(() => !App.SocialWorker.IsSyncStarted(), 5f));

        OpenOn(Anna + "-tablet", Anna, Progress(0, 0, 0));
        LogInFromTheMap();
        Assert.Equal(5000, UserDataHolder.GetScoreForLevel(0, 0));
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Season = 0, LevelNumber = 1, Points = 7000, Stars = 3 });
        ToMap();
        Assert.True(StandIn.RunUntil(() => !App.SocialWorker.IsSyncStarted(), 5f));

        OpenOn(Anna, Anna);

        Assert.Equal(5000, UserDataHolder.GetScoreForLevel(0, 0));
        Assert.Equal(7000, UserDataHolder.GetScoreForLevel(0, 1));
        NoExceptions();
    }

    [Fact]
    public void ASessionTheServerNoLongerKnowsSignsInAgainAndTheSyncGoesThrough()
    {
        OpenOn(Anna, Anna, Progress(0, 0, 0));
        LogInFromTheMap();
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Season = 0, LevelNumber = 0, Points = 5000, Stars = 2 });

        using (StandInServer restarted = new StandInServer())
        {
            Program.UseServer(restarted.Url);
            ToMap();
            Assert.True(StandIn.RunUntil(() => !App.SocialWorker.IsSyncStarted(), 5f));
            OpenOn(Anna + "-tablet", Anna, Progress(0, 0, 0));
            LogInFromTheMap();
        }

        Assert.Equal(5000, UserDataHolder.GetScoreForLevel(0, 0));
        NoExceptions();
    }

    [Fact]
    public void AFriendAsksForLivesYouAcceptInTheMailboxAndTheFriendGetsThemOnTheNextSync()
    {
        OpenOn(Anna, Anna, Progress(0, 3, 3));
        LogInFromTheMap();
        UserData saved = Progress(0, 3, 3);
        saved.Lives = 2;
        OpenOn(Boris, Boris, saved);
        LogInFromTheMap();
        Map.BuyLivesWindow.Click();
        Window<BuyLivesWindow>(WindowType.BuyLives).AskFriendButton.Click();
        Assert.Equal(new[] { Anna }, SendToListedFriends());

        OpenOn(Anna, Anna);
        Assert.Equal(new[] { Boris }, App.SocialWorker.Reqeusts[PostMessageType.Lives]);
        Assert.True(AcceptFirstMail());

        OpenOn(Boris, Boris);
        Assert.True(AcceptFirstMail());

        Assert.Equal(3, UserDataHolder.GetLives());
        Assert.Equal(0, App.SocialWorker.GetTotalMessagesCount());
        NoExceptions();
    }

    [Fact]
    public void AKeyFromAFriendOpensTheNextSeasonOnceTheSeasonIsPlayedThrough()
    {
        OpenOn(Anna, Anna, Progress(0, 3, 3));
        LogInFromTheMap();
        UserData saved = Progress(0, 20, 3);
        saved.Seasons[0].PaywallLevel.AttemptDate = Ago(60);
        OpenOn(Boris, Boris, saved);
        LogInFromTheMap();
        Part<PlayPaywallButtonController>().GetComponentInChildren<tk2dUIItem>().Click();
        Window<ClosedSeasonWindow>(WindowType.OpenSeason).transform.Find("_askButton").GetComponent<tk2dUIItem>().Click();
        Assert.Equal(new[] { Anna }, SendToListedFriends());

        OpenOn(Anna, Anna);
        Assert.True(AcceptFirstMail());

        OpenOn(Boris, Boris);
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
        LogInFromTheMap();

        Map.InviteButton.Click();

        Assert.Equal(new[] { Boris, "100003", "100004" }, SendToListedFriends());
        NoExceptions();
    }

    [Fact]
    public void APaidPostcardTakesItsCoinsOnlyAfterTheWallPostAndOfflineTheNoInternetWindowShows()
    {
        OpenOn(Anna, Anna, Progress(0, 3, 3));
        LogInFromTheMap();
        int coins = UserDataHolder.GetCoins();
        Map.PostcardsButton.Click();
        StandIn.Step();
        tk2dUIItem paidCard = Window<SendPostcardWindow>(WindowType.SendPostcard).transform.Find("_slots1").Find("_mainButton").GetComponent<tk2dUIItem>();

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
        LogInFromTheMap();
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Season = 0, LevelNumber = 0, Points = 7000, Stars = 3 });
        ToMap();
        Assert.True(StandIn.RunUntil(() => !App.SocialWorker.IsSyncStarted(), 5f));
        OpenOn(Anna, Anna, Progress(0, 3, 3));
        LogInFromTheMap();

        Map.Buttons[0].Click();
        LevelStartWindow start = Window<LevelStartWindow>(WindowType.LevelStart);
        StandIn.Run(1f);

        MiniTopItem[] items = start.GetComponentsInChildren<MiniTopItem>();
        Assert.Equal(new[] { "7000", "6000", "1000" }, items.Select(i => i.GetComponentInChildren<TextMeshController>().Text));
        Renderer avatar = items[0].transform.Find("_realAvatarRenderer").GetComponent<Renderer>();
        Assert.True(avatar.enabled);
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "avatars", "Facebook" + Boris + ".png")));
        NoExceptions();
    }

    [Fact]
    public void AChangedLevelSetOnTheServerReplacesTheBundledOne()
    {
        Server.Levels = Server.Levels.Replace("\"moves\":15,", "\"moves\":33,");

        OpenOn(Anna, Anna, Progress(0, 3, 3));

        Assert.True(StandIn.RunUntil(() => PlayerPrefs.HasKey(RemoteLevelLoader.LOCAL_LEVELS_KEY), 5f));
        Assert.Equal(33, App.GetTaskForLevel(0, 0).Moves);
        NoExceptions();
    }
}
