/*
 * Drives the level's bonus bar. It shows each bonus's stock or a plus sign, covers the bonuses the
 * tutorial controller has not unlocked, and starts a bonus when its button is clicked. A click
 * either opens the buy window when the stock is empty, or hands the matching tool (Tail,
 * MagicWand, Hand, or the field's tornado selection) two callbacks: a start callback that spends
 * the bonus, hides the cancel button and sends analytics, and the end callback ShowButtons, which
 * restores the bar. While a bonus is armed, the bar is swapped for a description panel and the
 * objects in AnotherGUI are hidden. The dragon button is separate and fires only once Dragon's
 * combo counter reaches its threshold.
 */
using UnityEngine;

public class BonusesController : MonoBehaviour
{
	public FieldController FieldController;
	public tk2dUIItem TornadoButton;
	public tk2dUIItem MagicWandButton;
	public tk2dUIItem TailButton;
	public tk2dUIItem HandButton;
	public tk2dUIItem DragonButton;
	public GameObject TornadoCover;
	public GameObject MagicWandCover;
	public GameObject TailCover;
	public GameObject HandCover;
	public MagicWand MagicWand;
	public Tail Tail;
	public Hand Hand;
	public Dragon Dragon;
	public TextMeshController TailQuantity;
	public TextMeshController MagicWandQuantity;
	public TextMeshController TornadoQuantity;
	public TextMeshController HandQuantity;
	public TextMeshController TailAvailableText;
	public TextMeshController MagicWandAvailableText;
	public TextMeshController TornadoAvailableText;
	public TextMeshController HandAvailableText;
	public GameObject TailPlus;
	public GameObject MagicWandPlus;
	public GameObject TornadoPlus;
	public GameObject HandPlus;
	public TextMeshController BonusDescription;
	
	public GameObject DescriptionGroup;
	public GameObject CoinsPanel;
	public GameObject ButtonsGroup;
	/// <summary>
	/// Extra GUI objects that are hidden while a bonus is armed and shown again by ShowButtons;
	/// null slots are skipped.
	/// </summary>
	public GameObject[] AnotherGUI;
	
	public tk2dUIItem CancelButton;
	public TextMeshController CancelText;
	public tk2dSprite DescriptionSprite;
	public GameObject DesctiptionPlus;
	public TextMesh DesctiptionQuantity;
	
	public FieldTutorialsContoller TutorialController;
	/// <summary>
	/// Per-bonus unlock flags, read from the tutorial controller in Start; a click on a locked
	/// bonus does nothing. The dragon flag stays true.
	/// </summary>
	private bool _isCanUseTail;
	private bool _isCanUseMagicWand;
	private bool _isCanUseTornado;
	private bool _isCanUseHand;
	private bool _isCanUseDragon;
	/// <summary>
	/// When true, a click arms the bonus without checking the input lock or the stock, and
	/// ConsumeBounsOrCoins spends nothing.
	/// </summary>
	private bool _tutorialMode;
	public GameObject BackgroundShadow;
	public tk2dSprite DragonButtonLabel;
	
	public void StartTutorialMode()
	{
		_tutorialMode = true;
	}

	public void EndTutorialMode()
	{
		_tutorialMode = false;
	}
	
	void Start()
	{
		RefreshQuantityText();
		
		// These defaults are overwritten just below for the four bonuses, so only the dragon flag
		// keeps its true.
		_isCanUseTail = true;
		_isCanUseMagicWand = true;
		_isCanUseTornado = true;
		_isCanUseHand = true;
		_isCanUseDragon = true;

		_isCanUseTail = TutorialController.IsCanUseBonus(BonusTypes.Single);
		_isCanUseMagicWand = TutorialController.IsCanUseBonus(BonusTypes.Line);
		_isCanUseTornado = TutorialController.IsCanUseBonus(BonusTypes.Mixer);
		_isCanUseHand = TutorialController.IsCanUseBonus(BonusTypes.Replacer);

		// Must run after the flags are set, because each button/cover pair is chosen from them.
		RefreshIcons();

        // The dragon label is picked by language only here; OnLanguageChanged refreshes the other
        // icons but not this sprite.
        if(DragonButtonLabel != null)
        {
            if(LangManager.GetCurrentLanguage() == LangType.RU)
            {
                DragonButtonLabel.SetSprite("boom_ru");
            }
            else
            {
                DragonButtonLabel.SetSprite("boom_en");
            }
        }
	}
	
	/// <summary>
	/// Shows each bonus's button when unlocked and its cover otherwise. It fills the cover's
	/// availability text by formatting the localized string with the bonus's unlock level from the
	/// tutorial controller as the argument. Hand has no availability text. It runs at start and on
	/// every language change, so the text follows the language.
	/// </summary>
	private void RefreshIcons()
	{
		if(HandButton != null && HandCover != null)
		{
			ChangeIcon(_isCanUseHand, HandButton.gameObject, HandCover);
		}
		if(MagicWandButton != null && MagicWandCover != null)
		{
			if(MagicWandAvailableText != null)
			{
				int level = TutorialController.GetBonusAvailableLevel(BonusTypes.Line);
				// The localization key is taken from a GUILocalizedText component on the same
				// object, so that component has to be present.
				GUILocalizedText localization = MagicWandAvailableText.GetComponent<GUILocalizedText>();
				MagicWandAvailableText.Text = string.Format(LangManager.GetText(localization.Element), level.ToString());
				MagicWandAvailableText.Commit();
			}
			ChangeIcon(_isCanUseMagicWand, MagicWandButton.gameObject, MagicWandCover);
		}
		if(TailButton != null && TailCover != null)
		{
			if(TailAvailableText != null)
			{
				int level = TutorialController.GetBonusAvailableLevel(BonusTypes.Single);
				GUILocalizedText localization = TailAvailableText.GetComponent<GUILocalizedText>();
				TailAvailableText.Text = string.Format(LangManager.GetText(localization.Element), level.ToString());
				TailAvailableText.Commit();
			}
			ChangeIcon(_isCanUseTail, TailButton.gameObject, TailCover);
		}
		if(TornadoButton != null && TornadoCover != null)
		{
			if(TornadoAvailableText != null)
			{
				int level = TutorialController.GetBonusAvailableLevel(BonusTypes.Mixer);
				GUILocalizedText localization = TornadoAvailableText.GetComponent<GUILocalizedText>();
				TornadoAvailableText.Text = string.Format(LangManager.GetText(localization.Element), level.ToString());
				TornadoAvailableText.Commit();
			}
			ChangeIcon(_isCanUseTornado, TornadoButton.gameObject, TornadoCover);
		}
	}
	
	/// <summary>
	/// Exactly one of the pair is active afterwards: the button when active is true, the cover
	/// otherwise.
	/// </summary>
	private void ChangeIcon(bool active, GameObject enabled, GameObject disabled)
	{
		if(active)
		{
			enabled.SetActive(true);
			disabled.SetActive(false);
		}
		else
		{
			enabled.SetActive(false);
			disabled.SetActive(true);
		}
	}
	
	/// <summary>
	/// These subscriptions are paired with the removals in OnDisable, so a disabled bar ignores
	/// clicks, booster changes and language changes. The Hand and Dragon buttons are optional.
	/// </summary>
	void OnEnable()
	{
		TornadoButton.OnClickUIItem += OnTornadoButtonPressed;
		MagicWandButton.OnClickUIItem += OnMagicWandButtonPressed;
		TailButton.OnClickUIItem += OnTailButtonPressed;
		CancelButton.OnClickUIItem += OnCancelButtonClick;
		if(HandButton != null)
		{
			HandButton.OnClickUIItem += OnHandPressed;
		}
		if(DragonButton != null)
		{
			DragonButton.OnClickUIItem += OnDragonPressed;
		}
		// Any change of stored boosters, such as one after a purchase, redraws the counts.
		UserDataHolder.OnBoostersChanged += RefreshQuantityText;
		LangManager.OnLanguageChanged += OnLanguageChanged;
	}
	
	void OnDisable()
	{
		TornadoButton.OnClickUIItem -= OnTornadoButtonPressed;
		MagicWandButton.OnClickUIItem -= OnMagicWandButtonPressed;
		TailButton.OnClickUIItem -= OnTailButtonPressed;
		CancelButton.OnClickUIItem -= OnCancelButtonClick;
		if(HandButton != null)
		{
			HandButton.OnClickUIItem -= OnHandPressed;
		}
		if(DragonButton != null)
		{
			DragonButton.OnClickUIItem -= OnDragonPressed;
		}
		UserDataHolder.OnBoostersChanged -= RefreshQuantityText;
		LangManager.OnLanguageChanged -= OnLanguageChanged;
	}
	
	private void OnLanguageChanged()
	{
		RefreshIcons();
	}
	
	private void OnTornadoButtonPressed(tk2dUIItem obj)
	{
		if(_isCanUseTornado)
		{
			CheckAndUse(BonusTypes.Mixer);
		}
	}
	
	private void OnMagicWandButtonPressed(tk2dUIItem obj)
	{
		if(_isCanUseMagicWand)
		{
			CheckAndUse(BonusTypes.Line);
		}
	}
	
	private void OnTailButtonPressed(tk2dUIItem obj)
	{
		if(_isCanUseTail)
		{
			CheckAndUse(BonusTypes.Single);
		}
	}
	
	private void OnHandPressed(tk2dUIItem obj)
	{
		if(_isCanUseHand)
		{
			CheckAndUse(BonusTypes.Replacer);
		}
	}
	
	private void OnDragonPressed(tk2dUIItem obj)
	{
		if(_isCanUseDragon)
		{
			CheckAndUseDragon();
		}
	}
	
	private bool IsHasMoney(int money)
	{
		return UserDataHolder.GetCoins() > money;
	}
	
	private void CheckAndUseDragon()
	{
		// The dragon path checks only the input lock and the counter; it ignores tutorial mode and
		// has no stock or purchase step.
		if(FieldController.GetInputLockedState())
		{
			return;
		}
		
		// With the counter at DRAGON_COMBOS or more, the dragon fires, and Dragon.Use resets the
		// counter to 0.
		if(Dragon.GetCounter() >= Constants.DRAGON_COMBOS)
		{
			Dragon.Use(OnDragonUseStart, OnDragonTilesDestroyed);
		}
	}

	/// <summary>
	/// Outside tutorial mode, a locked input ignores the click, a positive stock arms the bonus,
	/// and an empty stock opens the purchase window. In tutorial mode the bonus is armed at once.
	/// </summary>
	private void CheckAndUse(BonusTypes type)
	{
		if(!_tutorialMode)
		{
			if(FieldController.GetInputLockedState())
			{
				return;
			}
			
			if(UserDataHolder.CheckBonus(type))
			{
				PrepareUseBonus(type, false);
			}
			else
			{
				// The window gets the bonus type as an int and calls OnBonusPurchaseFinished when
				// done; that handler does not arm the bonus, so the player clicks again to use it.
				BuyBonusWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.BuyBonus) as BuyBonusWindow;
				window.Init((int)type, OnBonusPurchaseFinished);
				
				SendOpenBonusStoreAnalytics();
			}
		}
		else
		{
			// The tutorial path passes true for coins, but spending is skipped anyway while
			// tutorial mode is on.
			PrepareUseBonus(type, true);
		}
	}
	
	private void SendOpenBonusStoreAnalytics()
	{
		AppController controller = AppController.GetInstance();
		AnalyticsEvent analitycsEvent = new AnalyticsEvent();
		analitycsEvent.event_id = "4.3";
		analitycsEvent.event_name = "view item store";
		analitycsEvent.event_category = "screen view";
		analitycsEvent.event_label = "open store";
		analitycsEvent.screen = "level";
		// event_count is the number of bonuses used so far, and value2 is the move count from the
		// field's task controller.
		analitycsEvent.event_count = UserDataHolder.GetAmountBonusesUsed();
		analitycsEvent.value2 = FieldController.TaskController.GetAmountMoves();
		// The planned moves and gold of the current normal level are added only when task data
		// exists for that season and level.
		TaskData data = AppController.GetInstance().GetTaskForLevel(controller.currentSeason, controller.currentLevel, LevelType.Normal);
		if(data != null)
		{
			analitycsEvent.value4 = data.Moves;
			analitycsEvent.value5 = data.Gold;
		}
		controller.AnalyticsSender.SendEvent(analitycsEvent);
	}
	
	private void OnBonusPurchaseFinished(PackagePurchased purchased)
	{
		RefreshQuantityText();
		SendBuyBonusAnalytics(purchased);
	}

	/// <summary>
	/// Hands the bonus to its tool, then dims the background, tells the tutorial that a bonus was
	/// selected and swaps the bar for the description panel. For the wand, hand and tornado, the
	/// spending start callback runs only once a target is committed, so aborting at selection costs
	/// nothing.
	/// </summary>
	private void PrepareUseBonus(BonusTypes type, bool coins)
	{
		switch(type)
		{
		case BonusTypes.Single: 
			PrepareUseHoop(coins); 
			break;
		case BonusTypes.Mixer: 
			PrepareUseTornado(coins); 
			break;
		case BonusTypes.Line: 
			PrepareUseDolphin(coins); 
			break;
		case BonusTypes.Replacer: 
			PrepareUseHand(coins); 
			break;
		}
		
		BackgroundShadow.SetActive(true);
		TutorialController.OnBonusSelected();
		ShowBonusDescription(type);
	}
	
	private void PrepareUseHoop(bool coins)
	{
		// ShowButtons is the end callback and the spending lambda is the start callback; the coins
		// value is captured for that later call.
		Tail.Use(ShowButtons, ()=>{ConsumeBounsOrCoins(BonusTypes.Single, coins);});
	}
	
	private void PrepareUseDolphin(bool coins)
	{
		MagicWand.Use(ShowButtons, ()=>{ConsumeBounsOrCoins(BonusTypes.Line, coins);});
	}
	
	private void PrepareUseHand(bool coins)
	{
		// Hand also takes a third callback, fired when the hand first reaches the grabbed item;
		// here it is OnBonusTargetSelected.
		Hand.Use(ShowButtons, ()=>{ConsumeBounsOrCoins(BonusTypes.Replacer, coins);}, OnBonusTargetSelected);
	}
	
	private void PrepareUseTornado(bool coins)
	{
		// The tornado has no tool object of its own. It opens a field selection that also accepts
		// down, block and super-long items, and the picked item goes to
		// OnTornadoSelectionFinished.
		SelectionFilter filter = new SelectionFilter();
		filter.IncludeDown = true;
		filter.IncludeBlock = true;
		filter.IncludeSuperLong = true;
		
		FieldController.PrepareSelectionMode( 
			(SelectableItem item)=>
			{
				OnTornadoSelectionFinished(item, coins);
			}, 
			filter );
	}
	private void OnTornadoSelectionFinished(SelectableItem item, bool coins)
	{
		// A null item means the selection ended without a target, so the bar is restored and
		// nothing is spent.
		if(item == null)
		{
			ShowButtons();
			return;
		}
		
		// The bonus is spent before the tornado runs; the tornado's own end brings the bar back
		// through ShowButtons.
		ConsumeBounsOrCoins(BonusTypes.Mixer, coins);
		
		TutorialController.OnBonusUseEnded();
		
		FieldController.UseTornado(ShowButtons);
	}
	
	/// <summary>
	/// Start callback shared by the four bonuses. Outside tutorial mode it deducts either a stored
	/// bonus or its coin price through UserDataHolder. It then tells the tutorial the use started,
	/// hides the cancel button because the use is under way, and logs the use.
	/// </summary>
	private void ConsumeBounsOrCoins(BonusTypes type, bool coins)
	{
		if(!_tutorialMode)
		{
			if(coins)
			{
				UserDataHolder.UseBonusWithCoins(type);
			}
			else
			{
				UserDataHolder.UseBonus(type);
			}
		}
		
		TutorialController.OnBonuseUseStarted();
		
		CancelButton.gameObject.SetActive(false);
		
		SendUseBonusAnalytics(type);
	}
	
	private void SendUseBonusAnalytics(BonusTypes type)
	{
		AppController controller = AppController.GetInstance();
		// PayWall levels send no use event and also leave the used-bonus counter unchanged, since
		// the increment below comes after this return.
		if(controller.currentLevelVersion == LevelType.PayWall) 
		{
			return;
		}
		
		AnalyticsEvent analitycsEvent      = new AnalyticsEvent();   
		analitycsEvent.event_id            = "4.1";
		analitycsEvent.event_name          = "use item";
		analitycsEvent.event_category      = "spend resource";
		analitycsEvent.screen              = "level";
		switch(type)
		{
		case BonusTypes.Replacer: analitycsEvent.event_label = "Hand"; break;
		case BonusTypes.Line: analitycsEvent.event_label = "MagicWand"; break;
		case BonusTypes.Mixer: analitycsEvent.event_label = "Tornado"; break; 
		case BonusTypes.Single: analitycsEvent.event_label = "Tail"; break;
		}
		// The counter is raised before it is read, so the first logged use reports 1.
		UserDataHolder.AddAmountBonusesUsed();
		analitycsEvent.event_count         = UserDataHolder.GetAmountBonusesUsed();

		analitycsEvent.item_operations    = 1;
		
		// The task controller is found by a scene search on every call, and the move values are
		// added only if one exists.
		TaskController taskController = FindObjectOfType(typeof(TaskController)) as TaskController;
		if(taskController != null)
		{
			TaskData task = taskController.GetCurrentTask();
			analitycsEvent.value2 = taskController.GetCurrentMoves();
			analitycsEvent.value4 = task.Moves;
		}
		
		controller.AnalyticsSender.SendEvent(analitycsEvent);
	}
	
	private void SendBuyBonusAnalytics(PackagePurchased purchased)
	{
		AppController controller = AppController.GetInstance();
		
		if(controller.currentLevelVersion == LevelType.PayWall) 
		{
			return;
		}
		
		AnalyticsEvent analitycsEvent = new AnalyticsEvent();
		analitycsEvent.event_id            = "4.2";
		analitycsEvent.event_name          = "get item";
		analitycsEvent.event_category      = "purchase";
		analitycsEvent.screen              = "level";
		switch(purchased.BonusType)
		{
		case BonusTypes.Replacer: analitycsEvent.event_label = "Hand"; break;
		case BonusTypes.Line: analitycsEvent.event_label = "MagicWand"; break;
		case BonusTypes.Mixer: analitycsEvent.event_label = "Tornado"; break; 
		case BonusTypes.Single: analitycsEvent.event_label = "Tail"; break;
		}
		// The inner transaction id is read and then advanced, so consecutive purchase events carry
		// consecutive ids, such as 5 and then 6.
		analitycsEvent.event_count         = controller.AnalyticsSender.GetInnerTransactionId();
		controller.AnalyticsSender.IncreaseInnerTransactionId();
		analitycsEvent.coin_operations    = purchased.Price;
		analitycsEvent.item_operations    = purchased.Count;
		
		TaskController taskController = FindObjectOfType(typeof(TaskController)) as TaskController;
		if(taskController != null)
		{
			TaskData task = taskController.GetCurrentTask();
			analitycsEvent.value2 = taskController.GetCurrentMoves();
			analitycsEvent.value4 = task.Moves;
		}
		
		controller.AnalyticsSender.SendEvent(analitycsEvent);
	}
	
	/// <summary>
	/// Redraws every quantity label that is assigned and skips the rest; an assigned label also
	/// needs its plus object assigned.
	/// </summary>
	private void RefreshQuantityText()
	{
		if(TailQuantity != null)
		{
			RefreshSingleTextMesh(TailQuantity, BonusTypes.Single, TailPlus);
		}
		
		if(MagicWandQuantity != null)
		{
			RefreshSingleTextMesh(MagicWandQuantity, BonusTypes.Line, MagicWandPlus);
		}
		
		if(TornadoQuantity != null)
		{
			RefreshSingleTextMesh(TornadoQuantity, BonusTypes.Mixer, TornadoPlus);
		}
		
		if(HandQuantity != null)
		{
			RefreshSingleTextMesh(HandQuantity, BonusTypes.Replacer, HandPlus);
		}
	}
	
	/// <summary>
	/// Shows the count when the stock is above zero and the plus sign otherwise, so exactly one of
	/// the pair is visible: a stock of 3 shows "3", and 0 shows the plus. This overload writes a
	/// plain TextMesh and serves the description panel.
	/// </summary>
	private void RefreshSingleTextMesh(TextMesh textMesh, BonusTypes type, GameObject plus)
	{
		int amount = UserDataHolder.GetBonus(type);
		if(amount > 0)
		{
			plus.SetActive(false);
			textMesh.gameObject.SetActive(true);
			textMesh.text = amount.ToString();
		}
		else
		{
			textMesh.gameObject.SetActive(false);
			plus.SetActive(true);
		}
	}
	
	/// <summary>
	/// Same rule for TextMeshController labels, which need Commit to redraw after their text
	/// changes.
	/// </summary>
	private void RefreshSingleTextMesh(TextMeshController textMesh, BonusTypes type, GameObject plus)
	{
		int amount = UserDataHolder.GetBonus(type);
		if(amount > 0)
		{
			plus.SetActive(false);
			textMesh.gameObject.SetActive(true);
			textMesh.Text = amount.ToString();
			textMesh.Commit();
		}
		else
		{
			textMesh.gameObject.SetActive(false);
			plus.SetActive(true);
		}
	}	
	
	/// <summary>
	/// Hides the bar and the other GUI, shows the coins panel, description and cancel button, and
	/// sets the sprite and text for the chosen bonus. Replacer sets neither, so the panel keeps
	/// whatever an earlier bonus left there.
	/// </summary>
	private void ShowBonusDescription(BonusTypes type)
	{
		EnableAnoterGUI(false);
		ButtonsGroup.SetActive(false);
		CoinsPanel.SetActive(true);
		DescriptionGroup.SetActive(true);
		CancelButton.gameObject.SetActive(true);
		switch(type)
		{
		case BonusTypes.Replacer: 
			break;
		case BonusTypes.Line: 
			DescriptionSprite.SetSprite("Lightning");
			BonusDescription.Text = LangManager.GetText(LangElement.BonusDescriptionLightning);
			break;
		case BonusTypes.Single: 
			DescriptionSprite.SetSprite("Snow_ball");
			BonusDescription.Text = LangManager.GetText(LangElement.BonusDescriptionSnowball);
			break;
		case BonusTypes.Mixer: 
			DescriptionSprite.SetSprite("Wind");
			BonusDescription.Text = LangManager.GetText(LangElement.BonusDescriptionWind);
			break;
		}
		RefreshSingleTextMesh(DesctiptionQuantity, type, DesctiptionPlus);
		BonusDescription.Commit();
	}
	
	/// <summary>
	/// End callback for every bonus. It redraws the counts, since one may just have been spent, and
	/// reverses what ShowBonusDescription showed and hid.
	/// </summary>
	private void ShowButtons()
	{
		RefreshQuantityText();
		ButtonsGroup.SetActive(true);
		CoinsPanel.SetActive(false);
		DescriptionGroup.SetActive(false);
		EnableAnoterGUI(true);
		TutorialController.OnBonusUseEnded();
		BackgroundShadow.SetActive(false);
	}
	
	private void OnBonusTargetSelected()
	{
	}
	
	private void EnableAnoterGUI(bool enabled)
	{
		for(int i = 0; i < AnotherGUI.Length; i++)
		{
			if(AnotherGUI[i] != null)
			{
				AnotherGUI[i].SetActive(enabled);
			}
		}
	}

	/// <summary>
	/// Cancel acts only while the field is in selection mode; the selection handlers here treat a
	/// null item as an abort.
	/// </summary>
	private void OnCancelButtonClick(tk2dUIItem obj)
	{
		if(FieldController.GetSelectionModeState())
		{
			FieldController.EndSelectionMode();
		}
	}
	
	private void OnDragonUseStart()
	{
	}
	
	private void OnDragonTilesDestroyed()
	{
	}
	
	/// <summary>
	/// Adds count to the dragon's combo counter when a Dragon is assigned.
	/// </summary>
	public void OnAutoCombination(int count)
	{
		if(Dragon != null)
		{
			Dragon.OnAutoCombination(count);
		}
	}
}
