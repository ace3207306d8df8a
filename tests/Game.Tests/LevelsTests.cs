using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Levels: the loader that start-up builds serves boards and tasks from the bundled set.
/// </summary>
public class LevelsTests : GameTest
{
    /// <summary>
    /// Builds the app and waits up to 10 seconds for the menu scene; the returned AppController is
    /// the singleton that the loader serves through.
    /// </summary>
    private static AppController StartApp()
    {
        Preloader.Build();
        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "menu", 10f));
        return AppController.GetInstance();
    }

    [Fact]
    public void StartUpServesTheChosenBoard()
    {
        AppController app = StartApp();

        // Level 1: the three-in-line tutorial board (red red yellow, red under the yellow).
        app.currentSeason = 0;
        app.currentLevel = 0;
        app.currentLevelVersion = LevelType.Normal;
        // LoadCurrentLevel reads currentSeason, currentLevel and currentLevelVersion, so all three
        // are set first.
        LevelFieldData first = app.LoadCurrentLevel();
        Assert.Equal(7, first.Columns);
        Assert.Equal(ItemType.RedTile, first.MainField[3, 3]);
        Assert.Equal(ItemType.YellowTile, first.MainField[4, 3]);
        Assert.Equal(ItemType.RedTile, first.MainField[4, 4]);

        // The paywall level of season index 2: the wreath tutorial.
        app.currentSeason = 2;
        // Only the season and the version change; currentLevel stays 0 from the check above.
        app.currentLevelVersion = LevelType.PayWall;
        LevelFieldData paywall = app.LoadCurrentLevel();
        Assert.Equal(2, paywall.WreathItems.Count);
        Assert.Equal(2, paywall.Task.GetTarget(TaskType.wreath).Quantity);
    }

    [Fact]
    public void TaskForLevelGivesTargetsMovesAndStars()
    {
        AppController app = StartApp();

        // Season 0, level index 5: the sixth level of the first season.
        TaskData task = app.GetTaskForLevel(0, 5);

        Assert.Equal(22, task.Moves);
        Assert.Equal(2, task.Targets.Count);
        Assert.Equal(TaskColor.blue, task.Targets[0].Color);
        Assert.Equal(15, task.Targets[0].Quantity);
        Assert.Equal(TaskColor.yellow, task.Targets[1].Color);
        Assert.Equal(15, task.Targets[1].Quantity);
        Assert.Equal(8100, task.Bronze);
        Assert.Equal(21100, task.Silver);
        Assert.Equal(41100, task.Gold);
    }

    [Fact]
    public void AfterTheLevelHashFailedToComeTheNextResumeFetchesTheServersSet()
    {
        // A server disposed at once leaves a URL that nothing answers, so start-up's fetch of the
        // set fails; half a second lets that failure happen.
        StandInServer down = new StandInServer();
        down.Dispose();
        Program.UseServer(down.Url);
        AppController app = StartApp();
        StandIn.Run(0.5f);
        Program.UseServer(Server.Url);
        // Every "moves":15 in the server's set becomes 33, so the first level, with 15 moves,
        // reads 33 only if the server's set is served.
        Server.Levels = Server.Levels.Replace("\"moves\":15,", "\"moves\":33,");

        // Sending OnApplicationPause(false) to every object stands in for the app coming back from
        // the background.
        StandIn.SendMessageToAll("OnApplicationPause", false);

        // The key appears only once the fetched set has been stored.
        Assert.True(StandIn.RunUntil(() => PlayerPrefs.HasKey(RemoteLevelLoader.LOCAL_LEVELS_KEY), 5f));
        Assert.Equal(33, app.GetTaskForLevel(0, 0).Moves);
    }

    [Fact]
    public void WithNoStoredSetEveryBundledLevelIsServed()
    {
        AppController app = StartApp();
        // Holds right after reaching the menu, so every level below comes from the bundled file.
        Assert.False(PlayerPrefs.HasKey(RemoteLevelLoader.LOCAL_LEVELS_KEY));
        JsonObject.JSON[] seasons = new JsonObject.JSON(File.ReadAllText(Path.Combine(StandIn.ResourcesPath, "levels.json")))
            .ToJSON("data").ToArray<JsonObject.JSON>("seasons");
        Assert.Equal(5, seasons.Length);

        for (int season = 0; season < 5; season++)
        {
            JsonObject.JSON[] levels = seasons[season].ToArray<JsonObject.JSON>("levels");
            Assert.Equal(20, levels.Length);
            // Index 20 is each season's paywall level, read from its "paywall" node: 21 boards a
            // season, 105 in all.
            for (int level = 0; level <= 20; level++)
            {
                LevelType type = level < 20 ? LevelType.Normal : LevelType.PayWall;
                JsonObject.JSON json = level < 20 ? levels[level] : seasons[season].ToJSON("paywall");
                LevelFieldData board = app.LoadLevel(season, level, type);
                TaskData task = app.GetTaskForLevel(season, level, type);
                Assert.Equal(json.ToInt("cols"), board.Columns);
                Assert.Equal(json.ToInt("moves"), task.Moves);
                Assert.True(task.Moves > 0);
                Assert.NotEmpty(task.Targets);
                // Star thresholds must be positive and strictly rising: bronze, then silver, then
                // gold.
                Assert.True(0 < task.Bronze && task.Bronze < task.Silver && task.Silver < task.Gold);
            }
        }
    }
}
