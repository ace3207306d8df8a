/*
 * Language tests drive LangManager both directly and through the menu and settings windows. They
 * then check the current language, the text or sprite on screen, and the language stored through
 * PlayerPrefsSaver. Several tests set the opposite language on LangManager before Preloader.Build,
 * so the start-up has to apply the saved language instead of keeping the one already set. The last
 * test reads the raw lang resource and checks that each LangElement has a row with two non-empty
 * tab-separated texts. It also checks that the placeholders callers format into are present in
 * both languages.
 */
using System;
using UnityEngine;
using Xunit;

/// <summary>
/// Texts (issue 3): the language table, the saved language at start, switching RU and EN from the
/// menu and from the language window, and formatted texts.
/// </summary>
public class TextsTests : GameTest
{
    [Fact]
    public void StartUpLoadsTheTableAndAppliesTheSavedLanguage()
    {
        // Loading first keeps every other stored option as it is, and only the language is
        // overwritten before saving.
        UserDataHolder.LoadOptions();
        UserDataHolder.Options.Language = LangType.RU;
        UserDataHolder.SaveOptions();
        // The language an earlier run in this process left behind.
        LangManager.ChangeLanguage(LangType.EN);

        Preloader.Build();
        // Only one frame is run, so the saved language must already be applied before any scene
        // change.
        StandIn.Step();

        Assert.Equal(LangType.RU, LangManager.CurrentLanguage);
        Assert.Equal("Загрузка...", LangManager.GetText(LangElement.LoadingLabel));
        Assert.Equal("ru", LangManager.GetCurrentLanguageISO());
    }

    [Fact]
    public void MenuLanguageButtonSwitchesTextsAndTheNextStartKeepsIt()
    {
        StartToMenu();
        MenuGUIController menu = UnityEngine.Object.FindObjectOfType<MenuGUIController>();
        TextMeshController label = menu.PlayAsGuestButton.GetComponentInChildren<TextMeshController>();
        // The target language is worked out from the current one, so the test does the same thing
        // whichever language earlier tests left behind.
        LangType other = LangManager.CurrentLanguage == LangType.RU ? LangType.EN : LangType.RU;
        // told stays at enum value 0 unless the listener runs. Because the listener reads
        // CurrentLanguage when the event fires, told equal to other shows the switch happened
        // before the event was raised.
        LangType told = 0;
        Action listener = delegate { told = LangManager.CurrentLanguage; };
        LangManager.OnLanguageChanged += listener;

        // The language button sets the animator's active bool, which is checked next. The second
        // button picks the other language and clears that bool again.
        menu.LanguageButton.Click();
        Assert.True(menu.LangAnimator.GetBool("active"));
        menu.UnactiveLanguageButton.Click();

        // The event is static, so unsubscribing before the asserts keeps this listener from
        // running during later tests.
        LangManager.OnLanguageChanged -= listener;
        Assert.Equal(other, LangManager.CurrentLanguage);
        Assert.Equal(other, told);
        Assert.Equal(other == LangType.RU ? "Играть как гость" : "Play as guest", label.Text);
        Assert.Equal(other == LangType.RU ? "logoRu" : "logoEn", menu.LogoSprite[0].SpriteName);
        Assert.False(menu.LangAnimator.GetBool("active"));
        Assert.Equal(other, PlayerPrefsSaver.ReadUserOptions().Language);

        // The next start reads the saved choice.
        StandIn.Reset();
        // Switching to the opposite of the chosen language before Build means only the saved
        // option can bring the chosen language back.
        LangManager.ChangeLanguage(other == LangType.RU ? LangType.EN : LangType.RU);
        Preloader.Build();
        StandIn.Step();
        Assert.Equal(other, LangManager.CurrentLanguage);
    }

    [Fact]
    public void LanguageWindowSwitchesTextsAndSavesTheChoice()
    {
        StartToMenu();
        // Forcing RU first makes the EN click a real change, so the event, the label and the
        // stored option all have something to show.
        LangManager.ChangeLanguage(LangType.RU);
        TextMeshController label = UnityEngine.Object.FindObjectOfType<MenuGUIController>().PlayAsGuestButton.GetComponentInChildren<TextMeshController>();
        WindowsController windows = AppController.GetInstance().WindowsController;
        SettingsWindow settings = windows.ShowWindow(WindowType.Settings) as SettingsWindow;
        LangType told = 0;
        Action listener = delegate { told = LangManager.CurrentLanguage; };
        LangManager.OnLanguageChanged += listener;

        settings.LangButton.Click();
        LangWindow langWindow = UnityEngine.Object.FindObjectOfType<LangWindow>();
        langWindow.EnButton.Click();

        LangManager.OnLanguageChanged -= listener;
        Assert.Equal(LangType.EN, LangManager.CurrentLanguage);
        Assert.Equal(LangType.EN, told);
        Assert.Equal("Play as guest", label.Text);
        Assert.Equal("Settings", LangManager.GetText(LangElement.SettingsWindowTitle));
        Assert.Equal(LangType.EN, PlayerPrefsSaver.ReadUserOptions().Language);
    }

    [Fact]
    public void LevelStartTitleIsFilledWithTheLevelNumber()
    {
        StartToMenu();
        LangManager.ChangeLanguage(LangType.EN);
        AppController app = AppController.GetInstance();
        // The LevelStart title is built from these two controller fields, in English because of
        // the switch above.
        app.currentSeason = 1;
        app.currentLevel = 4;

        BaseLevelWindow window = app.WindowsController.ShowWindow(WindowType.LevelStart) as BaseLevelWindow;
        // One frame lets the window fill in its title before it is read.
        StandIn.Step();

        Assert.Equal("Level 25", window.windowTitle.Text);
    }

    [Fact]
    public void EveryKeyHasRussianAndEnglishTextWithTheCallersPlaceholders()
    {
        // Keys in oneArgument must contain {0} and keys in twoArguments must contain {1}, in each
        // language.
        string[] oneArgument = { "LevelStartWindowTitle", "LooseWindowTitle", "WinWindowPositionLabel",
            "LevelStartWindowMiniTopPosition", "AuthWindowMessage2", "AdWindowMessage", "OfferWindowMessage2",
            "PostWinLevelTitle", "PostSeasonTitle", "EndMovesWindowLabel1", "EndMovesWindowLabel2",
            "SendPostcardWindowPriceLabel", "BuyLivesWindowOfferLabel1", "EscapedBirdWindowText", "OpenBagWindowText1" };
        string[] twoArguments = { "OfferWindowMessage3", "PostChampionTitle", "SelectFriendsWindowSelectedLabel" };
        string table = (Resources.Load("lang") as TextAsset).text;
        foreach (LangElement element in Enum.GetValues(typeof(LangElement)))
        {
            // Each enum name must start a line and be followed by a tab, a non-empty text, a tab,
            // a second non-empty text and a line end. A row missing either text fails, and so does
            // a last row with no trailing newline.
            Assert.Matches("(^|\n)" + element + "\t[^\t\r\n]+\t[^\t\r\n]+\r?\n", table);
        }
        foreach (LangType lang in new LangType[] { LangType.RU, LangType.EN })
        {
            LangManager.ChangeLanguage(lang);
            foreach (string name in oneArgument)
            {
                Assert.Contains("{0}", LangManager.GetText((LangElement)Enum.Parse(typeof(LangElement), name)));
            }
            foreach (string name in twoArguments)
            {
                Assert.Contains("{1}", LangManager.GetText((LangElement)Enum.Parse(typeof(LangElement), name)));
            }
            // Each of the eight CardPost texts must contain a literal backslash followed by n, not
            // a real line break, in both languages.
            for (int id = 1; id <= 8; id++)
            {
                Assert.Contains("\\n", LangManager.GetText((LangElement)Enum.Parse(typeof(LangElement), "CardPost" + id)));
            }
        }
    }

    private static void StartToMenu()
    {
        Preloader.Build();
        // The menu is matched by its literal scene name here, with a 10f limit.
        Assert.True(StandIn.RunUntil(delegate { return Application.loadedLevelName == "menu"; }, 10f));
    }
}
