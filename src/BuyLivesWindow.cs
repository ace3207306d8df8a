/*
 * Offers two ways to refill lives: asking friends through the SocialWorker or paying coins. Init
 * records why the window opened and whether buying is allowed. Start looks up the SocialWorker,
 * and Refresh sets the price label and enables the ask button only when a lives request is
 * available. A paid refill calls UserDataHolder.RestoreLives, closes the window, sends a purchase
 * analytics event and shows a reward window with the restored count.
 */
using UnityEngine;
using NorlaVan.Common.Anticheat;

public class BuyLivesWindow : BaseWindow
{
    public tk2dUIItem AskFriendButton;
    public tk2dUIItem BuyButton;
    public TextMeshController OfferLabel;

    /// <summary>
    /// When true, Init destroys the buy button and the buy handler ignores clicks.
    /// </summary>
    private bool _isLivesUnavaliable;
    /// <summary>
    /// Selects the event_label and the analytics reason in the analytics methods.
    /// </summary>
    private BuyLivesReason _reason;
    private SocialWorker _socialWorker;

    private InviteData _inviteData;

    [SerializeField]
    private tk2dBaseSprite _askButtonGraphics;

    private void Start()
    {
        FindSocialWorker();
        Refresh();
    }
    
    /// <summary>
    /// Fetched lazily from the AppController singleton, so it is available to whichever of Init,
    /// OnEnable or Start runs first.
    /// </summary>
    private void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = AppController.GetInstance().SocialWorker;
        }
    }

    private void Update()
    {
    }

    public void Init(bool isLivesUnavaliable, BuyLivesReason reason)
    {
        _reason = reason;
        _isLivesUnavaliable = isLivesUnavaliable;
        if (_isLivesUnavaliable)
        {
            // This destroys the BuyButton component, not its GameObject.
            Destroy(BuyButton);
        }
        FindSocialWorker();
    }
    
    protected override void OnEnable()
    {
        FindSocialWorker();
        base.OnEnable();
        AskFriendButton.OnClickUIItem += OnAskButtonClick;
        BuyButton.OnClickUIItem += OnBuyButtonClick;
        FindSocialWorker();
    }
    
    protected override void OnDisable()
    {
        base.OnDisable();
        AskFriendButton.OnClickUIItem -= OnAskButtonClick;
        BuyButton.OnClickUIItem -= OnBuyButtonClick;
        FindSocialWorker();
    }

    private void OnAskButtonClick(tk2dUIItem sender)
    {
        // A player who has logged in before goes to the friend picker for lives requests, and this
        // window closes; otherwise a login starts and the window stays open.
        if (_socialWorker.WasLoginedBefore())
        {
            SelectFriendsWindow selectFriendsWindow = _windowsController.ShowWindow(WindowType.InviteFriends) as SelectFriendsWindow;
            selectFriendsWindow.Init(SelectFriendsWindowType.RequestLives, false);
            OnWindowClose();
        }
        else
        {
            _socialWorker.LoginAnyPlace();
        }
    }

    private void OnBuyButtonClick(tk2dUIItem sender)
    {
        if (!_isLivesUnavaliable)
        {
            // The 80-coin threshold is the same literal shown in the offer label and reported as
            // coin_operations.
            if (UserDataHolder.GetCoins() >= 80)
            {
                PackagePurchased purchase = UserDataHolder.RestoreLives();
                OnWindowClose();
                SendRestoreLivesAnalytics(purchase.Count);
                RewardWindow rewardWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Reward) as RewardWindow;
                rewardWindow.Init(RewardTypes.Lives, purchase.Count);
            }
            else
            {
                // Without enough coins, the bank opens and this window stays open.
                _windowsController.ShowWindow(WindowType.Bank);
            }
        }
    }

    public void Refresh()
    {
        // OfferLabel must carry a GUILocalizedText whose text has a placeholder for the price.
        GUILocalizedText localizedText = OfferLabel.GetComponent<GUILocalizedText>();
        OfferLabel.Text = string.Format(LangManager.GetText(localizedText.Element), 80);
        OfferLabel.Commit();
       
        // The sprite and the enabled flag both follow the SocialWorker's lives-request
        // availability.
        if (_socialWorker.IsLivesRequestAvaliable)
        {
            _askButtonGraphics.SetSprite("Green_button");
            AskFriendButton.enabled = true;
        }
        else
        {
            _askButtonGraphics.SetSprite("Grey_button");
            AskFriendButton.enabled = false;
        }
    }
    
    private void SendRestoreLivesAnalytics(int livesRestored)
    {
        AppController currentApp = AppController.GetInstance();
        // Nothing is reported while the current level version is PayWall.
        if (currentApp.currentLevelVersion == LevelType.PayWall) return;

        AnalyticsEvent restore_attempt_packs = new AnalyticsEvent();
        restore_attempt_packs.event_name = "restore attempt";
        restore_attempt_packs.event_category = "purchase";
        restore_attempt_packs.screen = "attempt store";
        restore_attempt_packs.event_value = livesRestored;
        restore_attempt_packs.event_id = "5.4";
        // All three reasons map to TransactionReason.Lives; a reason not listed leaves the label
        // unset and the static reason unchanged.
        switch (_reason)
        {
            case BuyLivesReason.Store:
                restore_attempt_packs.event_label = "buy attempts - open store click";
                AnalyticsSender.Reason = TransactionReason.Lives;
                break;
            case BuyLivesReason.Retry:
                restore_attempt_packs.event_label = "buy attempts - block retry level";
                AnalyticsSender.Reason = TransactionReason.Lives;
                break;
            case BuyLivesReason.Map:
                restore_attempt_packs.event_label = "buy attempts - block start from map";
                AnalyticsSender.Reason = TransactionReason.Lives;
                break;
        }

        // Restore time minus the current timer, truncated by the int cast: 1800 - 600.7 gives
        // 1199.
        float timer = Constants.LIVE_RESTORE_TIME - UserDataHolder.GetTimer();
        restore_attempt_packs.value2 = (int)timer;
        // The current inner transaction id is sent and then incremented for the next purchase.
        restore_attempt_packs.event_count = currentApp.AnalyticsSender.GetInnerTransactionId();
        currentApp.AnalyticsSender.IncreaseInnerTransactionId();
        restore_attempt_packs.coin_operations = 80;
        currentApp.AnalyticsSender.SendEvent(restore_attempt_packs);
    }
    
    /// <summary>
    /// Increments the viral action id before reading it, so the event carries the new value, unlike
    /// the transaction id above. value3 carries the number of requests sent.
    /// </summary>
    private void SendAskLivesAnalytics(int sendedRequests)
    {
        AppController currentApp = AppController.GetInstance();
        if (currentApp.currentLevelVersion == LevelType.PayWall) return;

        AnalyticsEvent restore_attempt_post = new AnalyticsEvent();
        restore_attempt_post.event_name = "restore attempt";
        restore_attempt_post.event_category = "notification";
        restore_attempt_post.screen = "attempt store";
        restore_attempt_post.event_id = "5.5";
        
        switch (_reason)
        {
            case BuyLivesReason.Store:
                restore_attempt_post.event_label = "buy attempts - open store click";
                AnalyticsSender.Reason = TransactionReason.Lives;
                break;
            case BuyLivesReason.Retry:
                restore_attempt_post.event_label = "buy attempts - block retry level";
                AnalyticsSender.Reason = TransactionReason.Lives;
                break;
            case BuyLivesReason.Map:
                restore_attempt_post.event_label = "buy attempts - block start from map";
                AnalyticsSender.Reason = TransactionReason.Lives;
                break;
        }

        float timer = Constants.LIVE_RESTORE_TIME - UserDataHolder.GetTimer();
        restore_attempt_post.value2 = (int)timer;
        restore_attempt_post.value3 = sendedRequests;
        ViralController.IncreaseViralActionId();
        restore_attempt_post.event_count = ViralController.GetViralActionId();
        currentApp.AnalyticsSender.SendEvent(restore_attempt_post);
    }
}
