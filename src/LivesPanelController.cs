/*
 * Shows the player's lives as bubbles, a number and a countdown to the next restored life, and
 * refreshes all of it about once a second from Update. Each refresh advances the shared restore
 * timer in UserDataHolder while lives are below the maximum or unlimited mode is on. RefreshTimer
 * then asks for lives to be recalculated once that timer passes the restore time, and the bubbles
 * and texts are redrawn. While FakeInfo is set, the display reads fake lives instead of real ones,
 * until TaskController's level-lose event clears it. The lives button opens the buy-lives window
 * only when real lives are below the maximum.
 */
using UnityEngine;

public class LivesPanelController: MonoBehaviour
{
    /// <summary>
    /// Seconds gathered since the last refresh; Update sets it back to zero after each refresh.
    /// </summary>
    private float _timer;
    public TextMeshController LivesText;

    public tk2dUIItem LivesButton;
    public GameObject[] Bubbles;
    public TextMeshController TimerText;
    public TextMeshController FullLivesText;
    /// <summary>
    /// When true, GetLivesData reports fake lives; OnLevelLoose switches it off for good.
    /// </summary>
    public bool FakeInfo;
    public GameObject BubblesGroup;
    public TextMeshController UnlimitedText;
    public AudioClip RestoreLifeClip;
    /// <summary>
    /// Lives count at the last sound check; only a rise above it plays RestoreLifeClip.
    /// </summary>
    private int _prevLives;
    public TaskController TaskController;

    protected void Start()
    {
        if (TimerText != null)
        {
            TimerText.gameObject.SetActive(true);
        }
        if (FullLivesText != null)
        {
            FullLivesText.gameObject.SetActive(false);
        }

        if (FakeInfo)
        {
            UserDataHolder.CalculateLives();
        }

        // Seeding this before the first RefreshGraphics keeps the restore sound from playing on
        // start.
        _prevLives = GetLivesData();
        RefreshGraphics();
        RefreshLives();
    }

    protected void OnEnable()
    {
        if (TaskController != null)
        {
            // Added in OnEnable and removed in OnDisable, so a disabled panel gets no callbacks;
            // keep the two handlers symmetric.
            TaskController.OnLevelLoose += OnLevelLoose;            
        }

        // LivesButton is used here and in OnDisable without a null check, so it must be assigned.
        LivesButton.OnClickUIItem += OnLivesButtonPressed;
    }

    protected void OnDisable()
    {
        if (TaskController != null)
        {
            TaskController.OnLevelLoose -= OnLevelLoose;
        }

        LivesButton.OnClickUIItem -= OnLivesButtonPressed;
    }

    private void OnLivesButtonPressed(tk2dUIItem btn)
    {
        // Reads real lives rather than GetLivesData, so FakeInfo has no effect on whether the
        // window opens.
        if (UserDataHolder.GetLives() < Constants.MAX_LIVES)
        {
            AnalyticsSender.Reason = TransactionReason.Simple;
            AppController.GetInstance().WindowsController.ShowWindow(WindowType.BuyLives);

            SendOpenBuyLivesAnalytics();                                                
        }       
    }

    private void OnLevelLoose()
    {
        // Switches the display to real lives after a loss so the panel shows the updated count.
        FakeInfo = false;
        RefreshLives();
    }

    private void RefreshTimer()
    {
        // Past the restore time, CalculateLives recomputes lives before the countdown below is
        // worked out.
        if (UserDataHolder.GetTimer() > Constants.LIVE_RESTORE_TIME)
        {
            UserDataHolder.CalculateLives();
        }

        if (BubblesGroup != null)
        {
            BubblesGroup.SetActive(true);
        }
        if (UnlimitedText != null)
        {
            UnlimitedText.gameObject.SetActive(false);
        }

        // Example: with a restore time of 300 and a timer of 175.6, secondsLeft is 124.4,
        // truncated to 124, giving minutes 2 and seconds 4, shown as "02:04".
        float secondsLeft = Constants.LIVE_RESTORE_TIME - UserDataHolder.GetTimer();
        int minutes = (int)secondsLeft / 60;
        int seconds = (int)secondsLeft % 60;
        string timerText = string.Empty;
        // At full lives the text stays empty.
        if (GetLivesData() < Constants.MAX_LIVES)
        {
            timerText = string.Format("{0}:{1}", minutes.ToString("D2"), seconds.ToString("D2"));            
        }
        // TimerText has no null check on this path, so it must be assigned whenever unlimited mode
        // is off.
        TimerText.Text = timerText;
        TimerText.Commit();
    }

    private void RefreshLives()
    {
        // Bubble i is active when lives exceed i, so 3 lives with 5 bubbles shows bubbles 0 to 2.
        for (int i = 0; i < Bubbles.Length; i++)
        {
            if (GetLivesData() > i)
            {
                Bubbles[i].SetActive(true);
            }
            else
            {
                Bubbles[i].SetActive(false);
            }
        }

        int lives = GetLivesData();

        if (TimerText != null)
        {
            // Exactly one of the timer and full-lives texts is active at a time.
            TimerText.gameObject.SetActive(lives < Constants.MAX_LIVES);
        }
        if (FullLivesText != null)
        {
            FullLivesText.gameObject.SetActive(lives >= Constants.MAX_LIVES);
        }

        if (LivesText != null)
        {
            LivesText.Text = lives.ToString();            
            LivesText.Commit();
        }
    }

    protected void Update()
    {
        // Time adds up until it reaches one second, and the frame after that refreshes, so
        // refreshes come about once a second plus one frame.
        if (_timer < 1.0f)
        {
            _timer += Time.deltaTime;
        }
        else
        {
            RefreshGraphics();
            _timer = 0.0f;
        }
    }

    private void RefreshGraphics()
    {
        // In unlimited mode the timer always advances and RefreshTimer is skipped, so the bubble
        // group and the unlimited label are not reset here.
        if (UserDataHolder.GetUnlimitedState())
        {
            UserDataHolder.IncreaseTimer();
        }
        else
        {
            if (GetLivesData() < Constants.MAX_LIVES)
            {
                UserDataHolder.IncreaseTimer();
            }                      

            RefreshTimer();
        }
        RefreshLives();

        // Only a rise updates _prevLives; after a drop from 5 to 4, a restore back to 5 plays no
        // sound because 5 < 5 is false.
        if (_prevLives < GetLivesData())
        {
            _prevLives = GetLivesData();

            if (UserDataHolder.Options.Sound)
            {
                tk2dUIAudioManager.Instance.Play(RestoreLifeClip);
            }
        }
    }

    private int GetLivesData()
    {
        int lives = UserDataHolder.GetLives();
        if (FakeInfo)
        {
            lives = UserDataHolder.GetFakeLives();
        }
        return lives;
    }
    
    private void SendOpenBuyLivesAnalytics()
    {
        var appController = AppController.GetInstance();

        //tracker: event: attempt store | no life
        var data = new AnalyticsEvent();
        data.event_id = "5.1";
        data.event_name = "view attempt store";
        data.event_category = "screen view";
        data.event_label = "open store click";

        data.screen = "attempt store";
        // value2 carries the seconds left until the next life, truncated to whole seconds.
        data.value2 = (int)(Constants.LIVE_RESTORE_TIME - UserDataHolder.GetTimer());
        appController.AnalyticsSender.SendEvent(data);
    }
}
