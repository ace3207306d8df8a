using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>
/// Social and the game server, through Integration and ServerWorker against the stand-in server.
/// Each player plays on a device of their own: a data folder of its own, one server for all.
/// </summary>
public class SocialTests : GameTest
{
    private const string Anna = "100001";
    private const string Boris = "100002";

    /// <summary>Starts the game on the user's device, where the Facebook sign-in gives that user.</summary>
    private AppController StartOn(string user)
    {
        PlayerPrefs.Save();
        StandIn.DataPath = Path.Combine(DataRoot, user);
        StandIn.Reset();
        FB.StandInUserId = user;
        Preloader.Build();
        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == AppController.MENU_SCENE_NAME, 5f));
        return AppController.GetInstance();
    }

    private static LoginResponse LogIn(AppController app)
    {
        LoginResponse result = null;
        app.SocialWorker.Login(SocialNetworkType.Facebook, r => result = r);
        Assert.True(StandIn.RunUntil(() => result != null, 5f));
        return result;
    }

    private static bool Sync(AppController app)
    {
        bool? result = null;
        app.SocialWorker.OnServerSyncFinished += ok => result = ok;
        app.SocialWorker.StartSync();
        Assert.True(StandIn.RunUntil(() => result != null, 5f));
        return result.Value;
    }

    [Fact]
    public void LogInGetsProfileFriendsSessionFirstLoginCoinsAndIsRestoredOnTheNextStart()
    {
        LogIn(StartOn(Boris));
        AppController app = StartOn(Anna);
        app.SocialWorker.ServerWorker.DebugMode = true;
        int coins = UserDataHolder.GetCoins();

        LoginResponse response = LogIn(app);

        Assert.Equal(BaseResponse.CODE_SUCCESS, response.Code);
        Assert.Equal(coins + 300, UserDataHolder.GetCoins());
        Assert.Equal("Anna", app.SocialWorker.GetCurrentSocialProfile().FirstName);
        Assert.Equal(new[] { Boris }, app.SocialWorker.GetAppFriends().Select(f => f.Uid));
        Assert.Equal(new[] { "100003", "100004" }, app.SocialWorker.GetInvitableFriends().Select(f => f.Uid));
        Assert.True(app.SocialWorker.ServerWorker.IsAuthorized());
        Assert.Contains(StandIn.Log, line => line.StartsWith("auth_message") && line.Contains("\"first_name\":\"Anna\"") && line.Contains("\"last_name\":\"Berg\""));

        StandIn.Reset();
        Preloader.Build();
        StandIn.RunUntil(() => Application.loadedLevelName == AppController.MENU_SCENE_NAME, 5f);
        response = LogIn(AppController.GetInstance());

        Assert.True(response.IsTryRefreshSession);
        Assert.Equal(BaseResponse.CODE_SUCCESS, response.Code);
        Assert.Equal(coins + 300, UserDataHolder.GetCoins());
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void ProgressPlayedOfflineMergesOnTheNextSyncAndSurvivesAnotherDevice()
    {
        AppController app = StartOn(Anna);
        LogIn(app);
        StandIn.Reachability = NetworkReachability.NotReachable;
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Season = 0, LevelNumber = 0, Points = 5000, Stars = 2 });
        Assert.False(Sync(app));
        StandIn.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Assert.True(Sync(app));

        app = StartOn(Anna + "-tablet");
        FB.StandInUserId = Anna;
        LogIn(app);
        Assert.Equal(5000, UserDataHolder.GetScoreForLevel(0, 0));
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Season = 0, LevelNumber = 1, Points = 7000, Stars = 3 });
        Assert.True(Sync(app));

        app = StartOn(Anna);
        Assert.True(Sync(app));

        Assert.Equal(5000, UserDataHolder.GetScoreForLevel(0, 0));
        Assert.Equal(7000, UserDataHolder.GetScoreForLevel(0, 1));
        Assert.Empty(StandIn.Exceptions);
    }
    [Fact]
    public void ASessionTheServerNoLongerKnowsSignsInAgainAndTheSyncGoesThrough()
    {
        AppController app = StartOn(Anna);
        LogIn(app);
        UserDataHolder.EndBattle(new LevelEndData { IsWin = true, Season = 0, LevelNumber = 0, Points = 5000, Stars = 2 });

        using (StandInServer restarted = new StandInServer())
        {
            Program.UseServer(restarted.Url);
            Assert.True(Sync(app));
            app = StartOn(Anna + "-tablet");
            FB.StandInUserId = Anna;
            LogIn(app);
        }

        Assert.Equal(5000, UserDataHolder.GetScoreForLevel(0, 0));
        Assert.Empty(StandIn.Exceptions);
    }

    private static bool Ask(AppController app, PostMessageType type, string friend)
    {
        bool? sent = null;
        app.SocialWorker.OnSendMessageFinished += (data, t, ok) => sent = ok;
        InviteData ask = new InviteData("", "");
        ask.UserIds = new[] { friend };
        app.SocialWorker.SendPostMessage(ask, type);
        Assert.True(StandIn.RunUntil(() => sent != null, 5f));
        return sent.Value;
    }

    private static bool Accept(AppController app, PostMessageType type, bool request, string friend)
    {
        bool? accepted = null;
        app.SocialWorker.OnMessageAccepted += (data, t, isRequest, ok) => accepted = ok;
        InviteData answer = new InviteData("", "");
        answer.UserIds = new[] { friend };
        app.SocialWorker.AcceptPost(answer, type, request);
        Assert.True(StandIn.RunUntil(() => accepted != null, 5f));
        return accepted.Value;
    }

    [Fact]
    public void AFriendAsksForLivesYouAcceptAndTheFriendGetsThemOnTheNextSync()
    {
        LogIn(StartOn(Anna));
        AppController app = StartOn(Boris);
        LogIn(app);
        UserDataHolder.StartBattle();
        UserDataHolder.StartBattle();
        Assert.True(Ask(app, PostMessageType.Lives, Anna));

        app = StartOn(Anna);
        Assert.True(Sync(app));
        Assert.Equal(new[] { Boris }, app.SocialWorker.Reqeusts[PostMessageType.Lives]);
        Assert.True(Accept(app, PostMessageType.Lives, true, Boris));

        app = StartOn(Boris);
        Assert.True(Sync(app));
        Assert.Equal(new[] { Anna }, app.SocialWorker.Responses[PostMessageType.Lives]);
        Assert.True(Accept(app, PostMessageType.Lives, false, Anna));

        Assert.Equal(4, UserDataHolder.GetLives());
        Assert.Equal(0, app.SocialWorker.GetTotalMessagesCount());
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void AKeyFromAFriendOpensTheNextSeasonOnceTheSeasonIsPlayedThrough()
    {
        LogIn(StartOn(Anna));
        AppController app = StartOn(Boris);
        LogIn(app);
        UserDataHolder.Cheat(1, 20);
        Assert.True(Ask(app, PostMessageType.Paywall, Anna));

        app = StartOn(Anna);
        Assert.True(Sync(app));
        Assert.True(Accept(app, PostMessageType.Paywall, true, Boris));

        app = StartOn(Boris);
        Assert.True(Sync(app));
        Assert.True(Accept(app, PostMessageType.Paywall, false, Anna));

        Assert.True(UserDataHolder.IsSeasonOpened(0));
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void AChangedLevelSetOnTheServerReplacesTheBundledOne()
    {
        Server.Levels = Server.Levels.Replace("\"moves\":15,", "\"moves\":33,");

        AppController app = StartOn(Anna);

        Assert.True(StandIn.RunUntil(() => PlayerPrefs.HasKey(RemoteLevelLoader.LOCAL_LEVELS_KEY), 5f));
        Assert.Equal(33, app.GetTaskForLevel(0, 0).Moves);
        Assert.Empty(StandIn.Exceptions);
    }
}
