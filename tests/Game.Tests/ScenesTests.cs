/*
 * Drives the menu, cheat, windows-tester and sea-friends scenes end to end. Each test builds the
 * game through Preloader and steps the StandIn player loop until a scene loads. It then clicks
 * that scene's own buttons and checks what they show, what PlayerPrefsSaver wrote and which scene
 * loads next. StartToMenu opens most tests with a fresh menu controller, and NoExceptions closes
 * them by failing on any exception StandIn collected. Win and Press put in progress and uGUI
 * clicks without playing a level or going through tk2d input.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The menu, sea-friends, cheat and window-tester scenes (issue 13), reached from the start through
/// the game's own loads and driven through their own buttons.
/// </summary>
public class ScenesTests : GameTest
{
    /// <summary>
    /// Builds the game and waits up to ten seconds of player time for the menu scene. The extra
    /// Step lets the new scene run a first frame before the controller is looked up, so the button
    /// states checked next are the ones it set up.
    /// </summary>
    private static MenuGUIController StartToMenu()
    {
        Preloader.Build();
        Assert.True(StandIn.RunUntil(delegate { return Application.loadedLevelName == "menu"; }, 10f));
        StandIn.Step();
        return UnityEngine.Object.FindObjectOfType<MenuGUIController>();
    }

    private static void NoExceptions()
    {
        // Joins every collected exception, one per line, into the failure message, so a failing
        // test shows all of them at once.
        Assert.True(StandIn.Exceptions.Count == 0, string.Join("\n", StandIn.Exceptions));
    }

    [Fact]
    public void MenuPlayAsGuestAndPlayOfAPlayerWhoLoggedInBeforeLoadTheMap()
    {
        // With no saved social data the menu hides Play and offers Play as guest, sign-in and the
        // first-sign-in icon.
        MenuGUIController menu = StartToMenu();
        Assert.False(menu.PlayButton.gameObject.activeSelf);
        Assert.True(menu.AuthButton.gameObject.activeSelf);
        Assert.True(menu.FirstAuthIcon.gameObject.activeSelf);

        menu.PlayAsGuestButton.Click();
        Assert.True(StandIn.RunUntil(delegate { return Application.loadedLevelName == "map"; }, 5f));

        // The social data is written after Reset so the second build reads a player who logged in
        // before; for that player the guest, sign-in and icon are hidden and only Play leads to
        // the map.
        StandIn.Reset();
        SocialData social = new SocialData();
        social.Type = SocialNetworkType.Facebook;
        social.UserId = "1";
        PlayerPrefsSaver.WriteSocialData(social);
        menu = StartToMenu();
        Assert.False(menu.PlayAsGuestButton.gameObject.activeSelf);
        Assert.False(menu.AuthButton.gameObject.activeSelf);
        Assert.False(menu.FirstAuthIcon.gameObject.activeSelf);

        menu.PlayButton.Click();
        Assert.True(StandIn.RunUntil(delegate { return Application.loadedLevelName == "map"; }, 5f));
        NoExceptions();
    }

    [Fact]
    public void MenuSettingsWindowAndPanelSwitchMusicAndSoundAndSaveThem()
    {
        MenuGUIController menu = StartToMenu();
        AppController app = AppController.GetInstance();
        // Title music plays from the menu's start, so muting it in the window shows as it
        // stopping.
        Assert.True(app.TitleMusic.isPlaying);

        menu.SettingsButton.Click();
        SettingsWindow window = UnityEngine.Object.FindObjectOfType<SettingsWindow>();
        // A Step after opening lets the window start before its buttons are clicked.
        StandIn.Step();
        // Each button switches its option off and saves it at once, which is why PlayerPrefs
        // already hold false right after the clicks.
        window.MusicButton.Click();
        window.SoundButton.Click();
        Assert.False(app.TitleMusic.isPlaying);
        Assert.False(PlayerPrefsSaver.ReadUserOptions().Music);
        Assert.False(PlayerPrefsSaver.ReadUserOptions().Sound);
        window.CloseButton.Click();
        // One second of player time lets the close finish before the window count is read; with no
        // window left the guest button shows again.
        StandIn.Run(1f);
        Assert.Equal(0, app.WindowsController.WindowsCount());
        Assert.True(menu.PlayAsGuestButton.gameObject.activeSelf);

        // The menu's own settings panel is separate from the window: a toggle there turns its
        // option back on, saves it, hides that option's line and folds the panel, so IsActiveNow
        // is false after the first toggle.
        SettingsPanelController panel = menu.SettingPanel;
        panel.SettingsButton.Click();
        Assert.True(panel.IsActiveNow());
        panel.MusicButton.Click();
        Assert.True(app.TitleMusic.isPlaying);
        Assert.True(PlayerPrefsSaver.ReadUserOptions().Music);
        Assert.False(panel.MusicLine.activeSelf);
        Assert.False(panel.IsActiveNow());
        panel.SoundButton.Click();
        Assert.True(PlayerPrefsSaver.ReadUserOptions().Sound);
        Assert.False(panel.SoundLine.activeSelf);
        // The panel also has a button that opens the full settings window.
        panel.OpenSettingsButton.Click();
        Assert.True(app.WindowsController.HasActiveWindow(WindowType.Settings));
        NoExceptions();
    }

    [Fact]
    public void MenuExitAsksOnceAndQuits()
    {
        MenuGUIController menu = StartToMenu();
        WindowsController windows = AppController.GetInstance().WindowsController;

        menu.ExitButton.Click();
        // The Android back key asks the same; the open question is not asked twice.
        Input.PressKey(KeyCode.Escape);
        // One Step lets the key press be read before the window count is checked.
        StandIn.Step();
        Assert.Equal(1, windows.WindowsCount());
        Assert.False(StandIn.QuitRequested);

        // Quitting is requested only from the exit window's own button.
        UnityEngine.Object.FindObjectOfType<ExitWindow>().exitGameButton.Click();
        Assert.True(StandIn.QuitRequested);
        NoExceptions();
    }

    [Fact]
    public void CheatSceneUnlocksUpToTheTypedLevelResetsAndReturnsToTheMenu()
    {
        // The cheat button loads the cheat scene within one second; the Step lets its controller
        // start before it is found.
        StartToMenu().CheatButton.Click();
        Assert.True(StandIn.RunUntil(delegate { return Application.loadedLevelName == "cheat"; }, 1f));
        StandIn.Step();
        CheatSceneController cheat = UnityEngine.Object.FindObjectOfType<CheatSceneController>();

        // Season and level are typed one-based: season 2, level 5 becomes season index 1, where
        // level index 4 gets score 1 and index 5 stays 0, while every level of season index 0 ends
        // with three stars and its paywall won.
        cheat.SeasonTextBox.text = "2";
        cheat.LevelTextBox.text = "5";
        // The open button writes coins, tornados and the unlocked levels to PlayerPrefs at once,
        // so they can be read back on the next line.
        Press("OpenButton");
        UserData saved = PlayerPrefsSaver.ReadUserData();
        Assert.True(cheat.OpenedText.activeSelf);
        Assert.Equal(89860, saved.Coins);
        Assert.Equal(100, saved.Tornados);
        Assert.True(saved.Seasons[0].PaywallLevel.Win);
        Assert.Equal(3, saved.Seasons[0].Levels[19].Stars);
        Assert.Equal(1, saved.Seasons[1].Levels[4].Score);
        Assert.Equal(0, saved.Seasons[1].Levels[5].Score);
        Assert.False(saved.Seasons[1].PaywallLevel.Win);

        // Close all resets the progress: the first level is unscored again and tornados go back to
        // three.
        Press("CloseAllButton");
        saved = PlayerPrefsSaver.ReadUserData();
        Assert.Equal(0, saved.Seasons[0].Levels[0].Score);
        Assert.Equal(3, saved.Tornados);

        // Exit loads the menu, and one Step later both the scene name and its controller are the
        // menu's.
        Press("ExitButton");
        StandIn.Step();
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.NotNull(UnityEngine.Object.FindObjectOfType<MenuGUIController>());
        NoExceptions();
    }

    [Fact]
    public void WindowsTesterOpensEachWindowWithItsSampleDataAndReturnsToTheMenu()
    {
        StartToMenu().WindowsTesterButton.Click();
        // Unlike the cheat scene, the tester is in place after a single Step.
        StandIn.Step();
        Assert.Equal("windows_tester", Application.loadedLevelName);
        WindowsController windows = AppController.GetInstance().WindowsController;
        // Button i is checked against (WindowType)i, which pairs them when the buttons come in
        // enum order and the enum's values count up from zero.
        WindowsTestButton[] buttons = UnityEngine.Object.FindObjectOfType<WindowsTester>().GetComponentsInChildren<WindowsTestButton>();
        Assert.Equal(Enum.GetNames(typeof(WindowType)).Length, buttons.Length);

        // Every type in the windows table (35 of them) opens; the others have no window.
        int opened = 0;
        for (int i = 0; i < buttons.Length; i++)
        {
            // A click counts only if its window is active right after it; half a second then lets
            // that window settle before the next button.
            buttons[i].GetComponentInChildren<tk2dUIItem>().Click();
            opened += windows.HasActiveWindow((WindowType)i) ? 1 : 0;
            StandIn.Run(0.5f);
        }
        Assert.Equal(35, opened);
        // The level goals window reads the game scene's TaskController, which this scene lacks.
        Assert.All(StandIn.Exceptions, delegate(Exception e) { Assert.Contains("LevelTasksWindow.Start", e.StackTrace); });

        // The exit is found by object name; leaving for the menu closes every window the loop left
        // open, so the count is zero.
        GameObject.Find("_exitButton").GetComponent<tk2dUIItem>().Click();
        StandIn.Step();
        Assert.Equal("menu", Application.loadedLevelName);
        Assert.Equal(0, windows.WindowsCount());
    }

    [Fact]
    public void SeaFriendsOpenFromTheMapShowTheScoredFriendsPageAndExitToTheMap()
    {
        MenuGUIController menu = StartToMenu();
        // Three wins are written straight into the progress: season 0 level 4 and season 3 levels
        // 13 and 14. On the sea-friends page only the sprites named a1 and d3 may then be active.
        Win(0, 4);
        Win(3, 13);
        Win(3, 14);
        menu.PlayAsGuestButton.Click();
        Assert.True(StandIn.RunUntil(delegate { return Application.loadedLevelName == "map"; }, 5f));
        StandIn.Step();
        // Sea friends is entered from the map, and its exit button leads back to the map.
        UnityEngine.Object.FindObjectOfType<MapGUIController>().SeafriendsButton.Click();
        Assert.True(StandIn.RunUntil(delegate { return Application.loadedLevelName == "seafriends"; }, 5f));
        StandIn.Step();
        SavedFishesController fishes = UnityEngine.Object.FindObjectOfType<SavedFishesController>();

        // GetComponentsInChildren(true) includes inactive sprites, so a hidden icon is checked as
        // well; the sprite's name is the failure message.
        foreach (tk2dSprite icon in fishes.GetComponentsInChildren<tk2dSprite>(true))
        {
            Assert.True(icon.gameObject.activeSelf == (icon.name == "a1" || icon.name == "d3"), icon.name);
        }
        Assert.True(fishes.FirstStage.activeSelf && !fishes.SecondStage.activeSelf);
        // The right arrow swaps to the second stage and the left one back to the first, after
        // which the right arrow shows again.
        fishes.RightButton.Click();
        Assert.True(fishes.SecondStage.activeSelf && !fishes.FirstStage.activeSelf);
        fishes.LeftButton.Click();
        Assert.True(fishes.FirstStage.activeSelf && fishes.RightButton.gameObject.activeSelf);

        fishes.ExitButton.Click();
        Assert.True(StandIn.RunUntil(delegate { return Application.loadedLevelName == "map"; }, 5f));
        NoExceptions();
    }

    /// <summary>A won level, as the end of a level reports it.</summary>
    private static void Win(int season, int level)
    {
        LevelEndData data = new LevelEndData();
        data.IsWin = true;
        data.Season = season;
        data.LevelNumber = level;
        data.Points = 1000;
        data.Stars = 1;
        // EndBattle records the win as if the level had been played, so later scenes read it from
        // the saved progress.
        UserDataHolder.EndBattle(data);
    }

    /// <summary>A touch on one of the cheat scene's uGUI buttons.</summary>
    private static void Press(string button)
    {
        // Invokes the button's onClick listeners directly, with no event system or raycast;
        // GameObject.Find returns only active objects, so the button has to be showing.
        GameObject.Find(button).GetComponent<Button>().onClick.Invoke();
    }
}
