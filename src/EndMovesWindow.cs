/*
 * Offers extra moves for 70 coins when a level runs out of moves, optionally with a bonus booster
 * while a ten-second countdown runs. Start picks a booster, draws the counter and lays out the
 * panels. Update ticks the counter once per elapsed second, and once it passes zero it drops the
 * booster offer and lays the window out again. Buying goes through UserDataHolder and reward
 * windows. Closing invokes OnClosed with true after a purchase and false on exit.
 */
using UnityEngine;

public class EndMovesWindow : BaseWindow
{
    public tk2dUIItem BuyButton;
    public TextMeshController CoinsText;
    public TextMeshController MessageText;

    private int _currentSeason;
    private int _currentLevel;
    /// <summary>
    /// Time of the last tick; Update compares against it, so a tick fires once at least one second
    /// has passed since then.
    /// </summary>
    private float _startTime;

    private bool _isBoosterAvaliable;
    private BonusTypes _boosterType;
    [SerializeField]
    private TextMeshController _counterText;
    [SerializeField]
    private tk2dBaseSprite _boosterIcon;
    [SerializeField]
    private GameObject _boosterPanel;
    [SerializeField]
    private Transform _movesPanel;
    [SerializeField]
    private Vector3[] _movesPanelPositons;
    public System.Action<bool> OnClosed;
    /// <summary>
    /// Starts true, so the countdown runs whether or not a booster was chosen.
    /// </summary>
    private bool _timerActive = true;
    /// <summary>
    /// Reset to 10 in Start. Values 10 down to 0 are displayed, and the booster offer ends when the
    /// counter reaches -1.
    /// </summary>
    private int _counter = 10;
    
    private void Start()
    {
        _counter = 10;
        _startTime = Time.timeSinceLevelLoad;
        RefreshBoosterType();
        RefreshCounter();
        RefreshLayout();
    }
    
    private void RefreshBoosterType()
    {
        var candidateTypes = new System.Collections.Generic.List<BonusTypes>();
        
        // A copy is filtered so the foreach over candidateTypes is not modified while iterating.
        System.Collections.Generic.List<BonusTypes> usableTypes =
            new System.Collections.Generic.List<BonusTypes>(candidateTypes);

        var tutorialController = FindObjectOfType(typeof(FieldTutorialsContoller)) as FieldTutorialsContoller;
        if (tutorialController != null)
        {
            foreach (var bonus in candidateTypes)
            {
                if (!tutorialController.IsCanUseBonus(bonus))
                    usableTypes.Remove(bonus);
            }
        }

        if (usableTypes.Count > 0)
        {
            // The int overload of Random.Range excludes its maximum, so index always falls inside
            // usableTypes.
            var index = UnityEngine.Random.Range(0, usableTypes.Count);
            _isBoosterAvaliable = true;
            _boosterType = usableTypes[index];
            _timerActive = true;
        }
        else
        {
            _isBoosterAvaliable = false;
        }
    }
    public void Init(LooseReason reason, TaskController taskController)
    {
        _currentSeason = AppController.GetInstance().currentSeason;
        _currentLevel = AppController.GetInstance().currentLevel;
    }
    
    protected override void OnEnable()
    {
        CloseButton.OnClickUIItem += OnExitButtonClick;
        BuyButton.OnClickUIItem += OnBuyButtonPressed;
    }
    protected override void OnDisable()
    {
        CloseButton.OnClickUIItem -= OnExitButtonClick;
        BuyButton.OnClickUIItem -= OnBuyButtonPressed;
    }

    public void RefreshCounter()
    {
        // For _counter 10 this shows 00:10; seconds above 59 roll into minutes, so 75 would show
        // 01:15.
        System.TimeSpan counterTime = new System.TimeSpan(0, 0, _counter);
        _counterText.Text = string.Format("{0}:{1}",
            counterTime.Minutes.ToString("D2"),
            counterTime.Seconds.ToString("D2"));
        _counterText.Commit();
    }
    
    public void OnBuyButtonPressed(tk2dUIItem sender)
    {
        // This price of 70 has to match the 70 that RefreshLayout writes into CoinsText.
        if (UserDataHolder.CheckCoins(70))
        {
            UserDataHolder.BuyMoves(_isBoosterAvaliable, _boosterType);
            RewardWindow movesReward = _windowsController.ShowWindow(WindowType.Reward) as RewardWindow;
            movesReward.Init(RewardTypes.Moves, Constants.MOVES_RESTORED);

            if (_isBoosterAvaliable)
            {
                RewardWindow boosterReward = _windowsController.ShowWindow(WindowType.Reward) as RewardWindow;
                RewardTypes type = RewardTypes.BonusTail;
                // Booster types without a case keep the BonusTail default.
                switch (_boosterType)
                {
                    case BonusTypes.Single:
                        type = RewardTypes.BonusTail;
                        break;
                    case BonusTypes.Line:
                        type = RewardTypes.BonusMagicWand;
                        break;
                    case BonusTypes.Mixer:
                        type = RewardTypes.BonusTornado;
                        break;
                }

                boosterReward.Init(type, 1);
            }

            CloseWindow(true);
        }
        else
        {
            // With too few coins the bank is opened and this window stays open.
            _windowsController.ShowWindow(WindowType.Bank);
        }
    }
    protected void OnExitButtonClick(tk2dUIItem obj)
    {
        CloseWindow(false);
    }
    private void CloseWindow(bool result)
    {
        if (this.OnClosed != null)
        {
            this.OnClosed(result);
        }
        OnWindowClose();
    }
    
    private void Update()
    {
        if (_timerActive && Time.timeSinceLevelLoad - _startTime >= 1f)
        {
            _startTime = Time.timeSinceLevelLoad;
            _counter--;
            // With _counter at 0, the next tick makes it -1, so 00:00 stays on screen for one
            // second before the booster panel is hidden.
            if (_counter >= 0)
            {
                RefreshCounter();
            }
            else
            {
                _timerActive = false;
                _isBoosterAvaliable = false;
                RefreshLayout();
            }
        }
    }
    /// <summary>
    /// Pausing does not reset _startTime, so after resuming, a tick fires on the first frame if a
    /// second or more has already passed.
    /// </summary>
    public void SetCounterActive(bool active)
    {
        _timerActive = active;
    }

    private void RefreshLayout()
    {
        string infoText = string.Empty;
        if (!_isBoosterAvaliable)
        {
            infoText = LangManager.GetText(LangElement.EndMovesWindowLabel1);
            // Index 1 is the layout without a booster and index 0 the layout with one, so
            // _movesPanelPositons needs at least two entries.
            _movesPanel.localPosition = _movesPanelPositons[1];
            _boosterPanel.SetActive(false);
        }
        else
        {
            infoText = LangManager.GetText(LangElement.EndMovesWindowLabel2);
            // Booster types without a case keep the icon's previous sprite.
            switch (_boosterType)
            {
                case BonusTypes.Single:
                    _boosterIcon.SetSprite("Snow_ball");
                    break;
                case BonusTypes.Mixer:
                    _boosterIcon.SetSprite("Wind");
                    break;
                case BonusTypes.Line:
                    _boosterIcon.SetSprite("Lightning");
                    break;
            }

            _movesPanel.localPosition = _movesPanelPositons[0];
            _boosterPanel.SetActive(true);
        }

        // The localized label is a format string whose {0} receives Constants.MOVES_RESTORED.
        MessageText.Text = string.Format(infoText, Constants.MOVES_RESTORED);
        MessageText.Commit();
        CoinsText.Text = 70.ToString();
        CoinsText.Commit();
    }
}
