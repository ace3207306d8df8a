using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.Json.Nodes;
using com.adjust.sdk;
using JsonObject;
using ru.brileren.RenviTro;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// Analytics, Adjust, local notifications, ads and cross-promotion, from the host's start.
/// </summary>
public class ServicesTests : GameTest
{
    private static void StartGame()
    {
        Preloader.Build();
        // Waits up to five seconds for the scene named by AppController's menu constant.
        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == AppController.MENU_SCENE_NAME, 5f));
    }

    internal static List<JSON> TrackedEvents()
    {
        // Parses each sent JSON string, keeping send order, so tests can read fields by key; it is
        // internal so CrossPromoTests can filter the same list.
        List<JSON> events = new List<JSON>();
        foreach (string json in EventTracker.Instance.Sent)
        {
            events.Add(new JSON(json));
        }
        return events;
    }

    /// <summary>
    /// Runs the body with the local clock in a fixed-offset zone where it is the given hour now,
    /// since reminders are scheduled only by day.
    /// </summary>
    private static void AtLocalHour(int hour, Action body)
    {
        // The previous TZ, possibly null, is put back in finally, so later tests run in the host's
        // zone even when the body throws.
        string saved = Environment.GetEnvironmentVariable("TZ");
        // The UTC offset that makes the local hour equal the wanted one, wrapped into -12..14, the
        // span of fixed-offset zones. For 22h when UTC is 02h it is 20, wrapped to -4, so local
        // time is 22h on the previous day.
        int offset = hour - DateTime.UtcNow.Hour;
        if (offset < -12) offset += 24;
        if (offset > 14) offset -= 24;
        // Etc/GMT names carry the inverted sign: wanting 13h when UTC is 20h gives offset -7,
        // written as Etc/GMT+7, seven hours behind UTC.
        Environment.SetEnvironmentVariable("TZ", "Etc/GMT" + (offset > 0 ? "-" : "+") + Math.Abs(offset));
        // TimeZoneInfo caches the local zone, so it is cleared here for the new TZ to apply inside
        // the body.
        TimeZoneInfo.ClearCachedData();
        try
        {
            body();
        }
        finally
        {
            Environment.SetEnvironmentVariable("TZ", saved);
            TimeZoneInfo.ClearCachedData();
        }
    }

    [Fact]
    public void StartUpEventsReachTheTrackerWithIdEnvironmentAndLevel()
    {
        StartGame();

        List<JSON> events = TrackedEvents();
        // Exactly five start-up events go out, in this event_id order; the first is the run event,
        // and the fourth carries max_level.
        Assert.Equal(new[] { "1.1", "1.2", "1.3", "1.4", "1.5" }, events.ConvertAll(e => e.ToString("event_id")).ToArray());
        JSON run = events[0];
        Assert.Equal("run", run.ToString("event"));
        Assert.Equal("sandbox", run.ToString("environment"));
        Assert.Equal(0, run.ToInt("level"));
        Assert.Equal(1, events[3].ToInt("max_level"));
        Assert.Equal("com.example.app", run.ToString("app_id"));
        // Adjust is started with the Android token and in the sandbox environment, matching the
        // tracker's environment field.
        Assert.Equal("YOUR_ADJUST_ANDROID_TOKEN", Adjust.AppToken);
        Assert.Equal(AdjustUtil.AdjustEnvironment.Sandbox, Adjust.Environment);
        Assert.True(Advertisement.isInitialized);
        Assert.Empty(StandIn.Exceptions);
    }

    [Fact]
    public void PauseWithALifeMissingSchedulesTheLivesReminderAndResumeCancelsIt()
    {
        AtLocalHour(13, delegate
        {
            StartGame();
            // Starting a battle leaves a life missing, which is what adds the lives reminder on
            // pause.
            UserDataHolder.StartBattle();

            // OnApplicationPause(true) goes to every object, as when the app goes to the
            // background, and that is when reminders are scheduled.
            StandIn.SendMessageToAll("OnApplicationPause", true);

            // The lives reminder comes first, due thirty minutes after the life was taken, less up
            // to five seconds of time already passed. With it there are eight reminders, against
            // seven without it in the next test.
            LocalNotificationManager.Notification lives = LocalNotificationManager.Scheduled[0];
            Assert.Equal(LangManager.GetText(LangElement.LocalNotificationLives), lives.Text);
            Assert.Equal(LangManager.GetText(LangElement.AppName), lives.Title);
            Assert.InRange(lives.DelaySeconds, 30 * 60 - 5, 30 * 60);
            Assert.Equal(8, LocalNotificationManager.Scheduled.Count);

            // Resuming cancels every scheduled reminder.
            StandIn.SendMessageToAll("OnApplicationPause", false);

            Assert.Empty(LocalNotificationManager.Scheduled);
            Assert.Empty(StandIn.Exceptions);
        });
    }

    [Fact]
    public void NoReminderIsScheduledAtNightNorForLivesWhenThereAreFive()
    {
        AtLocalHour(22, delegate
        {
            StartGame();
            StandIn.SendMessageToAll("OnApplicationPause", true);
            Assert.Empty(LocalNotificationManager.Scheduled);
        });
        // Reset between the two starts; no battle is started in the second, so lives are full.
        StandIn.Reset();
        AtLocalHour(13, delegate
        {
            StartGame();
            StandIn.SendMessageToAll("OnApplicationPause", true);
            Assert.Equal(7, LocalNotificationManager.Scheduled.Count);
            Assert.DoesNotContain(LocalNotificationManager.Scheduled, n => n.Text == LangManager.GetText(LangElement.LocalNotificationLives));
        });
    }
}

/// <summary>
/// The rewarded video behind the map's free-coins button.
/// </summary>
public class AdsTests : MapTests.MapTest
{
    [Fact]
    public void AfterThreeBattlesTheFreeCoinsAdGivesTenCoinsWhenFinishedAndNothingWhenSkipped()
    {
        // The free-coins button stays hidden until three battles have been started in this run.
        Start(Progress(0, 6, 2));
        Assert.False(Map.FreeCoinsButton.gameObject.activeInHierarchy);
        for (int i = 0; i < 3; i++)
        {
            Map.Buttons[6].Click();
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "game", 5f));
            // Back as the post-level windows go.
            App.LoadSceneAsync("map");
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "map", 5f));
            StandIn.Step();
            // Each map load builds a new scene, so the controller is looked up again.
            Map = Object.FindObjectOfType<MapGUIController>();
        }
        Assert.True(Map.FreeCoinsButton.gameObject.activeInHierarchy);
        int coins = UserDataHolder.GetCoins();

        Map.FreeCoinsButton.Click();
        // Before StandInResult is set, the ad shown does not pay out: after 1.5 s the coins are
        // unchanged and the button is still there.
        Window<AdWindow>(WindowType.Ad).transform.Find("_actionButton").GetComponent<tk2dUIItem>().Click();
        StandIn.Run(1.5f);
        Assert.Equal(coins, UserDataHolder.GetCoins());
        Assert.True(Map.FreeCoinsButton.gameObject.activeInHierarchy);

        // A finished ad credits ten coins at once, shows the reward window, hides the button and
        // sets the ad_sessions count back to zero.
        Advertisement.StandInResult = ShowResult.Finished;
        Map.FreeCoinsButton.Click();
        Window<AdWindow>(WindowType.Ad).transform.Find("_actionButton").GetComponent<tk2dUIItem>().Click();
        Assert.Equal(coins + 10, UserDataHolder.GetCoins());
        Assert.True(App.WindowsController.HasActiveWindow(WindowType.Reward));
        Assert.False(Map.FreeCoinsButton.gameObject.activeInHierarchy);
        Assert.Equal(0, PlayerPrefs.GetInt("ad_sessions"));
        NoExceptions();
    }
}

/// <summary>
/// The cross-promotion banner: fetched from the feed at start, cached, shown on the first map of the run.
/// </summary>
public class CrossPromoTests : MapTests.MapTest
{
    [Fact]
    public void ABannerFromTheFeedIsCachedShownOnTheMapAndItsClickOpensItsUrlAndIsTracked()
    {
        // Written before the build so the preloader starts with this progress.
        PlayerPrefsSaver.WriteUserData(Progress(0, 6, 2));
        Preloader.Build();
        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "menu", 5f));
        App = AppController.GetInstance();
        // Two seconds let the feed be fetched and one banner file be cached under crosspromo
        // before the map is opened.
        StandIn.Run(2f);
        string[] cached = Directory.GetFiles(Path.Combine(Application.persistentDataPath, "crosspromo"));
        Assert.Single(cached);

        ToMap();
        CrossPromoWindow window = Window<CrossPromoWindow>(WindowType.CrossPromo);
        // The shown banner is matched back to the feed by its URL; its cached file name ends with
        // the banner's display path, slashes turned into dashes.
        JsonNode banner = Server.Banners.First(b => (string)b["Url"] == window.GooglePlayURL);
        Assert.EndsWith(((string)banner["DisplayInfo"]["path"]).Replace('/', '-'), cached[0]);
        window.PlayButton.Click();

        // The click opens the URL, which StandIn logs, and the tracker has sent a show and then a
        // click event under app crosspromo, the click carrying the banner's ID.
        Assert.Contains("Application.OpenURL: " + window.GooglePlayURL, StandIn.Log);
        List<JSON> events = ServicesTests.TrackedEvents().FindAll(e => e.ToString("app") == "crosspromo");
        Assert.Equal(new[] { "show", "click" }, events.ConvertAll(e => e.ToString("event")).ToArray());
        Assert.Equal(banner["ID"].ToString(), events[1].ToString("banner_id"));
        Assert.Equal(-1, UserDataHolder.GetCrossPromoData());
        // The next banner is preloaded at once, and not the one shown today.
        StandIn.Run(1f);
        Assert.Equal(2, Directory.GetFiles(Path.Combine(Application.persistentDataPath, "crosspromo")).Length);
        NoExceptions();
    }
}
