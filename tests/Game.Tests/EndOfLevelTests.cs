using System;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

/// <summary>
/// The end of a level: the win and its windows, the end-moves offer, the loss window, leaving, and
/// the way back to the map.
/// </summary>
public class EndOfLevelTests : FieldTest
{
    private const string ThreeRed = "{\"red\":{\"count\":3}}";
    private const string TenRed = "{\"red\":{\"count\":10}}";

    // New tiles in five colours: falls seldom make lines, and never red ones.
    private const string NoRed = "{\"green\":1,\"purple\":1,\"blue\":1,\"yellow\":1,\"orange\":1}";

    /// <summary>
    /// Saved progress: the first `passed` levels of the first season won with one star each, the
    /// given lives and coins, today's gift taken.
    /// </summary>
    private static UserData Progress(int passed, int lives, int coins)
    {
        UserData saved = new UserData();
        for (int i = 0; i < passed; i++)
        {
            saved.Seasons[0].Levels[i].Score = 1000;
            saved.Seasons[0].Levels[i].Stars = 1;
        }
        saved.Lives = lives;
        saved.Coins = coins;
        saved.VisitTime = DateTime.Now.ToString(UserData.TIME_PATTERN);
        saved.GiftToken = true;
        return saved;
    }

    /// <summary>
    /// The window, once open and started, as a player sees it before a tap.
    /// </summary>
    private T Window<T>(WindowType type) where T : BaseWindow
    {
        Assert.True(StandIn.RunUntil(() => app.WindowsController.HasActiveWindow(type), 20f), type + " opens");
        StandIn.Step();
        return Object.FindObjectOfType<T>();
    }

    /// <summary>
    /// The map is loaded and started, so that it takes what the level left for it.
    /// </summary>
    private static void OnTheMap()
    {
        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "map", 10f));
        StandIn.Step();
    }

    /// <summary>
    /// The move that makes the red line at the top of the Plain board.
    /// </summary>
    private void MakeTheRedLine()
    {
        WaitForInput();
        Tap(At(2, 0));
        Tap(At(3, 0));
    }

    [Fact]
    public void AWinTurnsTheMovesLeftIntoPointsSavesTheResultAndItsNextGoesThroughTheMapToTheNextLevel()
    {
        Play(Level(BoardTests.Plain, 20, ThreeRed, NoRed));

        MakeTheRedLine();
        Assert.True(StandIn.RunUntil(() => Object.FindObjectOfType<MoveParticle>() != null, 20f), "the star shower starts");
        int points = field.TaskController.GetCurrentPoints();
        WinWindow win = Window<WinWindow>(WindowType.WinLevel);

        Assert.Equal(points + 19 * 3000, field.TaskController.GetCurrentPoints());
        UserData saved = PlayerPrefsSaver.ReadUserData();
        Assert.Equal(points + 19 * 3000, saved.Seasons[0].Levels[3].Score);
        Assert.Equal(2, saved.Seasons[0].Levels[3].Stars);
        Assert.Equal(5, saved.Lives);
        Assert.Equal(4, UserDataHolder.GetOpenedLevel().OpenedLevel);
        Assert.Equal(new[] { true, true, false }, win.ActiveStars.Select(star => star.activeSelf));
        Assert.Equal((points + 19 * 3000).ToString(), win.LevelScore.Text);

        win.playButton.Click();
        OnTheMap();
        // The next level, not passed yet, starts at once once the marker has moved to it.
        Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "game", 10f));
        Assert.Equal(4, app.currentLevel);
        Assert.Equal(4, UserDataHolder.GetLives());
        NoExceptions();
    }

    [Fact]
    public void OnAPassedLevelTheWinsNextOpensTheNextLevelsStartWindowOnTheMap()
    {
        Play(Level(BoardTests.Plain, 20, ThreeRed, NoRed), 3, LevelType.Normal, Progress(6, 5, 250));

        MakeTheRedLine();
        Window<WinWindow>(WindowType.WinLevel).playButton.Click();
        OnTheMap();
        Window<LevelStartWindow>(WindowType.LevelStart);
        Assert.Equal(4, app.currentLevel);
        NoExceptions();
    }

    [Fact]
    public void OnAnEarlierSeasonsLastLevelTheWinsNextOpensTheNextSeasonsFirstLevelOnTheMap()
    {
        // The first two seasons passed, the second season's first level too; the first bag taken.
        UserData saved = Progress(20, 5, 250);
        saved.Seasons[0].OpenedBags[0] = true;
        saved.Seasons[0].PaywallLevel.Win = true;
        saved.Seasons[1].PaywallLevel.Win = true;
        saved.Seasons[1].Levels[0].Score = 1000;
        Play(Level(BoardTests.Plain, 20, ThreeRed, NoRed), 19, LevelType.Normal, saved);

        MakeTheRedLine();
        Window<WinWindow>(WindowType.WinLevel).playButton.Click();
        OnTheMap();
        Window<LevelStartWindow>(WindowType.LevelStart);
        Assert.Equal(1, app.currentSeason);
        Assert.Equal(0, app.currentLevel);
        NoExceptions();
    }

    [Fact]
    public void AfterAWinComeTheChampionTheWinTheRateAndTheOpenedBagWindowsInTurn()
    {
        // The season's last level, played first with one star on each level before it; a friend
        // scored less on it.
        PlayerPrefs.SetString("FriendsBestScore19;0", "{\"season\":0,\"level\":19,\"level_info\":[{\"Uid\":\"7\",\"Score\":100}]}");
        Play(Level(BoardTests.Plain, 20, ThreeRed, NoRed), 19, LevelType.Normal, Progress(19, 5, 250));
        int boosters = UserDataHolder.GetBonus(BonusTypes.Single) + UserDataHolder.GetBonus(BonusTypes.Line) + UserDataHolder.GetBonus(BonusTypes.Mixer);

        MakeTheRedLine();
        ChampionWindow champion = Window<ChampionWindow>(WindowType.Champion);
        Assert.Equal(1, app.WindowsController.WindowsCount());
        champion.CloseButton.Click();
        StandIn.Step();
        Assert.False(app.WindowsController.HasActiveWindow(WindowType.Champion));
        Window<WinWindow>(WindowType.WinLevel).playButton.Click();
        EvaluationWindow rate = Window<EvaluationWindow>(WindowType.Evaluation);
        Assert.Equal(1, app.WindowsController.WindowsCount());
        rate.LaterButton.Click();
        OpenBagWindow bag = Window<OpenBagWindow>(WindowType.OpenBag);
        Assert.Equal(boosters + 1, UserDataHolder.GetBonus(BonusTypes.Single) + UserDataHolder.GetBonus(BonusTypes.Line) + UserDataHolder.GetBonus(BonusTypes.Mixer));
        bag.CloseButton.Click();
        OnTheMap();
        NoExceptions();
    }

    [Fact]
    public void OutOfMovesFiveMovesBoughtFor70CoinsContinueTheLevel()
    {
        Play(Level(BoardTests.Plain, 1, TenRed, NoRed));

        MakeTheRedLine();
        Window<EndMovesWindow>(WindowType.EndMoves).BuyButton.Click();
        StandIn.Step();

        Assert.False(app.WindowsController.HasActiveWindow(WindowType.EndMoves));
        Assert.Equal(180, UserDataHolder.GetCoins());
        Assert.Equal(180, PlayerPrefsSaver.ReadUserData().Coins);
        Assert.Equal(5, field.TaskController.GetCurrentMoves());
        Window<RewardWindow>(WindowType.Reward).CloseButton.Click();
        Swap(6, 6, 7, 6);
        Assert.Equal(4, field.TaskController.GetCurrentMoves());
        Assert.Equal("game", Application.loadedLevelName);
        NoExceptions();
    }

    [Fact]
    public void AnEchinusLossAfterBoughtMovesIsFinalAndEndsTheBattleOnce()
    {
        Play(Level(BoardTests.Plain, 1, TenRed, NoRed));
        WaitForInput();
        At(8, 8).SetEchinusState(2);

        MakeTheRedLine();
        Window<EndMovesWindow>(WindowType.EndMoves).BuyButton.Click();
        Window<RewardWindow>(WindowType.Reward).CloseButton.Click();
        WaitForInput();
        Tap(At(6, 6));
        Tap(At(7, 6));

        Window<LooseWindow>(WindowType.LooseLevel);
        Assert.True(field.TaskController.GetIsLooseState());
        Assert.Single(StandIn.Log, line => line == "end battle!");
        NoExceptions();
    }

    [Fact]
    public void OutOfMovesWithTooFewCoinsTheBankOpensAndDecliningLosesThePaywallLevelForADay()
    {
        Play(Level(BoardTests.Plain, 1, TenRed, NoRed), 0, LevelType.PayWall, Progress(20, 5, 50));

        MakeTheRedLine();
        EndMovesWindow endMoves = Window<EndMovesWindow>(WindowType.EndMoves);
        endMoves.BuyButton.Click();
        Window<BankWindow>(WindowType.Bank).CloseButton.Click();
        StandIn.Step();
        Assert.Equal(50, UserDataHolder.GetCoins());
        Assert.Equal(0, field.TaskController.GetCurrentMoves());
        endMoves.CloseButton.Click();

        LooseWindow loss = Window<LooseWindow>(WindowType.LooseLevel);
        Assert.True(field.TaskController.GetIsLooseState());
        Assert.Contains("end battle!", StandIn.Log);
        Assert.Equal("Back", loss.ReplayButtonText.Text);
        int timer = 0;
        Assert.False(UserDataHolder.IsPaywallAttemptAvaliable(0, ref timer));
        loss.ReplayButton.Click();
        OnTheMap();
        NoExceptions();
    }

    [Fact]
    public void AnInstantLossShowsTheLossWindowWhoseReplaySpendsALifeThenAsksToBuyLivesAndWhoseCloseGoesToTheMap()
    {
        // Two finished games have been counted since the last offer; this level's board has no
        // possible move, so five mixes in a row lose it at once.
        TellaVio.OffersdataModel offers = new TellaVio.OffersdataModel();
        offers.GameCounter = 1;
        PlayerPrefsSaver.WriteActionsData(offers);
        Play(Level(new[] { "RB", "YO" }, 20, TenRed, NoRed), 3, LevelType.Normal, Progress(8, 2, 250));
        Assert.Equal(1, UserDataHolder.GetLives());

        LooseWindow loss = Window<LooseWindow>(WindowType.LooseLevel);
        Assert.False(app.WindowsController.HasActiveWindow(WindowType.EndMoves));
        Assert.Equal(TellaVio.OfferType.None, MapGUIController.PostLevelAction);
        loss.ReplayButton.Click();
        Assert.True(StandIn.RunUntil(() => Object.FindObjectOfType<FieldController>() != field, 10f), "the level starts again");
        Assert.Equal(0, UserDataHolder.GetLives());
        Assert.Equal(3, app.currentLevel);

        // The third finished game queues the offer that the map shows.
        loss = Window<LooseWindow>(WindowType.LooseLevel);
        Assert.Equal(TellaVio.OfferType.Novice, MapGUIController.PostLevelAction);
        loss.ReplayButton.Click();
        Window<BuyLivesWindow>(WindowType.BuyLives).CloseButton.Click();
        StandIn.Step();
        Assert.Equal("game", Application.loadedLevelName);
        loss.CloseButton.Click();
        OnTheMap();
        Window<OfferWindow>(WindowType.Offers);
        NoExceptions();
    }

    [Fact]
    public void LeavingAsksFirstThenShowsTheLossWindowAndGoesToTheMapWithNoEndOfBattle()
    {
        Play(Level(BoardTests.Plain, 20, TenRed, NoRed));
        FieldGUIController gui = Object.FindObjectOfType<FieldGUIController>();
        WaitForInput();

        gui.ExitButton.Click();
        Window<LevelExitWindow>(WindowType.LevelExit).cancelButton.Click();
        StandIn.Step();
        Assert.Equal(0, app.WindowsController.WindowsCount());
        Swap(2, 0, 3, 0);
        Assert.Equal(19, field.TaskController.GetCurrentMoves());

        gui.ExitButton.Click();
        Window<LevelExitWindow>(WindowType.LevelExit).levelExitButton.Click();
        LooseWindow loss = Window<LooseWindow>(WindowType.LooseLevel);
        Assert.Equal(4, UserDataHolder.GetLives());
        Assert.DoesNotContain("end battle!", StandIn.Log);
        loss.CloseButton.Click();
        OnTheMap();
        Assert.Equal(0, UserDataHolder.GetScoreForLevel(0, 3));
        // The board's GUI, gone with its scene, no longer listens to the windows.
        Delegate shown = (Delegate)typeof(WindowsController).GetField("OnShowWindow", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(app.WindowsController);
        Assert.DoesNotContain(shown == null ? new Delegate[0] : shown.GetInvocationList(), handler => handler.Target is FieldGUIController);
        NoExceptions();
    }
}
