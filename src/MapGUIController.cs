/*
 * Runs the season map screen. Start reads the player's opened season and level, picks the season
 * to show (a saved season wins over the opened one), labels the play buttons, refreshes the
 * background, gift bags and paywall button, and places the character marker. It then decides which
 * popups to open. Static flags set by PrepareMapController before the scene loads steer that
 * choice, and ResetMode clears them at the end of Start. OnEnable and OnDisable add and remove
 * every button and service handler in pairs, and OnDisable also stores the shown season. Update
 * polls the keys, rechecks the ad button about once a second and runs an inaction timer.
 */
using TextLocalization;
using UnityEngine;

public class MapGUIController : MonoBehaviour
{
    /// <summary>
    /// Seconds between ad button checks in Update. The frame that finds the timer at or past 1.0
    /// sets it back to 0 instead of adding, so the check runs about once a second.
    /// </summary>
    private const float COINS_BUTTON_REFRESH_TIME = 1.0f;

    /// <summary>
    /// Static, so a value set by PrepareMapController before the map scene loads is still there
    /// when the new controller's Start runs. -1 means unset, and ResetMode puts it back to -1.
    /// </summary>
    private static int nextLevelToOpen = -1;
    private static int nextSeasonToOpen = -1;

    /// <summary>
    /// Offer to show the next time the map opens its popups. ShowActionsWindows shows it once and
    /// then sets it back to None.
    /// </summary>
    public static TellaVio.OfferType PostLevelAction = TellaVio.OfferType.None;

    public GameObject ButtonPrefab;
    public tk2dSprite Background;
    public tk2dUIItem[] Buttons;
    /// <summary>
    /// Built in Start from Buttons at the same indices, so index i is always the button for level i
    /// of the shown season.
    /// </summary>
    private PlayButtonController[] _playButtons;
    public tk2dUIItem SeasonIncreaseButton;
    public tk2dUIItem SeasonDecreaseButton;
    public MapScrollController MapScrollController;

    // cheat
    public tk2dUIItem CheatButton;

    // Seafriends
    public tk2dUIItem SeafriendsButton;
    public tk2dUIItem ChestButton;
    public tk2dUIItem InviteButton;

    /// <summary>
    /// Season on screen. It differs from _openSeason and _openLevel, which hold the player's
    /// furthest opened progress and change only when progress is read again.
    /// </summary>
    private int _seasonIndex;
    private int _openLevel;
    private int _openSeason;
    private int _conches;
    private float _timer;
    public Transform WindowPoint;
    private int[] _conchesInSeason;
    public TextMesh ConchesText;
    public tk2dUIItem ExitButton;
    public tk2dUIItem ShopButton;
    public tk2dUIItem PostcardsButton;
    public tk2dUIItem BuyLivesWindow;


    public CharacterIndicator CharacterIndicator;

    public GameObject DummyAvatar;
    public SpriteRenderer UserAvatar;

    /// <summary>
    /// Set by PrepareMapController when a new level was reached, so MoveCharacter animates the
    /// marker instead of snapping it.
    /// </summary>
    private static bool isNeedMoveCharacter;
    /// <summary>
    /// Set by PrepareMapController in next mode when the next season is not locked, so the start
    /// window of the next level opens on arrival.
    /// </summary>
    private static bool isNeedOpenNextWindow;
    /// <summary>
    /// Copied from the next level's locked-season flag, so the open-season flow runs on arrival.
    /// </summary>
    private static bool showPaywallWindow;

    /// <summary>
    /// When true, the Start path also tries the cross promo banner. ResetMode clears it.
    /// </summary>
    public static bool FromStart = false;

    // tutorial
    public MapTutorialsController TutorialController;

    public Animator SettingsAnimator;
    public SettingsPanelController SettingsPanel;

    private AvatarLoader _loader;

    //to avoid unecessary loads
    private bool _avatarLoaded = false;

    /// <summary>
    /// Static and cleared by ResetMode, so only the first map load in a process prepares the
    /// first-launch offers in ShowActionsWindows.
    /// </summary>
    private static bool firstLaunch = true;
    private PaymentController _paymentController;

    public TextMeshController ChestPriceTextMesh;

    //daily quests
    public tk2dUIItem ViralQuestButton;

    public MapMailButton MailButton;
    public tk2dUIItem FreeCoinsButton;
    public GameObject FreeCoinsButtonDisabled;
    /// <summary>
    /// Frame time added up by Update toward COINS_BUTTON_REFRESH_TIME.
    /// </summary>
    private float _freeCoinsButtonTimer = 0;
    /// <summary>
    /// Seconds without a held mouse button, counted by CountInactionUpdate and compared with
    /// Constants.MAP_INACTION_TIME.
    /// </summary>
    private float _inactionTimer = 0;
    private bool _inactionTimerStarted = false;
    /// <summary>
    /// Lets the cross promo banner show at most once for each controller instance, even though
    /// several paths call ShowCrossPromoWindow.
    /// </summary>
    private bool isCrossPromoWindowShowed = false;

    public GiftsBagController[] GiftsBags;

    [SerializeField]
    private PlayPaywallButtonController _payWallButton;

    CrossPromo crossPromoLoader;

    private SocialWorker _socialWorker;
    private WindowsController _windowsController;


    [SerializeField]
    private ComingSoonControlls _comingSoonControlls;

    /// <summary>
    /// The order of steps matters. _playButtons must exist before SetCurrentSeason,
    /// RecalculateMapPosition and MoveCharacter index it, and MoveCharacter must read the static
    /// flags before ResetMode clears them.
    /// </summary>
    private void Start()
    {

        // Popups opened from the map appear at WindowPoint.
        _windowsController = AppController.GetInstance().WindowsController;
        _windowsController.SetWindowPoint(WindowPoint.transform.position);

        var data = UserDataHolder.GetOpenedLevel();

        // Found by object name, so the scene must hold an object named CrossPromoLoader with a
        // CrossPromo component, or this line throws.
        crossPromoLoader = GameObject.Find("CrossPromoLoader").GetComponent<CrossPromo>();

        _openLevel = data.OpenedLevel;
        _openSeason = data.OpenedSeason;

        bool isTutorialMode = false;

        // A negative saved season means none was stored. PrepareMapController and
        // OnOpenSeasonWindowClose set -1 so the map opens on the opened season.
        if (UserDataHolder.PreviousSeason < 0)
        {
            _seasonIndex = _openSeason;
        }
        else
        {
            _seasonIndex = UserDataHolder.PreviousSeason;
        }

        foreach (var giftsBag in GiftsBags)
        {
            giftsBag.Init();
        }

        //button numbers
        _playButtons = new PlayButtonController[Buttons.Length];
        for (int i = 0; i < Buttons.Length; i++)
        {
            _playButtons[i] = Buttons[i].GetComponent<PlayButtonController>();
            // Each button learns its season and index first, and then compares them with the
            // opened progress to decide whether it is playable.
            _playButtons[i].SetLevelNumber(_seasonIndex, i);
            _playButtons[i].SetLevelActive(_openSeason, _openLevel);
        }

        //season buttons

        if (_seasonIndex == 0)
        {
            // The left arrow is hidden on the first season. RefreshButtonsGraphics repeats this
            // rule on every season change.
            if (SeasonDecreaseButton != null)
            {
                SeasonDecreaseButton.gameObject.SetActive(false);
            }
        }
        else
        {
            if (SeasonDecreaseButton != null)
            {
                SeasonDecreaseButton.gameObject.SetActive(true);
            }
        }

        // Resets the level type so a level started from the map is Normal. OnPaywallButtonPressed
        // switches it to PayWall.
        AppController.GetInstance().currentLevelVersion = LevelType.Normal;

        // Lives are recalculated before anything here reads them, such as the play button's lives
        // check.
        UserDataHolder.CalculateLives();
        MailButton.RefreshState();
        RefreshQuestButton();
        RefreshConchesText();
        RefreshBackgroundGraphics();
        RefreshButtonsGraphics();

        // LastPlayedSeason is used once and then set back to -1, so the next map load falls back
        // to the saved or opened season and its scroll position. A saved season wins over it.
        if (UserDataHolder.LastPlayedSeason >= 0)
        {
            // For example, with no saved season and LastPlayedSeason 2 the map shows season 2;
            // with a saved season 1 it shows _seasonIndex, which already holds 1. This branch does
            // not recenter the scroll.
            SetCurrentSeason(UserDataHolder.PreviousSeason < 0 ? UserDataHolder.LastPlayedSeason : _seasonIndex);
            UserDataHolder.LastPlayedSeason = -1;
        }
        else
        {
            SetCurrentSeason(_seasonIndex);
            // Centers the scroll on the opened level's button, or on the paywall button when the
            // opened level is past the last button.
            RecalculateMapPosition(_openLevel);
        }

        LoadUserAvatar();

        StartSync();

        // Reads isNeedMoveCharacter, isNeedOpenNextWindow and showPaywallWindow, which ResetMode
        // clears on the next line.
        MoveCharacter(isTutorialMode);


        ResetMode();

        SendMapStartAnalytics();

        AdHelper.TryInitAfterStart();

        // Sets the ad button's first state at once instead of waiting a second for Update, and
        // starts the inaction timer.
        CalcualteFreeCoinButtonVisibillity();
        ResetInaction();
    }

    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    private void SendMapStartAnalytics()
    {
        AppController.GetInstance().AnalyticsSender.FReplayReason = FieldReplayReason.FromMap;
    }

    /// <summary>
    /// With no move requested, the marker snaps into place. It then opens the next level's window,
    /// or it chains the open-season window, the cross promo banner, the daily gift and the offers,
    /// with offers only when no daily gift was shown. With a move requested, the marker animates
    /// from the previous level. The level window then opens in the callback for
    /// Buttons[_openLevel], and otherwise offers show at once.
    /// </summary>
    private void MoveCharacter(bool isTutorialMode)
    {
        if (!isNeedMoveCharacter)
        {
            MoveCharacterNowImpl();

            if (isNeedOpenNextWindow)
            {
                CheckAndOpenLevelWindow(Buttons[nextLevelToOpen]);
            }
            else
            {
                if (showPaywallWindow)
                {
                    ShowOpenSeasonWindow();
                }

                if (FromStart)
                {
                    ShowCrossPromoWindow();
                }

                if (!ShowEveryDayGiftWindow())
                {
                    //stars, chests 
                    ShowActionsWindows();
                }
            }
        }
        else
        {

            if (isNeedOpenNextWindow)
            {
                // The callback runs when the indicator finishes moving, or right away when
                // MoveCharacterImpl has nothing to animate.
                MoveCharacterImpl(delegate ()
				{
                    CheckAndOpenLevelWindow(Buttons[_openLevel]);
                });
            }
            else
            {
                MoveCharacterImpl();

                ShowActionsWindows();

            }
        }
    }

    private void FindPaymentContoller()
    {
        if (_paymentController == null)
        {
            _paymentController = AppController.GetInstance().PaymentController;
        }
    }

    /// <summary>
    /// Each subscription here has a matching removal in OnDisable. _payWallButton,
    /// _comingSoonControlls, MailButton and Buttons are used without a null check, so they must be
    /// assigned.
    /// </summary>
    void OnEnable()
    {
        FindPaymentContoller();
        FindSocialWorker();

        if (SeasonIncreaseButton != null)
        {
            SeasonIncreaseButton.OnClickUIItem += IncreaseSeason;
        }

        if (SeasonDecreaseButton != null)
        {
            SeasonDecreaseButton.OnClickUIItem += DecreaseSeason;
        }

        if (MapScrollController != null)
        {
            MapScrollController.OnIncreaseSeason += OnMapScrollIncreaseSeason;
            MapScrollController.OnDecreaseSeason += OnMapScrollDecreaseSeason;
        }

        if (ChestButton != null)
        {
            ChestButton.OnClickUIItem += ChestButton_OnClickUIItem;
        }

        if (InviteButton != null)
        {
            InviteButton.OnClickUIItem += InviteButton_OnClickUIItem;
        }


        if (ExitButton != null)
        {
            ExitButton.OnClickUIItem += OnExitButtonPressed;
        }

        // Every play button shares one handler. OpenLevelStartWindow finds the level from the
        // clicked item's PlayButtonController.
        foreach (var button in Buttons)
        {
            if (button != null)
            {
                button.OnClickUIItem += OnPlayButtonPressed;
            }
        }

        if (CheatButton != null)
        {
            CheatButton.OnClickUIItem += OnCheatButtonPressed;
        }

        if (ShopButton != null)
        {
            ShopButton.OnClickUIItem += OnShopButtonPressed;
        }

        if (PostcardsButton != null)
        {
            PostcardsButton.OnClickUIItem += OnPostcardsButtonPressed;
        }

        // Returning from pause reopens the pending popups and restarts sync and ads, see
        // OnApplicationUnpause.
        AppController.GetInstance().OnApplicationUnpause += OnApplicationUnpause;


        if (SeafriendsButton != null)
        {
            SeafriendsButton.OnClickUIItem += OnSeafriendsButtonPressed;
        }

        if (BuyLivesWindow != null)
        {
            BuyLivesWindow.OnClickUIItem += OnLivesButtonPressed;
        }

        FindAvatarLoader();

        // After a sync the opened level and season are read again, so progress from the server
        // shows on the map.
        AppController.GetInstance().SocialWorker.OnServerSyncFinished += OnServerSyncFinished;

        if (ViralQuestButton != null)
        {
            ViralQuestButton.OnClickUIItem += OnVrialQuestButtonPressed;
        }

        if (MailButton != null)
        {
            MailButton.OnButtonPressed += MailButton_OnButtonPressed;
        }

        if (FreeCoinsButton != null)
        {
            FreeCoinsButton.OnClickUIItem += FreeCoinsButton_OnClickUIItem;
        }

        // AdHelper's event is static, so the removal in OnDisable keeps a destroyed map from
        // getting reward callbacks.
        AdHelper.OnRewardToken += OnRewardToken;

        _payWallButton.OnButtonPressed += OnPaywallButtonPressed;

        _comingSoonControlls.OnButtonPressed += OnComingSoonButtonPressed;

    }

    /// <summary>
    /// Mirrors OnEnable so that no handler points at this controller once the map is inactive.
    /// </summary>
    void OnDisable()
    {
        FindPaymentContoller();
     

        if (SeasonIncreaseButton != null)
        {
            SeasonIncreaseButton.OnClickUIItem -= IncreaseSeason;
        }

        if (SeasonDecreaseButton != null)
        {
            SeasonDecreaseButton.OnClickUIItem -= DecreaseSeason;
        }

        if (MapScrollController != null)
        {
            MapScrollController.OnIncreaseSeason -= OnMapScrollIncreaseSeason;
            MapScrollController.OnDecreaseSeason -= OnMapScrollDecreaseSeason;
        }

        if (ChestButton != null)
        {
            ChestButton.OnClickUIItem -= ChestButton_OnClickUIItem;
        }

        if (InviteButton != null)
        {
            InviteButton.OnClickUIItem -= InviteButton_OnClickUIItem;
        }


        if (ExitButton != null)
        {
            ExitButton.OnClickUIItem -= OnExitButtonPressed;
        }

        foreach (var button in Buttons)
        {
            if (button != null)
            {
                button.OnClickUIItem -= OnPlayButtonPressed;
            }
        }

        if (CheatButton != null)
        {
            CheatButton.OnClickUIItem -= OnCheatButtonPressed;
        }

        if (ShopButton != null)
        {
            ShopButton.OnClickUIItem -= OnShopButtonPressed;
        }

        if (PostcardsButton != null)
        {
            PostcardsButton.OnClickUIItem -= OnPostcardsButtonPressed;
        }

        // Saves the shown season so the next Start opens on it, unless PrepareMapController or an
        // unlock clears it first.
        UserDataHolder.PreviousSeason = _seasonIndex;
        AppController.GetInstance().OnApplicationUnpause -= OnApplicationUnpause;


        if (SeafriendsButton != null)
        {
            SeafriendsButton.OnClickUIItem -= OnSeafriendsButtonPressed;
        }

        if (BuyLivesWindow != null)
        {
            BuyLivesWindow.OnClickUIItem -= OnLivesButtonPressed;
        }

        FindAvatarLoader();

        AppController.GetInstance().SocialWorker.OnServerSyncFinished -= OnServerSyncFinished;

        if (ViralQuestButton != null)
        {
            ViralQuestButton.OnClickUIItem -= OnVrialQuestButtonPressed;
        }

        if (MailButton != null)
        {
            MailButton.OnButtonPressed -= MailButton_OnButtonPressed;
        }

        if (FreeCoinsButton != null)
        {
            FreeCoinsButton.OnClickUIItem -= FreeCoinsButton_OnClickUIItem;
        }

        AdHelper.OnRewardToken -= OnRewardToken;

        _payWallButton.OnButtonPressed -= OnPaywallButtonPressed;

        _comingSoonControlls.OnButtonPressed -= OnComingSoonButtonPressed;
    }

    /// <summary>
    /// Acts only when the shown season is below MAX_SEASON_COUNT and level 19 of that season is
    /// passed. If the season is not opened, a free paywall attempt starts the paywall level;
    /// otherwise the OpenSeason purchase window opens with OnOpenSeasonWindowClose as its callback.
    /// If the season is already opened, the scroll moves to the next season.
    /// </summary>
    private void OnPaywallButtonPressed()
    {
        // проверяем, открыт ли сезон

        if (_seasonIndex < Constants.MAX_SEASON_COUNT && UserDataHolder.IsLevelPassed(_seasonIndex, 19))
        {
            if (!UserDataHolder.IsSeasonOpened(_seasonIndex))
            {
                int paywallAttempt = 0;
                if (UserDataHolder.IsPaywallAttemptAvaliable(_seasonIndex, ref paywallAttempt))
                {
                    // The current season and the PayWall type must be set before the window opens,
                    // because the level it starts reads them from AppController.
                    AppController.GetInstance().currentSeason = _seasonIndex;
                    AppController.GetInstance().currentLevelVersion = LevelType.PayWall;
                    _windowsController.ShowWindow(WindowType.PaywallLevelStart);
                }
                else
                {
                    var window = _windowsController.ShowWindow(WindowType.OpenSeason) as ClosedSeasonWindow;
                    window.Init(_seasonIndex, OnOpenSeasonWindowClose);
                }
            }
            else
            {
                MapScrollController.ForceIncreaseSeason();
            }
        }
    }

    private void ChestButton_OnClickUIItem(tk2dUIItem obj)
    {
        AppController.GetInstance().PaymentController.PurchaseItem(PurchaseType.Action3);
    }

    private void InviteButton_OnClickUIItem(tk2dUIItem obj)
    {
        _socialWorker.ShowInviteFriendsWindow(null);
    }

    private void OnLivesButtonPressed(tk2dUIItem obj)
    {
        var windowsController = AppController.GetInstance().WindowsController;

        var window = windowsController.ShowWindow(WindowType.BuyLives) as BuyLivesWindow;
        window.Init(true, BuyLivesReason.Store);
    }

    private void OnExitButtonPressed(tk2dUIItem obj)
    {
        Escape();
    }

    private void OnPostcardsButtonPressed(tk2dUIItem obj)
    {
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.SendPostcard);
    }


    /// <summary>
    /// The conch count grows by CONCHES_TO_BOUNS per bonus level. Level 0 needs 1 ×
    /// CONCHES_TO_BOUNS and level 2 needs 3 × CONCHES_TO_BOUNS.
    /// </summary>
    private int GetConchesForBonusLevel(int levelId)
    {
        return (levelId + 1) * Constants.CONCHES_TO_BOUNS;
    }

    /// <summary>
    /// Reloads the map scene, which runs Start again and reads progress anew.
    /// </summary>
    private void OnCheatButtonPressed(tk2dUIItem obj)
    {
        AppController.GetInstance().LoadSceneAsync("map");
    }

    private void OnPlayButtonPressed(tk2dUIItem obj)
    {
        TutorialController.OnCheckpointSelected();

        // Sent only when the lives store opens in place of the level.
        if (UserDataHolder.GetLives() <= 0)
        {
            SendBuyLivesOnPlayButtonAnalytics();
        }

        OpenLevelStartWindow(obj);
    }

    /// <summary>
    /// Counts a view of the lives store reached from a map play button.
    /// </summary>
    private void SendBuyLivesOnPlayButtonAnalytics()
    {
        var appController = AppController.GetInstance();

        AnalyticsEvent e = new AnalyticsEvent();
        e.event_id = "5.3";
        e.event_name = "view attempt store";
        e.event_category = "screen view";
        e.event_label = "block start from map";
        e.screen = "attempt store";
        // LIVE_RESTORE_TIME minus UserDataHolder.GetTimer(), cast to int, which drops the
        // fraction. For example, 1800 − 600.4 gives 1199.
        e.value2 = (int)(Constants.LIVE_RESTORE_TIME - UserDataHolder.GetTimer());

        appController.AnalyticsSender.SendEvent(e);
    }

    public int GetCurrentSeason()
    {
        return _seasonIndex;
    }

    /// <summary>
    /// Index MAX_SEASON_COUNT is one past the last season. The scroll controller is told with false
    /// and the shown season does not change. Any other index reports true, makes the season
    /// current, refreshes conches, background and buttons, and snaps the marker. The scroll
    /// position is not recentered.
    /// </summary>
    protected void SetCurrentSeason(int index)
    {
        if (index == Constants.MAX_SEASON_COUNT)
        {
            MapScrollController.ReportNextSeasonNotReady(false);
            return;
        }

        MapScrollController.ReportNextSeasonNotReady(true);

        _seasonIndex = index;
        RefreshConchesText();
        RefreshBackgroundGraphics();

        RefreshButtonsGraphics();

        MoveCharacterNowImpl();
    }

    public void IncreaseSeason(tk2dUIItem obj)
    {
        // The check lets the index reach MAX_SEASON_COUNT. With a maximum of 5, season 4 calls
        // SetCurrentSeason(5), which reports the season as not ready and stays on 4.
        if (_seasonIndex < Constants.MAX_SEASON_COUNT)
        {
            SetCurrentSeason(_seasonIndex + 1);
        }
    }

    public void DecreaseSeason(tk2dUIItem obj)
    {
        if (_seasonIndex > 0)
        {
            SetCurrentSeason(_seasonIndex - 1);
        }
    }

    /// <summary>
    /// The scroll handlers pass null, because IncreaseSeason and DecreaseSeason never read the
    /// clicked item.
    /// </summary>
    private void OnMapScrollIncreaseSeason()
    {
        IncreaseSeason(null);
    }

    private void OnMapScrollDecreaseSeason()
    {
        DecreaseSeason(null);
    }

    private void OnShopButtonPressed(tk2dUIItem obj)
    {
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.BuyBonus);
    }

    private void RefreshBackgroundGraphics()
    {
        if (Background != null)
        {
            // The resource name uses the season number counted from 1, so season 0 loads the
            // collection named with 1.
            string location = "XMassMapBackground" + (_seasonIndex + 1).ToString();
            tk2dSpriteCollectionData collection = tk2dSystem.LoadResourceByName<tk2dSpriteCollectionData>(location);
            if (collection != null)
            {
                Background.SetSprite(collection, 0);
            }
            // Runs after the sprite swap, so the previous season's collection can be freed once
            // nothing refers to it.
            Resources.UnloadUnusedAssets();
        }
    }

    /// <summary>
    /// Animates only on the player's opened season when the opened level is above 0. The marker
    /// jumps to the previous level's button and then moves to the opened level, or to the paywall
    /// button when it is past the last button. For example, _openLevel 5 starts at button 4 and
    /// ends at button 5. In every other case the callback runs at once, so a waiting level window
    /// still opens.
    /// </summary>
    private void MoveCharacterImpl(System.Action callback = null)
    {
        bool movedNow = false;

        if (_openSeason == _seasonIndex)
        {
            CharacterIndicator.gameObject.SetActive(true);
            var level = _openLevel;

            RecalculateMapPosition(_openLevel);

            var prevLevel = level - 1;

            if (prevLevel >= 0)
            {
                CharacterIndicator.transform.position = _playButtons[prevLevel].transform.position;

                if (level < _playButtons.Length)
                {
                    CharacterIndicator.StartMove(_playButtons[level].transform.localPosition, callback);
                }
                else
                {
                    CharacterIndicator.StartMove(_payWallButton.transform.localPosition, callback);
                }
                movedNow = true;
            }
        }

        if (!movedNow && callback != null)
        {
            callback();
        }
    }

    /// <summary>
    /// Places the marker at once with no animation. It is hidden on any season other than the
    /// opened one.
    /// </summary>
    private void MoveCharacterNowImpl()
    {
        if (_openSeason == _seasonIndex)
        {
            if (_openLevel < _playButtons.Length)
            {
                CharacterIndicator.gameObject.SetActive(true);

                // A marker that is still moving is left alone, so a running animation is not cut
                // short.
                if (!CharacterIndicator.GetMovingState())
                {
                    CharacterIndicator.transform.position = _playButtons[_openLevel].transform.position;
                }
            }
            else
            {
                // Past the last button the marker is hidden on season index 4 once it is opened.
                // Otherwise it is shown, and it sits on the paywall button while the season is not
                // opened.
                if (_seasonIndex == 4 && UserDataHolder.IsSeasonOpened(_seasonIndex))
                {
                    CharacterIndicator.gameObject.SetActive(false);
                }
                else
                {
                    CharacterIndicator.gameObject.SetActive(true);

                    if (!UserDataHolder.IsSeasonOpened(_seasonIndex))
                    {
                        CharacterIndicator.transform.position = _payWallButton.transform.position;
                    }
                }
            }
        }
        else
        {
            CharacterIndicator.gameObject.SetActive(false);
        }
    }

    private void RefreshButtonsGraphics()
    {
        if (_seasonIndex == 0)
        {
            if (SeasonDecreaseButton != null)
            {
                SeasonDecreaseButton.gameObject.SetActive(false);
            }
        }
        else
        {
            if (SeasonDecreaseButton != null)
            {
                SeasonDecreaseButton.gameObject.SetActive(true);
            }
        }
        // Every button takes the shown season's numbering again and compares it with the opened
        // progress, so moving between seasons changes which levels are playable.
        for (int i = 0; i < _playButtons.Length; i++)
        {
            _playButtons[i].SetLevelNumber(_seasonIndex, i);
            _playButtons[i].SetLevelActive(_openSeason, _openLevel);
        }

        RefreshGiftsBags();
        _payWallButton.SetSeason(_seasonIndex);
    }

    /// <summary>
    /// Each gift bag gets the shown season and that season's star total. Empty slots in GiftsBags
    /// are skipped.
    /// </summary>
    private void RefreshGiftsBags()
    {
        int currentStars = UserDataHolder.GetStarsForSeason(_seasonIndex);

        for (int i = 0; i < GiftsBags.Length; i++)
        {
            if (GiftsBags[i] != null)
            {
                GiftsBags[i].SetCurrentStars(_seasonIndex, currentStars);
            }
        }
    }

    private void RefreshConchesText()
    {
        if (ConchesText != null)
            ConchesText.text = _conches.ToString();
    }
    /// <summary>
    /// Keys and the mouse are polled every frame. Holding any button 0 input restarts the inaction
    /// count.
    /// </summary>
    private void Update()
    {
        if (UnityEngine.Input.GetKeyDown(KeyCode.Escape))
        {
            Escape();
        }

        // Debug.Break pauses the player in the Unity editor.
        if (Input.GetKeyDown(KeyCode.Pause))
        {
            Debug.Break();
        }

        if (_freeCoinsButtonTimer < COINS_BUTTON_REFRESH_TIME)
        {
            _freeCoinsButtonTimer += Time.deltaTime;
        }
        else
        {
            _freeCoinsButtonTimer = 0;
            CalcualteFreeCoinButtonVisibillity();
        }

        if (Input.GetMouseButton(0))
            ResetInaction();

        CountInactionUpdate();
    }

    /// <summary>
    /// The hardware back key and the exit button leave for the menu only when no window is open, so
    /// with a popup on screen they do nothing here.
    /// </summary>
    private void Escape()
    {
        if (AppController.GetInstance().WindowsController.WindowsCount() == 0)
        {
            AppController.GetInstance().LoadSceneAsync("menu");
        }
    }

    /// <summary>
    /// Inactive buttons do nothing. With lives left, a passed level opens the start window and an
    /// unpassed level starts the battle at once. With no lives, the lives store opens instead.
    /// </summary>
    private void OpenLevelStartWindow(tk2dUIItem button)
    {
        PlayButtonController playController = button.GetComponent<PlayButtonController>();
        if (playController.GetActiveState())
        {
            var appController = AppController.GetInstance();
            if (UserDataHolder.GetLives() > 0)
            {
                appController.currentLevel = playController.GetLevelNumber();
                appController.currentSeason = playController.GetSeasonNumber();
                appController.currentLevelVersion = LevelType.Normal;

                // A level already passed in this season counts as a replay and shows the start
                // window before it plays.
                bool isLowerLevel = UserDataHolder.IsLevelPassed(appController.currentSeason, appController.currentLevel);

                if (isLowerLevel)
                {
                    var window = appController.WindowsController.ShowWindow(WindowType.LevelStart) as LevelStartWindow;
                    window.Init();
                }
                else
                {
                    appController.StartBattle();
                }
            }
            else
            {
                var window = appController.WindowsController.ShowWindow(WindowType.BuyLives) as BuyLivesWindow;

                if (window != null)
                {
                    window.Init(false, BuyLivesReason.Map);
                }
            }
        }
    }

    private void OnInviteFriendsWindowClosed(bool invitePressed)
    {
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.LevelStart);
    }

    /// <summary>
    /// Static and called before the map scene loads, so it only writes UserDataHolder and static
    /// flags for Start to read. For example, isNewLevel clears the saved season and asks for an
    /// animated move. Next mode with the next season unlocked queues the next level's window and
    /// saves the next season, so the map opens there.
    /// </summary>
    public static void PrepareMapController(bool isNewLevel, bool isNewSeason, bool isNextMode)
    {
        Debug.Log("prepare map controller: " + isNewLevel + " " + isNewSeason);

        var nextLevel = UserDataHolder.GetNextLevel(AppController.GetInstance().currentSeason, AppController.GetInstance().currentLevel);

        if (isNewSeason)
        {
            UserDataHolder.PreviousSeason = -1;
            UserDataHolder.PreviousMapPosition = Vector3.zero;
        }

        if (isNewLevel)
        {
            UserDataHolder.PreviousSeason = -1;
            UserDataHolder.PreviousMapPosition = Vector3.zero;
            isNeedMoveCharacter = true;
        }

        // Stored even when isNextMode is false, so a locked next season still brings up the
        // open-season flow on arrival.
        showPaywallWindow = nextLevel.IsNextSeasonLocked;
        nextSeasonToOpen = nextLevel.NextSeason;

        if (isNextMode && !showPaywallWindow)
        {
            isNeedOpenNextWindow = true;
            nextLevelToOpen = nextLevel.NextLevel;

            UserDataHolder.PreviousSeason = nextSeasonToOpen;
            UserDataHolder.PreviousMapPosition = Vector3.zero;
        }
    }

    /// <summary>
    /// Puts every flag back to its plain entry state, so a later map load without
    /// PrepareMapController neither animates nor opens windows.
    /// </summary>
    private static void ResetMode()
    {
        isNeedMoveCharacter = false;
        isNeedOpenNextWindow = false;
        nextLevelToOpen = -1;
        nextSeasonToOpen = -1;
        showPaywallWindow = false;
        FromStart = false;

        // Once cleared it stays false for the rest of the process, because nothing shown sets it
        // back to true.
        firstLaunch = false;
    }

    /// <summary>
    /// A negative value means no gift is due. The value is passed to the window, and the return
    /// tells callers whether a gift was shown.
    /// </summary>
    private bool ShowEveryDayGiftWindow()
    {
        var data = UserDataHolder.GetEverdayGiftData();

        if (data >= 0)
        {
            var window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.EverydayGift) as EverydayGiftWindow;
            window.Init(data);
        }

        return data >= 0;
    }

    private bool ShowActionsWindows()
    {
        var actions = AppController.GetInstance().ActionsController;

        // On the first map load the three offer types are prepared and ReleaseAction chooses which
        // one to show, possibly None.
        if (firstLaunch)
        {
            actions.PrepareAction(TellaVio.OfferType.Novice);
            actions.PrepareAction(TellaVio.OfferType.HalfPrice);
            actions.PrepareAction(TellaVio.OfferType.Double);
            PostLevelAction = actions.ReleaseAction();
        }

        // Action / Offer
        if (PostLevelAction != TellaVio.OfferType.None)
        {
            var windowsController = AppController.GetInstance().WindowsController;

            if (PostLevelAction != TellaVio.OfferType.None)
            {
                actions.ConusmeShowAction();
                // The show is recorded before the window opens, and the offer is cleared so it
                // appears only once.
                var window = windowsController.ShowWindow(WindowType.Offers) as OfferWindow;
                window.Init(PostLevelAction);
                PostLevelAction = TellaVio.OfferType.None;
                return true;
            }
            return false;
        }

        return false;
    }

    /// <summary>
    /// The banner is requested only when this instance has not shown it yet and the cross promo
    /// value is not negative. It returns true only on the call that requests it.
    /// </summary>
    private bool ShowCrossPromoWindow()
    {
        if (!isCrossPromoWindowShowed)
        {
            var data = UserDataHolder.GetCrossPromoData();
            if (data >= 0)
            {
                isCrossPromoWindowShowed = true;
                crossPromoLoader.ShowCachedBanner(SendCrossPromoData);
            }
            return data >= 0;
        }
        return false;
    }

    /// <summary>
    /// The category changes to open app when the play button in the banner was pressed. The label
    /// gets a platform suffix only on Android and iOS.
    /// </summary>
    private void SendCrossPromoData(bool clickPlay, string ProjectSlug)
    {
        var appController = AppController.GetInstance();

        AnalyticsEvent e = new AnalyticsEvent();
        e.event_name = "app cross promo";
        e.event_category = "screen view";
        if (clickPlay)
        {
            e.event_category = "open app";
        }
        e.event_label = "FunnyFarm-";
        if (Application.platform == RuntimePlatform.Android)
        {
            e.event_label += "Android";
        }
        else if (Application.platform == RuntimePlatform.IPhonePlayer)
        {
            e.event_label += "iOS";
        }

        e.screen = "app cross promo";

        appController.AnalyticsSender.SendEvent(e);
    }

    /// <summary>
    /// Targets the season after the opened one. Past MAX_SEASON_COUNT, or when it is already
    /// opened, only a log line is written. Otherwise it goes through the same flow as the paywall
    /// button, which checks the shown season.
    /// </summary>
    private void ShowOpenSeasonWindow()
    {
        int newSeasonIndex = _openSeason + 1;

        if (newSeasonIndex < Constants.MAX_SEASON_COUNT)
        {
            if (UserDataHolder.IsSeasonOpened(newSeasonIndex) == false)
            {
                OnPaywallButtonPressed();
            }
            else
            {
                Debug.LogError("Season is already opened!!");
            }
        }
        else
        {
            Debug.Log("this is last season!");
        }
    }

    /// <summary>
    /// The open-season flow replaces the level window when the next season is locked. The cross
    /// promo and daily gift checks run after either one.
    /// </summary>
    private void CheckAndOpenLevelWindow(tk2dUIItem button)
    {
        if (showPaywallWindow == true)
        {
            ShowOpenSeasonWindow();
        }
        else
        {
            OpenLevelStartWindow(button);
        }

        ShowCrossPromoWindow();
        ShowEveryDayGiftWindow();
    }

    private void OnApplicationUnpause()
    {
        // Popups wait while the marker is moving, so they do not cover the animation. The
        // animation's own callback opens what it needs.
        if (CharacterIndicator.GetMovingState() == false)
        {
            // open window now!
            ShowCrossPromoWindow();
            ShowEveryDayGiftWindow();
        }
        StartSync();
        AdHelper.TryInitAfterStart();
    }

    /// <summary>
    /// Sync starts only with internet, a login made before, and no sync already running, so
    /// repeated calls from Start and unpause cannot start a second one.
    /// </summary>
    public void StartSync()
    {
        var social = AppController.GetInstance().SocialWorker;
        if (social.IsInternet() && social.WasLoginedBefore() && !social.IsSyncStarted())
        {
            AppController.GetInstance().SocialWorker.StartSync();
        }
    }

    /// <summary>
    /// The result flag is not read, so progress is reread after failed syncs too. The map changes
    /// season only when the opened season changed. For example, progress synced from season 1 to 2
    /// moves the view to season 2.
    /// </summary>
    private void OnServerSyncFinished(bool result)
    {
        //refresh oure opend level data
        //set current season
        var data = UserDataHolder.GetOpenedLevel();

        _openLevel = data.OpenedLevel;

        if (_openSeason != data.OpenedSeason)
        {
            _openSeason = data.OpenedSeason;
            SetCurrentSeason(_openSeason);
        }

        Debug.Log("open season: " + _openSeason);
        Debug.Log("open level: " + _openLevel);

        RefreshButtonsGraphics();
        MoveCharacterNowImpl();

        MailButton.RefreshState();
    }

    /// <summary>
    /// After an unlock the saved season is cleared and progress is read again. The view jumps to
    /// the opened season, is recentered and redrawn, sync starts, and the season description window
    /// opens. Nothing happens when the window closes without an unlock.
    /// </summary>
    private void OnOpenSeasonWindowClose(bool isSeasonUnlocked)
    {
        Debug.Log("OnOpenSeasonWindowClose: " + isSeasonUnlocked);
        if (isSeasonUnlocked)
        {
            UserDataHolder.PreviousSeason = -1;
            UserDataHolder.PreviousMapPosition = Vector3.zero;
            var data = UserDataHolder.GetOpenedLevel();
            _openLevel = data.OpenedLevel;
            _openSeason = data.OpenedSeason;
            // _seasonIndex is set directly instead of through SetCurrentSeason, so the scroll
            // controller's readiness report is not updated here.
            _seasonIndex = _openSeason;
            RecalculateMapPosition(_openLevel);
            RefreshConchesText();
            RefreshBackgroundGraphics();
            RefreshButtonsGraphics();
            MoveCharacterNowImpl();

            StartSync();

            var window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.SeasonDescription) as BaseWindow;
            window.OnWindowClosed += OnSeasonDescriptionWindowClosed;
        }
    }

    /// <summary>
    /// Every caller passes _openLevel. The scroll controller's remembered position is set to that
    /// level's button, or to the paywall button when the level is past the last one, and the view
    /// then moves there.
    /// </summary>
    private void RecalculateMapPosition(int levelIndex)
    {
        if (levelIndex < _playButtons.Length)
        {
            MapScrollController.ChangePrevPostition(_playButtons[_openLevel].transform.localPosition);
        }
        else
        {
            MapScrollController.ChangePrevPostition(_payWallButton.transform.localPosition);
        }
        MapScrollController.GoToDefaultPosition();    
    }

    private void OnSeasonDescriptionWindowClosed()
    {
    }

    /// <summary>
    /// The quest state is rechecked before the window opens and again by RefreshQuestButton when it
    /// closes.
    /// </summary>
    private void OnVrialQuestButtonPressed(tk2dUIItem obj)
    {
        ViralController.CheckViralQuest();

        var window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Quest) as QuestWindow;
        window.Init(OnQuestWindowClosed);
    }

    private void OnQuestWindowClosed(bool result)
    {
        // The quest window shows its own 500-coin reward; a finished quest hides the button.
        RefreshQuestButton();
    }

    private void SendViralQuestData()
    {
    }

    /// <summary>
    /// The button stays visible until the quest state says it is completed.
    /// </summary>
    private void RefreshQuestButton()
    {
        ViralDataModel.ViralQuestData data = ViralController.CheckViralQuest();

        if (ViralQuestButton != null)
        {
            ViralQuestButton.gameObject.SetActive(!data.AlreadyCompleted);         
        }

    }

    //Seafriends


    private void OnSeafriendsButtonPressed(tk2dUIItem obj)
    {
        AppController.GetInstance().LoadSceneAsync("seafriends");
    }

    // avatar loader
    public void LoadUserAvatar()
    {
        // Skipped when the player is not logged in or an avatar request was already made. The flag
        // is set only when a picture URL exists, so a profile with no URL can try again on a later
        // call.
        if (AppController.GetInstance().SocialWorker.IsLogined() == false)
            return;

        if (_avatarLoaded)
            return;

        this.FindAvatarLoader();
        if (_loader != null)
        {
            var profile = AppController.GetInstance().SocialWorker.GetCurrentSocialProfile();

            if (profile != null && string.IsNullOrEmpty(profile.PictureUrl) == false)
            {
                _avatarLoaded = true;

                _loader.LoadAvatar(profile.PictureUrl, profile.Uid, true);
            }
        }
    }

    /// <summary>
    /// The loader is looked up once and then kept, like the payment controller and social worker.
    /// </summary>
    private void FindAvatarLoader()
    {
        if (_loader == null)
        {
            _loader = AppController.GetInstance().AvatarLoader;
        }
    }

    /// <summary>
    /// A player who logged in before sees the mailbox. Anyone else is sent to log in instead.
    /// </summary>
    private void MailButton_OnButtonPressed()
    {
        if (_socialWorker.WasLoginedBefore())
        {
            SendOpenMailWindowAnalytics();
            MailWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Mail) as MailWindow;
            window.Init(OnMailWindowClosed, false);
        }
        else
        {
            _socialWorker.LoginAnyPlace();
        }
    }

    /// <summary>
    /// A season unlocked from the mailbox goes through the same path as a purchase in the
    /// open-season window.
    /// </summary>
    private void OnMailWindowClosed(bool isPaywallUnlocked)
    {
        MailButton.RefreshState();

        if (isPaywallUnlocked)
        {
            OnOpenSeasonWindowClose(true);
        }
    }

    private void SendOpenMailWindowAnalytics()
    {
        var appController = AppController.GetInstance();

        AnalyticsEvent e = new AnalyticsEvent();
        e.event_id = "5.7";
        e.event_name = "help to friend";
        e.event_category = "screen view";
        e.screen = "mailbox";

        appController.AnalyticsSender.SendEvent(e);
    }

    //coins


    private void FreeCoinsButton_OnClickUIItem(tk2dUIItem obj)
    {
        AppController.GetInstance().WindowsController.ShowWindow(WindowType.Ad);
    }

    /// <summary>
    /// The ad button is rechecked, because the video just watched may leave no video ready. A coin
    /// reward of AD_REWARD is then shown.
    /// </summary>
    private void OnRewardToken()
    {
        CalcualteFreeCoinButtonVisibillity();
        var window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Reward) as RewardWindow;
        window.Init(RewardTypes.Coins, Constants.AD_REWARD);
    }

    /// <summary>
    /// The button is shown only when the ad session is ready, the network is reachable and a video
    /// is ready. The disabled placeholder takes its place otherwise.
    /// </summary>
    private void CalcualteFreeCoinButtonVisibillity()
    {
        bool isActive = false;
        if (AdHelper.IsSessionReady() && Application.internetReachability != NetworkReachability.NotReachable && AdHelper.IsVideoReady())
        {
            isActive = true;
        }

        if (FreeCoinsButton != null)
        {
            if (!isActive)
            {
                // The two objects are swapped only when the state changes, so the once-a-second
                // check does not call SetActive again and again.
                if (FreeCoinsButton.gameObject.activeInHierarchy)
                {
                    FreeCoinsButton.gameObject.SetActive(false);
                    FreeCoinsButtonDisabled.gameObject.SetActive(true);
                }
            }
            else
            {
                if (!FreeCoinsButton.gameObject.activeInHierarchy)
                {
                    FreeCoinsButton.gameObject.SetActive(true);
                    FreeCoinsButtonDisabled.gameObject.SetActive(false);
                }
            }
        }
    }

    /// <summary>
    /// Counts only while the timer is started and UserDataHolder allows the window. When
    /// MAP_INACTION_TIME is reached the count restarts and ShowInActionWindow runs.
    /// </summary>
    private void CountInactionUpdate()
    {
        if (UserDataHolder.IsShowInActionWindow() && _inactionTimerStarted)
        {
            if (_inactionTimer < Constants.MAP_INACTION_TIME)
            {
                _inactionTimer += Time.deltaTime;
            }
            else
            {
                _inactionTimer = 0;
                ShowInActionWindow();
            }
        }
    }

    /// <summary>
    /// Starts the count from zero. It is called on every held mouse frame, on entry and when the
    /// invite window closes.
    /// </summary>
    private void ResetInaction()
    {
        _inactionTimerStarted = true;
        _inactionTimer = 0;
    }

    /// <summary>
    /// Stops counting until ResetInaction is called again.
    /// </summary>
    private void StopInaction()
    {
        _inactionTimerStarted = false;
        _inactionTimer = 0;
    }

    /// <summary>
    /// When the limit is reached the timer restarts only if an InviteFriends window is active.
    /// Otherwise the count stays stopped at zero until the next ResetInaction.
    /// </summary>
    private void ShowInActionWindow()
    {
        var windowsController = AppController.GetInstance().WindowsController;
        if (windowsController.HasActiveWindow(WindowType.InviteFriends))
        {
            ResetInaction();
        }
    }

    private void OnInviteWindowClosed()
    {
        ResetInaction();
    }

    /// <summary>
    /// The inaction time is saved only after a successful invite.
    /// </summary>
    private void OnInviteFriendsFinished(bool success)
    {
        if (success)
        {
            UserDataHolder.WriteInActionTime();
        }
    }

    /// <summary>
    /// Switches the coming-soon controls on; pressing them runs OnComingSoonButtonPressed.
    /// </summary>
    public void ShowComingSoonControlls()
    {
        _comingSoonControlls.ChangeState(true);
    }

    /// <summary>
    /// Applies the shown season again, which reports next-season readiness to the scroll again and
    /// redraws the season.
    /// </summary>
    private void OnComingSoonButtonPressed()
    {
        SetCurrentSeason(_seasonIndex);
    }
}
