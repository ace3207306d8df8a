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
        Assert.Contains(StandIn.Log, line => line.Contains("\"first_name\":\"Anna\"") && line.Contains("\"last_name\":\"Berg\""));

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
}
