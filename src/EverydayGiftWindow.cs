/// <summary>
/// Shows the daily gift calendar, highlights today's node and grants today's gift when the window
/// is dismissed. Init checks the day against the node array, stores it and sends the open
/// analytics. Start initialises each EverydayGiftWindowNode by index, then refreshes them all and
/// marks the current one. The OK and close buttons both lead to TakeAndCloseWindow, which consumes
/// the gift through UserDataHolder, closes the window and shows a RewardWindow with the count
/// received.
/// </summary>
public class EverydayGiftWindow : BaseWindow
{
	public tk2dUIItem OkButton;
	public EverydayGiftWindowNode[] EverydayGifts;
	
	/// <summary>
	/// Stays 0 if Init is never called, so day 0 is then shown and granted.
	/// </summary>
	private int _currentDay;
	
	public void Init(int day)
	{
		// An out-of-range day closes the window at once without changing _currentDay. With 8
		// nodes, for example, day 8 closes it.
		if(day>=0 && day<EverydayGifts.Length)
		{
			_currentDay = day;
			
			// Days 0 to 6 send one coins event; day 7 and later send four chest events, one per
			// listed bonus type.
			if(_currentDay<7)
			{
				SendOpenForCoinsAnalytics();
			}
			else
			{
				SendOpenForChestAnalytics(BonusTypes.Replacer);
				SendOpenForChestAnalytics(BonusTypes.Line);
				SendOpenForChestAnalytics(BonusTypes.Single);
				SendOpenForChestAnalytics(BonusTypes.Mixer);
			}
		}
		else
		{
			OnWindowClose();
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// Each node's Init clears its current mark, so RefreshWindow must run after InitGifts for
		// the highlight to stay.
		InitGifts();
		RefreshWindow();
	}
	
	// Update is called once per frame
	void Update ()
	{	
	}

	protected override void OnEnable()
	{
		base.OnEnable();
		OkButton.OnClickUIItem += OnCloseButtonClick;
	}
	
	protected override void OnDisable()
	{
		base.OnDisable();
		OkButton.OnClickUIItem -= OnCloseButtonClick;
	}

    protected override void OnCloseButtonClick(tk2dUIItem obj)
    {
        TakeAndCloseWindow();
    }

	void InitGifts()
	{
		for(int i=0; i<EverydayGifts.Length; i++)
		{
			EverydayGifts[i].Init(i);
		}
	}
	
	public void RefreshWindow()
	{
		for(int i=0; i<EverydayGifts.Length; i++)
		{
			EverydayGifts[i].Refresh();
		}
		
		if(_currentDay>=0 && _currentDay<EverydayGifts.Length)
		{
			EverydayGifts[_currentDay].SetCurrent(true);
		}
	}

    public void TakeAndCloseWindow()
    {
        // Bounded by Constants.EVERYDAY_GIFTS rather than the node array, because that table is
        // what is indexed here.
        if (_currentDay >= 0 && _currentDay < Constants.EVERYDAY_GIFTS.Length)
        {
            // Read before consuming. The reward window takes its type from this entry and its
            // count from the returned package.
            EverydayGiftData dayGift = Constants.EVERYDAY_GIFTS[_currentDay];
            PackagePurchased package = UserDataHolder.ConsumeEveryDayGift(_currentDay);
            // The window closes before any reward is shown, and no reward window appears when the
            // package is null.
            OnWindowClose();
            if (package != null)
            {
                RewardWindow reward = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Reward) as RewardWindow;
                reward.Init(dayGift.Type, package.Count);
            }
        }
    }


    private void SendOpenForCoinsAnalytics()
    {
        AppController appController = AppController.GetInstance();

        AnalyticsEvent nEvent = new AnalyticsEvent();
        nEvent.event_id = "10.11";
        nEvent.event_name = "app daily bonus";
        nEvent.event_category = "screen view";
        nEvent.screen = "daily bonus";
        nEvent.event_value = 0;
        nEvent.event_label = "get coins";
        // value4 carries the zero-based day, so the first day is reported as 0.
        nEvent.value4 = _currentDay;

        appController.AnalyticsSender.SendEvent(nEvent);
    }

    private void SendOpenForChestAnalytics(BonusTypes type)
    {
        AppController appController = AppController.GetInstance();

        AnalyticsEvent nEvent = new AnalyticsEvent();
        nEvent.event_id = "10.11";
        nEvent.event_name = "app daily bonus";
        nEvent.event_category = "screen view";
        nEvent.screen = "daily bonus";
        nEvent.event_value = 0;
        nEvent.event_label = "get chest";
        // Bonus types without a case keep the generic "get chest" label.
        switch (type)
        {
            case BonusTypes.Replacer:
                nEvent.event_label = "get Hand";
                break;
            case BonusTypes.Line:
                nEvent.event_label = "get MagicWand";
                break;
            case BonusTypes.Single:
                nEvent.event_label = "get Tail";
                break;
            case BonusTypes.Mixer:
                nEvent.event_label = "get Tornado";
                break;
        }
        nEvent.value4 = _currentDay;
        nEvent.value5 = 1;

        appController.AnalyticsSender.SendEvent(nEvent);
    }

    private void SendTakeCoinsAnalytics()
    {
        AppController appController = AppController.GetInstance();

        AnalyticsEvent nEvent = new AnalyticsEvent();
        nEvent.event_id = "10.12";
        nEvent.event_name = "app daily bonus";
        nEvent.event_category = "app gift";
        nEvent.screen = "daily bonus";
        nEvent.event_value = 0;
        nEvent.event_label = "get coins";
        nEvent.value4 = _currentDay;

        appController.AnalyticsSender.SendEvent(nEvent);
    }

    private void SendTakeBonusAnalytics(BonusTypes type)
    {
        AppController appController = AppController.GetInstance();

        AnalyticsEvent nEvent = new AnalyticsEvent();
        nEvent.event_id = "10.12";
        nEvent.event_name = "app daily bonus";
        nEvent.event_category = "app gift";
        nEvent.screen = "daily bonus";
        nEvent.event_value = 0;
        nEvent.event_label = "get chest";
        switch (type)
        {
            case BonusTypes.Replacer:
                nEvent.event_label = "get Hand";
                break;
            case BonusTypes.Line:
                nEvent.event_label = "get MagicWand";
                break;
            case BonusTypes.Single:
                nEvent.event_label = "get Tail";
                break;
            case BonusTypes.Mixer:
                nEvent.event_label = "get Tornado";
                break;
        }
        nEvent.item_operations = 1;
        nEvent.value4 = _currentDay;

        appController.AnalyticsSender.SendEvent(nEvent);
    }
}
