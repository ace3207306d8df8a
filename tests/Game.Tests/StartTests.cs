/*
 * Start-up tests build the app through Preloader, run frames until the menu scene is loaded, and
 * check what the start reads and writes through UserDataHolder and PlayerPrefs. StartGame is
 * shared by all three tests. The first test starts twice, with StandIn.Reset between the runs, so
 * the second start can only see what the first one saved.
 */
using UnityEngine;
using Xunit;

public class StartTests : GameTest
{
    private static AppController StartGame()
    {
        Preloader.Build();
        // The test fails if the menu scene name is not reached before RunUntil's 5f limit runs
        // out.
        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == AppController.MENU_SCENE_NAME, 5f));
        return AppController.GetInstance();
    }

    [Fact]
    public void StartUpReachesTheMenuAndTheNextStartReadsWhatItSaved()
    {
        // Options are saved before the start, so the start-up must read RU and music off from
        // storage rather than use defaults.
        UserDataHolder.Options = new UserOptions();
        UserDataHolder.Options.Language = LangType.RU;
        UserDataHolder.Options.Music = false;
        UserDataHolder.SaveOptions();

        AppController app = StartGame();

        Assert.Equal(LangType.RU, LangManager.CurrentLanguage);
        Assert.NotNull(app.LoadCurrentLevel());
        Assert.True(PlayerPrefs.HasKey("CheckTime"));
        Assert.Equal(5, UserDataHolder.GetLives());
        Assert.Equal(0, UserDataHolder.GetEverdayGiftData());
        Assert.False(app.TitleMusic.isPlaying);
        // A life is spent here so the second start can show that lives come from storage: 5 before
        // the restart, 4 after it.
        UserDataHolder.StartBattle();
        Assert.Empty(StandIn.Exceptions);

        StandIn.Reset();
        // Clearing the options in memory makes the second start load them from what SaveOptions
        // wrote.
        UserDataHolder.Options = null;
        StartGame();

        Assert.Equal(LangType.RU, LangManager.CurrentLanguage);
        Assert.False(UserDataHolder.Options.Music);
        Assert.Equal(4, UserDataHolder.GetLives());
    }

    [Fact]
    public void ResumeRefreshesDataAndTellsListeners()
    {
        AppController app = StartGame();
        int unpaused = 0;
        app.OnApplicationUnpause += delegate { unpaused++; };
        PlayerPrefs.DeleteKey("ViralData");

        StandIn.SendMessageToAll("OnApplicationPause", true);
        Assert.Equal(0, unpaused);
        StandIn.SendMessageToAll("OnApplicationPause", false);

        Assert.Equal(1, unpaused);
        Assert.True(PlayerPrefs.HasKey("ViralData"));
    }

    [Fact]
    public void StartBattleSpendsALifeAndLoadsTheGame()
    {
        AppController app = StartGame();

        app.StartBattle();

        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == AppController.GAME_SCENE_NAME, 5f));
        Assert.Equal(4, UserDataHolder.GetLives());
        Assert.Same(app, AppController.GetInstance());
    }
}
