using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

namespace MapTests
{
    /// <summary>
    /// Map tests save the player's progress, start the app as the program does and go from the menu to
    /// the map as its Play button does. The map's statics are those of a new process.
    /// </summary>
    public abstract class MapTest : GameTest
    {
        /// <summary>
        /// Null until Start runs; every test calls Start first.
        /// </summary>
        protected AppController App;
        protected MapGUIController Map;

        /// <summary>
        /// Resets the map's statics that would otherwise carry an earlier test's season, scroll
        /// position and friends report into this one.
        /// </summary>
        protected MapTest()
        {
            UserDataHolder.PreviousSeason = -1;
            UserDataHolder.PreviousMapPosition = Vector3.zero;
            ViralController.ReportClearFriends();
        }

        /// <summary>
        /// Saved progress: the seasons before `season` passed and opened, then `level` levels passed
        /// with `stars` stars each; 5 lives, 250 coins, today's gift taken.
        /// </summary>
        protected static UserData Progress(int season, int level, int stars)
        {
            UserData data = new UserData();
            // Runs up to and including `season`, so that season gets its `level` passed levels.
            for (int s = 0; s <= season; s++)
            {
                // Progress(1, 12, 2): season 0 gets all 20 levels with two stars and its paywall
                // won; season 1 gets 12 levels with two stars and its paywall not won.
                for (int i = 0; i < (s < season ? 20 : level); i++)
                {
                    data.Seasons[s].Levels[i].Score = 1000;
                    data.Seasons[s].Levels[i].Stars = stars;
                }
                data.Seasons[s].PaywallLevel.Win = s < season;
            }
            // A visit now with the gift token set keeps the daily gift window away; the gift tests
            // move VisitTime back to bring it.
            data.VisitTime = DateTime.Now.ToString(UserData.TIME_PATTERN);
            data.GiftToken = true;
            return data;
        }

        /// <summary>
        /// Ago(65) is the time 65 minutes before now, in the save's time pattern.
        /// </summary>
        protected static string Ago(double minutes)
        {
            return DateTime.Now.AddMinutes(-minutes).ToString(UserData.TIME_PATTERN);
        }

        protected void Start(UserData saved)
        {
            // Progress is written before the build so start-up reads it.
            PlayerPrefsSaver.WriteUserData(saved);
            Preloader.Build();
            // Allows 20 seconds, twice what the level tests allow.
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "menu", 20f), "start-up reaches the menu");
            App = AppController.GetInstance();
            ToMap();
            // The launch offer, shown on the first map opening of a process, is closed.
            OfferWindow offer = Object.FindObjectOfType<OfferWindow>();
            if (offer != null)
            {
                offer.Close();
                StandIn.Step();
            }
        }

        /// <summary>The menu's Play as guest button (the menu of a player who never logged in).</summary>
        protected void ToMap()
        {
            Object.FindObjectOfType<MenuGUIController>().PlayAsGuestButton.Click();
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "map", 5f));
            // One step lets the newly loaded map run a frame before its controller is looked up.
            StandIn.Step();
            Map = Object.FindObjectOfType<MapGUIController>();
        }

        protected T Window<T>(WindowType type) where T : BaseWindow
        {
            // Unlike a waiting helper, this asserts the window is already open; the caller steps
            // the engine when it needs the window started.
            Assert.True(App.WindowsController.HasActiveWindow(type), type + " is open");
            return Object.FindObjectOfType<T>();
        }

        protected static T Part<T>() where T : Component
        {
            // Returns null when no such component exists in the scene.
            return Object.FindObjectOfType<T>();
        }

        protected PlayButtonController Level(int index)
        {
            // The index is the button's place in the shown season, 0 to 19, not the overall level
            // number.
            return Map.Buttons[index].GetComponent<PlayButtonController>();
        }

        protected static Transform Scrolled()
        {
            return Part<MapScrollController>().MainTransform;
        }

        /// <summary>A touch that drags from one screen height to another, one step a frame.</summary>
        protected static void Drag(float fromY, float toY)
        {
            // Drag(600, 800) presses at x 360 on y = 600, 620 … 800, eleven frames, then releases
            // at 800 and runs 2 seconds for the scroll to settle.
            float step = toY > fromY ? 20f : -20f;
            // The sign of the step chooses the stop test, so dragging down ends once y falls below
            // toY.
            for (float y = fromY; step > 0 ? y <= toY : y >= toY; y += step)
            {
                Input.SetMouse(new Vector3(360f, y, 0f), true);
                StandIn.Step();
            }
            Input.SetMouse(new Vector3(360f, toY, 0f), false);
            StandIn.Run(2f);
        }

        protected static void NoExceptions()
        {
            Assert.True(StandIn.Exceptions.Count == 0, string.Join("\n", StandIn.Exceptions));
        }
    }

    /// <summary>The map at arrival, scrolling and the seasons shown.</summary>
    public class MapView : MapTest
    {
        [Fact]
        public void OpensAtThePlayersSeasonWithNumbersStatesStarsAndTheMarker()
        {
            // Season 0 passed; 12 levels of season 1 passed with two stars, so index 12 is the
            // open level.
            Start(Progress(1, 12, 2));

            Assert.Equal(1, Map.GetCurrentSeason());
            // Numbers run across seasons: season 1's first button shows 21 and its last 40.
            Assert.Equal("21", Level(0).LevelNumberTextMesh.Text);
            Assert.Equal("40", Level(19).LevelNumberTextMesh.Text);
            // Index 11 is passed with two stars: the second star is lit and the third disabled.
            Assert.Equal("Checkpoint_back_activated", Level(11).MainSprite.SpriteName);
            Assert.Equal("Checkpoint_star", Level(11).Stars[1].SpriteName);
            Assert.Equal("Checkpoint_star_disabled", Level(11).Stars[2].SpriteName);
            Assert.Equal("checkPointCurrent", Level(12).MainSprite.SpriteName);
            Assert.False(Level(13).GetActiveState());
            Assert.Equal("Checkpoint_back_disabled", Level(13).MainSprite.SpriteName);
            Assert.Equal(Map.Buttons[12].transform.position, Map.CharacterIndicator.transform.position);
            // The open level is centred on the 1280-high screen.
            Assert.Equal(640f - Map.Buttons[12].transform.localPosition.y, Scrolled().localPosition.y);
            NoExceptions();
        }

        [Fact]
        public void ScrollingMovesTheMapAndTheMapComesBackWhereItWas()
        {
            Start(Progress(1, 12, 2));
            float start = Scrolled().localPosition.y;

            Drag(600f, 800f);
            float scrolled = Scrolled().localPosition.y;
            // A 200-pixel drag must move the map by more than 150.
            Assert.True(scrolled > start + 150f, "dragging up moves the map up");

            Input.PressKey(KeyCode.Escape);
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "menu", 5f));
            ToMap();
            // Back from the menu, the map keeps the scrolled position rather than centring on the
            // open level again.
            Assert.Equal(scrolled, Scrolled().localPosition.y);
            NoExceptions();
        }

        [Fact]
        public void TheMapComesBackToTheSeasonThatWasShown()
        {
            Start(Progress(1, 12, 2));

            Map.SeasonDecreaseButton.Click();
            Input.PressKey(KeyCode.Escape);
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "menu", 5f));
            ToMap();
            // The map reopens on the season last shown, not on the player's season 1.
            Assert.Equal(0, Map.GetCurrentSeason());
            Assert.Equal("1", Level(0).LevelNumberTextMesh.Text);
            NoExceptions();
        }

        [Fact]
        public void SeasonButtonsShowTheOtherSeasons()
        {
            Start(Progress(1, 12, 2));

            Map.SeasonDecreaseButton.Click();
            Assert.Equal(0, Map.GetCurrentSeason());
            Assert.Equal("1", Level(0).LevelNumberTextMesh.Text);
            Assert.Equal("Checkpoint_back_activated", Level(19).MainSprite.SpriteName);
            // The marker stays with the open level in season 1, so it is hidden in season 0, and
            // the decrease button is hidden on the first season.
            Assert.False(Map.CharacterIndicator.gameObject.activeSelf);
            Assert.False(Map.SeasonDecreaseButton.gameObject.activeSelf);

            Map.SeasonIncreaseButton.Click();
            Map.SeasonIncreaseButton.Click();
            // Two increases from season 0 reach season 2, whose first level, 41, is locked.
            Assert.Equal(2, Map.GetCurrentSeason());
            Assert.Equal("41", Level(0).LevelNumberTextMesh.Text);
            Assert.False(Level(0).GetActiveState());
            NoExceptions();
        }

        [Fact]
        public void PullingTheMapPastItsEndsChangesTheSeasonAndPastTheLastComesComingSoon()
        {
            Start(Progress(1, 12, 2));

            // A 900-pixel downward pull passes the end and moves to the next season, whose map
            // starts at offset 0.
            Drag(1100f, 200f);
            Assert.Equal(2, Map.GetCurrentSeason());
            Assert.Equal("41", Level(0).LevelNumberTextMesh.Text);
            Assert.Equal(0f, Scrolled().localPosition.y);

            Drag(200f, 600f);
            Assert.Equal(1, Map.GetCurrentSeason());

            Map.SeasonIncreaseButton.Click();
            Map.SeasonIncreaseButton.Click();
            Map.SeasonIncreaseButton.Click();
            // Three increases from season 1 reach season 4, the last; a pull past it keeps the
            // season and shows the coming-soon panel.
            Assert.Equal(4, Map.GetCurrentSeason());
            // The true argument finds the panel while it is still inactive.
            ComingSoonControlls comingSoon = Map.GetComponentsInChildren<ComingSoonControlls>(true)[0];
            Assert.False(comingSoon.gameObject.activeSelf);
            Drag(1200f, 100f);
            Assert.Equal(4, Map.GetCurrentSeason());
            Assert.True(comingSoon.gameObject.activeSelf);

            comingSoon.GetComponentInChildren<tk2dUIItem>().Click();
            Assert.False(comingSoon.gameObject.activeSelf);
            Drag(600f, 800f);
            // Once the panel is dismissed, dragging moves the map again.
            Assert.True(Scrolled().localPosition.y > -640f, "the map scrolls again");
            NoExceptions();
        }
    }

    /// <summary>Starting a level from its button; the paywall at the end of a season.</summary>
    public class LevelStart : MapTest
    {
        [Fact]
        public void APassedLevelOpensItsStartWindowWhosePlaySpendsALifeAndLoadsTheGame()
        {
            // Six levels passed with two stars; index 3 is passed, so a start window opens instead
            // of the game.
            Start(Progress(0, 6, 2));

            Map.Buttons[3].Click();
            LevelStartWindow window = Window<LevelStartWindow>(WindowType.LevelStart);
            StandIn.Step();
            Assert.Equal(3, App.currentLevel);
            // The panel shows one node for each target of the level's task.
            Assert.Equal(App.GetTaskForLevel(0, 3).Targets.Count, window.TaskPanel.GetComponentsInChildren<TaskPanelNode>().Length);
            Assert.Equal("Star_corner", window.Stars[1].SpriteName);
            // Two stars: the third star has an empty sprite name.
            Assert.Equal("", window.Stars[2].SpriteName);

            window.playButton.Click();
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "game", 5f));
            // Pressing play spends one of the five lives.
            Assert.Equal(4, UserDataHolder.GetLives());
            Assert.Equal(LevelType.Normal, App.currentLevelVersion);
            NoExceptions();
        }

        [Fact]
        public void ANewLevelStartsTheBattleAtOnceAndALockedOneDoesNothing()
        {
            Start(Progress(0, 6, 2));

            // Index 7 lies beyond the open level 6: nothing loads and no window opens.
            Map.Buttons[7].Click();
            Assert.Equal("map", Application.loadedLevelName);
            Assert.Equal(0, App.WindowsController.WindowsCount());

            // The open level 6 is not passed yet, so the game loads with no start window and a
            // life is spent.
            Map.Buttons[6].Click();
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "game", 5f));
            Assert.Equal(6, App.currentLevel);
            Assert.Equal(4, UserDataHolder.GetLives());
            NoExceptions();
        }

        [Fact]
        public void PaywallLevelIsTriedOnceADayThenTheSeasonIsSoldAndAnOpenSeasonScrollsOn()
        {
            // All 20 levels passed with the paywall not won, so the marker sits on the paywall
            // button.
            Start(Progress(0, 20, 1));
            tk2dUIItem paywall = Part<PlayPaywallButtonController>().GetComponentInChildren<tk2dUIItem>();
            Assert.Equal(paywall.transform.parent.position, Map.CharacterIndicator.transform.position);

            paywall.Click();
            Assert.Equal(LevelType.PayWall, App.currentLevelVersion);
            Window<BaseLevelWindow>(WindowType.PaywallLevelStart).playButton.Click();
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "game", 5f));
            Assert.Equal(4, UserDataHolder.GetLives());

            // Back to the map by leaving the level: its exit button, then the loss window's close.
            StandIn.Step();
            // The level opens with its tasks window; the exit button is pressed only once no
            // window is left.
            Assert.True(StandIn.RunUntil(() => App.WindowsController.WindowsCount() == 0, 5f));
            Part<FieldGUIController>().ExitButton.Click();
            StandIn.Step();
            Window<LevelExitWindow>(WindowType.LevelExit).levelExitButton.Click();
            Window<LooseWindow>(WindowType.LooseLevel).CloseButton.Click();
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "map", 5f));
            StandIn.Step();
            // The map scene was loaded again, so the old controller reference is stale.
            Map = Object.FindObjectOfType<MapGUIController>();
            paywall = Part<PlayPaywallButtonController>().GetComponentInChildren<tk2dUIItem>();
            paywall.Click();
            ClosedSeasonWindow closed = Window<ClosedSeasonWindow>(WindowType.OpenSeason);
            // The day's attempt is used, so the closed-season window opens and, after 1.5 seconds,
            // the paywall start window has not opened.
            StandIn.Run(1.5f);
            Assert.False(App.WindowsController.HasActiveWindow(WindowType.PaywallLevelStart));
            Assert.True(closed != null, "no attempt today: the season is offered");

            // The purchase button is found by its child name; buying takes 90 of the 250 coins,
            // opens season 0 and moves the map to season 1.
            closed.transform.Find("_purchaseButton").GetComponent<tk2dUIItem>().Click();
            StandIn.Step();
            Assert.True(UserDataHolder.IsSeasonOpened(0));
            Assert.Equal(160, UserDataHolder.GetCoins());
            Assert.Equal(1, Map.GetCurrentSeason());
            Assert.True(App.WindowsController.HasActiveWindow(WindowType.SeasonDescription));

            Part<SeasonDescriptionWindow>().Close();
            StandIn.Step();
            Map.SeasonDecreaseButton.Click();
            // With the season bought, the paywall button no longer starts the level; after 2
            // seconds the map is back on season 1.
            paywall.Click();
            StandIn.Run(2f);
            Assert.Equal(1, Map.GetCurrentSeason());
            NoExceptions();
        }
    }

    /// <summary>The rules the map's jobs rest on.</summary>
    public class MapRules : MapTest
    {
        /// <summary>
        /// 19 passed with no try never opens the paywall start; 20 passed and last tried 25 hours
        /// ago opens it.
        /// </summary>
        [Theory]
        [InlineData(19, 0, false)]
        [InlineData(20, 25 * 60, true)]
        public void ThePaywallLevelOpensAfterTheSeasonsLastLevelAndADayAfterTheLastTry(int passed, int triedMinutesAgo, bool opens)
        {
            UserData saved = Progress(0, passed, 1);
            // An empty AttemptDate stands for no attempt yet.
            saved.Seasons[0].PaywallLevel.AttemptDate = triedMinutesAgo > 0 ? Ago(triedMinutesAgo) : "";
            Start(saved);

            Part<PlayPaywallButtonController>().GetComponentInChildren<tk2dUIItem>().Click();
            Assert.Equal(opens, App.WindowsController.HasActiveWindow(WindowType.PaywallLevelStart));
            // The counts show that nothing else opens in place of the paywall start.
            Assert.Equal(opens ? 1 : 0, App.WindowsController.WindowsCount());
        }

        /// <summary>
        /// The saved DayGift is the index of the last gift given: day 6 yesterday wraps to gift 0,
        /// and a three-day break after day 3 restarts at 0.
        /// </summary>
        [Theory]
        [InlineData(6, 1)]
        [InlineData(3, 3)]
        public void TheGiftStreakWrapsAfterItsSeventhDayAndRestartsAfterABreak(int streakDay, int daysAgo)
        {
            UserData saved = Progress(0, 3, 1);
            saved.VisitTime = Ago(daysAgo * 24 * 60);
            saved.DayGift = streakDay;
            Start(saved);

            Window<EverydayGiftWindow>(WindowType.EverydayGift).OkButton.Click();
            Assert.Equal(250 + Constants.EVERYDAY_GIFTS[0].Count, UserDataHolder.GetCoins());
            Assert.Equal(0, PlayerPrefsSaver.ReadUserData().DayGift);
        }

        [Fact]
        public void LivesRefillNoFurtherThanFive()
        {
            // Ten hours since LiveTime would refill far more than needed, but lives stop at five;
            // the panel shows full instead of a timer.
            UserData saved = Progress(0, 3, 1);
            saved.Lives = 1;
            saved.LiveTime = Ago(10 * 60);
            Start(saved);

            LivesPanelController panel = Part<LivesPanelController>();
            Assert.Equal(5, UserDataHolder.GetLives());
            Assert.True(panel.FullLivesText.gameObject.activeSelf);
            Assert.False(panel.TimerText.gameObject.activeSelf);
            NoExceptions();
        }
    }

    /// <summary>Lives: their refill, the panel, buying them.</summary>
    public class Lives : MapTest
    {
        private static int Seconds(string mmss)
        {
            // Seconds("24:57") gives 24 × 60 + 57 = 1497.
            string[] parts = mmss.Split(':');
            return int.Parse(parts[0]) * 60 + int.Parse(parts[1]);
        }

        [Fact]
        public void ALifeComesBackEvery30MinutesAndThePanelCountsDownToTheNext()
        {
            UserData saved = Progress(0, 3, 1);
            saved.Lives = 2;
            // 65 minutes give two lives of 30 minutes each, so 2 becomes 4, and 5 minutes into the
            // third life 25 minutes remain.
            saved.LiveTime = Ago(65);
            Start(saved);

            LivesPanelController panel = Part<LivesPanelController>();
            Assert.Equal(4, UserDataHolder.GetLives());
            Assert.Equal("4", panel.LivesText.Text);
            Assert.True(panel.Bubbles[3].activeSelf && !panel.Bubbles[4].activeSelf);
            int left = Seconds(panel.TimerText.Text);
            // Three seconds of slack cover the time spent starting up.
            Assert.InRange(left, 25 * 60 - 3, 25 * 60);
            StandIn.Run(3.5f);
            // After 3.5 seconds the whole-second timer shows exactly 3 seconds less.
            Assert.Equal(left - 3, Seconds(panel.TimerText.Text));
            NoExceptions();
        }

        [Fact]
        public void WithNoLivesALevelOffersLivesFor80CoinsAndTheRefillIsKept()
        {
            UserData saved = Progress(0, 3, 1);
            saved.Lives = 0;
            Start(saved);

            // With no lives, a passed level's button opens the buy-lives window instead of its
            // start window.
            Map.Buttons[3].Click();
            BuyLivesWindow window = Window<BuyLivesWindow>(WindowType.BuyLives);
            StandIn.Step();
            Assert.Equal("map", Application.loadedLevelName);
            window.BuyButton.Click();
            StandIn.Step();

            Assert.Equal(5, UserDataHolder.GetLives());
            // Five lives cost 80 coins: 250 becomes 170 in memory, in the save and on the coins
            // panel.
            Assert.Equal(170, UserDataHolder.GetCoins());
            Assert.Equal(170, PlayerPrefsSaver.ReadUserData().Coins);
            Assert.Equal("170", Part<CoinsPanelController>().CoinsText.Text);
            Assert.True(App.WindowsController.HasActiveWindow(WindowType.Reward));
            NoExceptions();
        }

        [Fact]
        public void TooFewCoinsForLivesOpenTheBank()
        {
            UserData saved = Progress(0, 3, 1);
            saved.Lives = 3;
            // 79 coins is one short of 80, so buying opens the bank and lives and coins stay as
            // they were.
            saved.Coins = 79;
            Start(saved);

            Part<LivesPanelController>().LivesButton.Click();
            Window<BuyLivesWindow>(WindowType.BuyLives).BuyButton.Click();
            StandIn.Step();
            Assert.True(App.WindowsController.HasActiveWindow(WindowType.Bank));
            Assert.Equal(3, UserDataHolder.GetLives());
            Assert.Equal(79, UserDataHolder.GetCoins());
            NoExceptions();
        }
    }

    /// <summary>The daily gift, the quest and the gift bags.</summary>
    public class Gifts : MapTest
    {
        /// <summary>Progress last seen yesterday, on the given day of the gift streak.</summary>
        private static UserData Yesterday(int streakDay)
        {
            UserData saved = Progress(0, 3, 1);
            // Exactly 24 hours ago counts as the day before for the gift streak.
            saved.VisitTime = Ago(24 * 60);
            saved.DayGift = streakDay;
            return saved;
        }

        [Fact]
        public void TheFirstArrivalOfADayShowsTheStreakDayAndGivesItsGiftOnce()
        {
            Start(Yesterday(2));

            EverydayGiftWindow window = Window<EverydayGiftWindow>(WindowType.EverydayGift);
            StandIn.Step();
            window.OkButton.Click();
            StandIn.Step();
            // Day 2 yesterday gives gift 3, 10 coins here, saved as DayGift 3.
            Assert.Equal(260, UserDataHolder.GetCoins());
            Assert.Equal(3, PlayerPrefsSaver.ReadUserData().DayGift);
            Assert.Equal("10", Part<RewardWindow>().GetComponentInChildren<TextMeshController>().Text);

            StandIn.Run(4f);
            Input.PressKey(KeyCode.Escape);
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "menu", 5f));
            ToMap();
            // A second arrival on the same day shows no gift window and adds no coins.
            Assert.Equal(0, App.WindowsController.WindowsCount());
            Assert.Equal(260, UserDataHolder.GetCoins());
            NoExceptions();
        }

        [Fact]
        public void TheSecondDaysMovesReachTheNextLevel()
        {
            Start(Yesterday(0));

            Window<EverydayGiftWindow>(WindowType.EverydayGift).OkButton.Click();
            StandIn.Run(4f);
            Map.Buttons[3].Click();
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "game", 5f));

            int moves = Object.FindObjectOfType<TaskController>().GetCurrentMoves();
            // The gift after day 0 is index 1, a number of moves added to the level's own.
            Assert.Equal(App.GetTaskForLevel(0, 3).Moves + Constants.EVERYDAY_GIFTS[1].Count, moves);
            NoExceptions();
        }

        [Fact]
        public void TheQuestShowsItsConditionsAndPays500CoinsOnce()
        {
            Start(Progress(0, 10, 1));

            Map.ViralQuestButton.Click();
            QuestWindow quest = Window<QuestWindow>(WindowType.Quest);
            Assert.Equal("500", quest.CoinsText.Text);
            // Ten passed levels fulfil the second condition but not the third, so the OK button
            // stays hidden.
            Assert.True(quest.Completed[1].activeSelf);
            Assert.False(quest.Completed[2].activeSelf);
            Assert.False(quest.OkButton.gameObject.activeSelf);
            quest.Close();
            StandIn.Step();

            // What a login with three friends in the game reports.
            ViralController.Report3FriendsInGame();
            Map.ViralQuestButton.Click();
            quest = Window<QuestWindow>(WindowType.Quest);
            Assert.True(quest.Completed[2].activeSelf);
            quest.OkButton.Click();
            StandIn.Step();
            // 250 plus the quest's 500 makes 750; only the reward window opens, and the quest
            // button then hides.
            Assert.Equal(750, UserDataHolder.GetCoins());
            Assert.Equal(1, App.WindowsController.WindowsCount());
            Assert.True(App.WindowsController.HasActiveWindow(WindowType.Reward));
            Assert.False(Map.ViralQuestButton.gameObject.activeSelf);
            NoExceptions();
        }

        [Fact]
        public void GiftBagTooltipsShowTheSeasonsStarsAgainstTheirGoals()
        {
            // Nine levels with three stars make 27 stars, shown against the second bag's goal of
            // 40.
            Start(Progress(0, 9, 3));

            GiftsBagController[] bags = Map.GiftsBags;
            // The first bag's tooltip button is disabled, so only the second is clicked.
            Assert.False(bags[0].ToolTipButton.enabled);
            bags[1].ToolTipButton.Click();
            Assert.True(bags[1].ToolTipObject.activeSelf);
            Assert.Equal("27/40", bags[1].StarsLabel.Text);
            Assert.Equal(string.Format(LangManager.GetText(LangElement.GiftsBagToolTipText), 40), bags[1].StarsAmountLabel.Text);

            // A press and release at screen point (360, 50) closes the open tooltip.
            Input.SetMouse(new Vector3(360f, 50f, 0f), true);
            StandIn.Step();
            Input.SetMouse(new Vector3(360f, 50f, 0f), false);
            Assert.False(bags[1].ToolTipObject.activeSelf);
            NoExceptions();
        }
    }

    /// <summary>The map's buttons that lead elsewhere.</summary>
    public class MapButtons : MapTest
    {
        [Fact]
        public void CoinsOpenTheBankShopTheBoosterShopEscapeTheMenuAndSeaFriendsItsScene()
        {
            Start(Progress(0, 3, 1));

            Part<CoinsPanelController>().CoinsButton.Click();
            Window<BankWindow>(WindowType.Bank);
            // Escape with the bank open keeps the map loaded; Escape with no window open goes back
            // to the menu.
            Input.PressKey(KeyCode.Escape);
            StandIn.Step();
            Assert.Equal("map", Application.loadedLevelName);
            Part<BankWindow>().Close();
            StandIn.Step();

            Map.ShopButton.Click();
            Window<BuyBonusWindow>(WindowType.BuyBonus).Close();
            StandIn.Step();
            Input.PressKey(KeyCode.Escape);
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "menu", 5f));

            ToMap();
            // Exceptions are checked before the sea friends scene loads, so that scene's start-up
            // is not covered.
            NoExceptions();
            Map.SeafriendsButton.Click();
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "seafriends", 5f));
        }

        [Fact]
        public void ALogoutInTheSettingsWindowClosedBeforeItEndsLeavesNoShadow()
        {
            Start(Progress(0, 3, 1));
            Map.SettingsPanel.OpenSettingsButton.Click();
            SettingsWindow settings = Window<SettingsWindow>(WindowType.Settings);
            StandIn.Step();
            settings.LoginButton.Click();
            Assert.True(StandIn.RunUntil(() => settings.LogoutButton.gameObject.activeSelf, 5f));

            // Closing the window straight after the logout, before it ends, must still leave the
            // player logged out and the shadow hidden two seconds later.
            settings.LogoutButton.Click();
            settings.CloseButton.Click();
            StandIn.Run(2f);
            Assert.False(App.SocialWorker.IsLogined());
            Assert.False(App.WindowsController.Shadow.activeSelf);
            NoExceptions();
        }
    }
}
