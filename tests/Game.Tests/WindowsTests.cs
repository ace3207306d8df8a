/*
 * Window tests share one base constructor. It builds the app, waits for the menu, runs one more
 * frame, sets the window point and clears the recorded exceptions, so each test counts only what
 * its own steps throw. WindowStack checks stacking, hiding, the shadow and scene changes.
 * WindowOpening opens each listed WindowType and calls the Init its opener would call.
 * WindowButtons clicks window buttons and checks the resulting data, the open windows and the
 * stored options. All three rely on the helpers Open and NoExceptions.
 */
using TellaVio;
using UnityEngine;
using Xunit;

namespace WindowsTests
{
    /// <summary>
    /// Window tests start the app as the first scene does (Preloader) and run frames until the menu
    /// scene is loaded; the window point is set as MenuGUIController.Start sets it.
    /// </summary>
    public abstract class WindowsTest : GameTest
    {
        /// <summary>
        /// Window positions are checked against this point: a shown window is expected at it with z
        /// lowered by 50.
        /// </summary>
        protected static readonly Vector3 WindowPoint = new Vector3(100f, 200f, 0f);

        /// <summary>
        /// These are set in the constructor. xUnit creates a new instance for each test, so these
        /// references never carry over between tests.
        /// </summary>
        protected AppController App;
        protected WindowsController Windows;

        protected WindowsTest()
        {
            Preloader.Build();
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "menu", 20f), "start-up reaches the menu");
            StandIn.Step();
            App = AppController.GetInstance();
            Windows = App.WindowsController;
            Windows.SetWindowPoint(WindowPoint);
            // Start-up has its own tests; these count what the windows throw.
            StandIn.Exceptions.Clear();
        }

        protected T Open<T>(WindowType type) where T : BaseWindow
        {
            // The as cast gives null for a window of another class, which the NotNull then reports
            // as a failure.
            T window = Windows.ShowWindow(type) as T;
            Assert.NotNull(window);
            return window;
        }

        protected static void NoExceptions()
        {
            // Joining the list into the failure message shows every recorded exception's text
            // whenever the count is not zero.
            Assert.True(StandIn.Exceptions.Count == 0, string.Join("\n", StandIn.Exceptions));
        }
    }

    /// <summary>The window stack: show, hide the one below, close, shadow, scene change.</summary>
    public class WindowStack : WindowsTest
    {
        [Fact]
        public void ShowingStacksWindowsAndClosingUnstacksThem()
        {
            BaseWindow settings = Open<SettingsWindow>(WindowType.Settings);
            StandIn.Step();
            // One frame after opening, the window sits at the window point moved 50 back in z, and
            // the shadow is on.
            Assert.Equal(WindowPoint - new Vector3(0f, 0f, 50f), settings.transform.position);
            Assert.True(Windows.Shadow.activeSelf);

            BaseWindow language = Open<LangWindow>(WindowType.Language);
            StandIn.Step();
            // Opening a second window hides the one beneath it, but both still count toward
            // WindowsCount.
            Assert.False(settings.gameObject.activeSelf);
            Assert.True(language.gameObject.activeSelf);
            Assert.Equal(2, Windows.WindowsCount());
            Assert.True(Windows.HasActiveWindow(WindowType.Language));

            language.CloseButton.Click();
            StandIn.Step();
            // Unity's overloaded == treats a destroyed object as null, so this checks that the
            // close button destroyed the window.
            Assert.True(language == null);
            // Closing the top window makes the one below active again, and the shadow stays on
            // because settings is still open.
            Assert.True(settings.gameObject.activeSelf);
            Assert.True(Windows.Shadow.activeSelf);

            settings.Close();
            // Close needs more than one frame here. After 1f of run time the window is destroyed,
            // the count is zero, and the shadow is off with a tint alpha of 0.
            StandIn.Run(1f);
            Assert.True(settings == null);
            Assert.Equal(0, Windows.WindowsCount());
            Assert.False(Windows.Shadow.activeSelf);
            Assert.Equal(0f, Windows.Shadow.renderer.material.GetColor("_TintColor").a);
            NoExceptions();
        }

        [Fact]
        public void ShadowFadesInToItsStartAlpha()
        {
            Color start = Windows.Shadow.renderer.material.GetColor("_TintColor");
            Open<ExitWindow>(WindowType.ExitGame);
            // Right after opening the tint alpha is 0. After 1f it must equal the alpha read
            // before opening, so the fade ends at the material's original alpha, not at 1.
            Assert.Equal(0f, Windows.Shadow.renderer.material.GetColor("_TintColor").a);
            StandIn.Run(1f);
            Assert.Equal(start.a, Windows.Shadow.renderer.material.GetColor("_TintColor").a);
        }

        [Fact]
        public void SceneChangeDropsOpenWindows()
        {
            BaseWindow settings = Open<SettingsWindow>(WindowType.Settings);
            BaseWindow help = Open<BaseWindow>(WindowType.Help);
            // Today's gift is taken, so the map opens no window of its own on arrival.
            UserDataHolder.ConsumeEveryDayGift(UserDataHolder.GetEverdayGiftData());
            // Loading another scene with two windows open must leave no window counted, both
            // destroyed and the shadow off.
            App.LoadSceneAsync("map");
            Assert.True(StandIn.RunUntil(() => Application.loadedLevelName == "map", 5f));
            StandIn.Run(1f);
            Assert.Equal(0, Windows.WindowsCount());
            Assert.True(settings == null && help == null);
            Assert.False(Windows.Shadow.activeSelf);
            NoExceptions();
        }
    }

    /// <summary>Every window type the code opens: it opens, takes its caller's Init and runs frames.</summary>
    public class WindowOpening : WindowsTest
    {
        /// <summary>
        /// OpensAndRuns runs once for each type listed here. Types such as LooseLevel, Settings,
        /// Help and PaywallLevelStart have no case in InitAsCaller, so they run without any Init
        /// call.
        /// </summary>
        public static TheoryData<WindowType> OpenedByCode = new TheoryData<WindowType>
        {
            WindowType.LevelStart, WindowType.Info, WindowType.Bank, WindowType.BuyLives, WindowType.BuyBonus,
            WindowType.WinLevel, WindowType.LooseLevel, WindowType.LevelExit, WindowType.EndMoves,
            WindowType.EverydayGift, WindowType.OpenSeason, WindowType.SeasonDescription, WindowType.InviteFriends,
            WindowType.Quest, WindowType.Offers, WindowType.Auth, WindowType.Reward, WindowType.Champion,
            WindowType.BadSocialNetworkWindow, WindowType.Evaluation, WindowType.Mail, WindowType.Ad,
            WindowType.ExitGame, WindowType.CrossPromo, WindowType.Language, WindowType.Settings, WindowType.Help,
            WindowType.Error, WindowType.OpenBag, WindowType.SendPostcard, WindowType.EscapedBird,
            WindowType.TutorialWindow, WindowType.PaywallLevelStart,
        };

        [Theory]
        [MemberData(nameof(OpenedByCode))]
        public void OpensAndRuns(WindowType type)
        {
            // Open<BaseWindow> accepts any window class; the cast to the concrete class happens in
            // InitAsCaller.
            BaseWindow window = Open<BaseWindow>(type);
            InitAsCaller(window);
            // Half a second of frames lets the per-frame code run after Init, so anything it
            // throws is recorded and fails NoExceptions.
            StandIn.Run(0.5f);
            NoExceptions();
        }

        /// <summary>The Init each window's opener calls (the window's own arguments, as in the code).</summary>
        private static void InitAsCaller(BaseWindow window)
        {
            // The switch uses the type the window reports about itself, not the requested one. A
            // window of an unexpected class makes its cast throw InvalidCastException, which fails
            // that theory case.
            switch (window.GetWindowType())
            {
                case WindowType.LevelStart: ((LevelStartWindow)window).Init(); break;
                case WindowType.Info: ((InfoWindow)window).Init(LangElement.InfoWindowHeader, LangElement.NoConnectionWindowText); break;
                case WindowType.Bank: ((BankWindow)window).SetCallback(delegate { }); break;
                case WindowType.BuyLives: ((BuyLivesWindow)window).Init(false, BuyLivesReason.Map); break;
                case WindowType.BuyBonus: ((BuyBonusWindow)window).Init((int)BonusTypes.Mixer, delegate { }); break;
                case WindowType.WinLevel:
                    // This is a minimal win result with only levelWinData filled (IsWin, 2 stars,
                    // 5000 points); every other field keeps its default.
                    EndBattleResult result = new EndBattleResult();
                    result.levelWinData = new LevelEndData();
                    result.levelWinData.IsWin = true;
                    result.levelWinData.Stars = 2;
                    result.levelWinData.Points = 5000;
                    ((WinWindow)window).Init(result, delegate { });
                    break;
                case WindowType.LevelExit: ((LevelExitWindow)window).Init(delegate { }); break;
                case WindowType.EndMoves: ((EndMovesWindow)window).Init(LooseReason.Steps, null); break;
                case WindowType.EverydayGift: ((EverydayGiftWindow)window).Init(2); break;
                case WindowType.OpenSeason: ((ClosedSeasonWindow)window).Init(1, delegate { }); break;
                case WindowType.SeasonDescription: ((SeasonDescriptionWindow)window).Init(1); break;
                case WindowType.InviteFriends: ((SelectFriendsWindow)window).Init(SelectFriendsWindowType.SendInvite, false); break;
                case WindowType.Quest: ((QuestWindow)window).Init(delegate { }); break;
                case WindowType.Offers: ((OfferWindow)window).Init(OfferType.Novice, null); break;
                case WindowType.Auth: ((AuthWindow)window).Init(delegate { }); break;
                case WindowType.Reward: ((RewardWindow)window).Init(RewardTypes.Coins, 100); break;
                case WindowType.Champion: ((ChampionWindow)window).Init(null, delegate { }); break;
                case WindowType.Evaluation: ((EvaluationWindow)window).Init(delegate { }); break;
                case WindowType.Mail: ((MailWindow)window).Init(delegate { }); break;
                case WindowType.Ad: ((AdWindow)window).Init(delegate { }); break;
                case WindowType.ExitGame: ((ExitWindow)window).SetCallback(delegate { }); break;
                case WindowType.CrossPromo: ((CrossPromoWindow)window).SetCallback(delegate { }); break;
                case WindowType.Error: ((ErrorWindow)window).Init(ErrorWindow.ErrorWindowType.NoConnection); break;
                case WindowType.OpenBag: ((OpenBagWindow)window).Init(0, 0); break;
                case WindowType.EscapedBird: ((EscapedBirdWindow)window).SetCallback(delegate { }); break;
            }
        }
    }

    /// <summary>Window buttons fire their handlers.</summary>
    public class WindowButtons : WindowsTest
    {
        [Fact]
        public void SettingsMusicToggleSavesOptionsAndStopsAndStartsMusic()
        {
            // These preconditions rely on the start-up leaving music on and the title music
            // playing.
            Assert.True(UserDataHolder.Options.Music);
            Assert.True(App.TitleMusic.isPlaying);
            SettingsWindow settings = Open<SettingsWindow>(WindowType.Settings);
            StandIn.Step();

            // Each click flips the music option, saves it at once (read back through
            // PlayerPrefsSaver), and stops or starts the title music. The cross object is shown
            // only while music is off.
            settings.MusicButton.Click();
            Assert.False(UserDataHolder.Options.Music);
            Assert.False(PlayerPrefsSaver.ReadUserOptions().Music);
            Assert.False(App.TitleMusic.isPlaying);
            Assert.True(settings.MusicCrossObject.activeSelf);

            settings.MusicButton.Click();
            Assert.True(PlayerPrefsSaver.ReadUserOptions().Music);
            Assert.True(App.TitleMusic.isPlaying);
            Assert.False(settings.MusicCrossObject.activeSelf);

            // Sound is only checked in storage, where one click from the start state turns it off.
            settings.SoundButton.Click();
            Assert.False(PlayerPrefsSaver.ReadUserOptions().Sound);
            NoExceptions();
        }

        [Fact]
        public void SettingsLanguageButtonOpensLanguageWindowThatSwitchesAndSaves()
        {
            SettingsWindow settings = Open<SettingsWindow>(WindowType.Settings);
            StandIn.Step();
            settings.LangButton.Click();
            LangWindow language = UnityEngine.Object.FindObjectOfType<LangWindow>();
            StandIn.Step();

            // The target is whichever language is not current, so the click is always a real
            // change whatever earlier tests left behind.
            LangType other = LangManager.CurrentLanguage == LangType.RU ? LangType.EN : LangType.RU;
            (other == LangType.RU ? language.RuButton : language.EnButton).Click();
            StandIn.Step();
            Assert.Equal(other, LangManager.CurrentLanguage);
            Assert.Equal(other, PlayerPrefsSaver.ReadUserOptions().Language);
            // Picking a language must leave the settings window underneath active.
            Assert.True(settings.gameObject.activeSelf);
            NoExceptions();
        }

        [Fact]
        public void ExitWindowExitQuitsAndCancelCloses()
        {
            ExitWindow exit = Open<ExitWindow>(WindowType.ExitGame);
            StandIn.Step();
            // Cancel closes the window without a quit request; only the exit button in the second
            // window may set QuitRequested.
            exit.cancelButton.Click();
            StandIn.Step();
            Assert.False(StandIn.QuitRequested);
            Assert.Equal(0, Windows.WindowsCount());

            exit = Open<ExitWindow>(WindowType.ExitGame);
            StandIn.Step();
            exit.exitGameButton.Click();
            Assert.True(StandIn.QuitRequested);
            NoExceptions();
        }

        [Fact]
        public void ErrorWindowShowsTheTextOfItsType()
        {
            ErrorWindow error = Open<ErrorWindow>(WindowType.Error);
            error.Init(ErrorWindow.ErrorWindowType.NoConnection);
            StandIn.Step();
            Assert.Equal(LangManager.GetText(LangElement.NoConnectionWindowTitle), error.HeaderTextmesh.Text);
            Assert.Equal(LangManager.GetText(LangElement.NoConnectionWindowText), error.MessageTextMesh.Text);

            error.Init(ErrorWindow.ErrorWindowType.PaymentFailed);
            Assert.Equal(LangManager.GetText(LangElement.InfoWindowHeader), error.HeaderTextmesh.Text);
            Assert.Equal(LangManager.GetText(LangElement.PurchaseFailedMessage), error.MessageTextMesh.Text);
            Assert.NotEqual(string.Empty, error.MessageTextMesh.Text);

            error.OkButton.Click();
            StandIn.Step();
            Assert.True(error == null);
            NoExceptions();
        }

        [Fact]
        public void BuyLivesWithCoinsRefillsLivesAndShowsTheReward()
        {
            // Spending a life first brings lives below 5, so the refill can be seen. The assert
            // also requires at least 80 coins, the price checked below.
            UserDataHolder.StartBattle();
            int coins = UserDataHolder.GetCoins();
            Assert.True(coins >= 80 && UserDataHolder.GetLives() < 5);
            BuyLivesWindow buyLives = Open<BuyLivesWindow>(WindowType.BuyLives);
            buyLives.Init(false, BuyLivesReason.Map);
            StandIn.Step();

            // Buying with coins takes 80 coins, refills lives to 5, destroys this window and shows
            // a Reward window; for example, 100 coins leave 20.
            buyLives.BuyButton.Click();
            StandIn.Step();
            Assert.Equal(5, UserDataHolder.GetLives());
            Assert.Equal(coins - 80, UserDataHolder.GetCoins());
            Assert.True(buyLives == null);
            Assert.True(Windows.HasActiveWindow(WindowType.Reward));

            // No click is made, so after 3.5f the reward window must have closed by itself,
            // leaving no window counted.
            StandIn.Run(3.5f);
            Assert.Equal(0, Windows.WindowsCount());
            NoExceptions();
        }

        [Fact]
        public void BuyBonusWithoutEnoughCoinsOpensTheBank()
        {
            BuyBonusWindow buyBonus = Open<BuyBonusWindow>(WindowType.BuyBonus);
            buyBonus.Init((int)BonusTypes.Replacer, delegate { });
            StandIn.Step();
            // TextOffer1 reads 400 for the Replacer. Clicking BuyButton2 then hides this window
            // and opens the Bank above it.
            Assert.Equal("400", buyBonus.TextOffer1.Text);

            buyBonus.BuyButton2.Click();
            StandIn.Step();
            Assert.True(Windows.HasActiveWindow(WindowType.Bank));
            Assert.False(buyBonus.gameObject.activeSelf);
            NoExceptions();
        }

        [Fact]
        public void EvaluationLikeOfflineShowsTheNoConnectionError()
        {
            EvaluationWindow evaluation = Open<EvaluationWindow>(WindowType.Evaluation);
            StandIn.Step();
            // Reachability is offline only around the click, and finally restores it so a click
            // that throws cannot leave later steps offline.
            StandIn.Reachability = NetworkReachability.NotReachable;
            try
            {
                evaluation.LikeButton.Click();
            }
            finally
            {
                StandIn.Reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            }
            StandIn.Step();
            // The error opens above the evaluation window, which stays in the stack.
            Assert.True(Windows.HasActiveWindow(WindowType.Error));
            Assert.True(Windows.HasActiveWindow(WindowType.Evaluation));
            NoExceptions();
        }

        [Fact]
        public void MailWindowBuildsOnePanelPerMessageGroupFromItsPrefab()
        {
            MailWindow mail = Open<MailWindow>(WindowType.Mail);
            // Here Init gets a second argument of true, whereas InitAsCaller gives the Mail window
            // only the callback.
            mail.Init(delegate { }, true);
            StandIn.Step();
            MailWindowPanel[] panels = mail.GetComponentsInChildren<MailWindowPanel>();
            // Five panels are expected, one for each message group in the test mailbox.
            Assert.Equal(5, panels.Length);

            // The test mailbox accepts after 5 s; the accepted panel goes after its 2 s indication.
            panels[0].GetComponentInChildren<tk2dUIItem>().Click();
            // 8f covers the 5 s acceptance plus the 2 s indication, with 1 s to spare.
            StandIn.Run(8f);
            Assert.True(panels[0] == null);
            // Only the clicked panel is removed; the other four remain in the window.
            Assert.Equal(4, mail.GetComponentsInChildren<MailWindowPanel>().Length);
            NoExceptions();
        }
    }
}
