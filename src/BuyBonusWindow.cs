/*
 * Lets the player browse the Bonuses array and buy one of two packages for the bonus on show. Init
 * or the prev/next buttons set currentBonusIndex, and RefreshWindow redraws the title, description
 * and sprites, then calls RefreshText for the price and count labels of that bonus type. A buy
 * spends coins through UserDataHolder, closes the window through the callback and then opens a
 * reward window. When coins fall short, it tags the purchase reason for analytics and opens the
 * bank instead.
 */
using NorlaVan.Common.Anticheat;
using UnityEngine;

public class BuyBonusWindow : BaseWindow
{
	public TextMeshController bonusTitle;
	public TextMeshController bonusDesc;
	public tk2dSprite[] bonusSprites;
    public TextMeshController OfferCount1;
    public TextMeshController OfferCount2;

	public tk2dUIItem PrevButton;
	public tk2dUIItem NextButton;

	public tk2dUIItem BuyButton1;
    public TextMeshController TextOffer1;
	public tk2dUIItem BuyButton2;
    public TextMeshController TextOffer2;
    public TextMeshController TextOffer2Discount;
    
	/// <summary>
	/// The array order sets the browsing order and the meaning of the index passed to Init.
	/// </summary>
	public BuyBonusOffer[] Bonuses;
	
	private int currentBonusIndex;
	/// <summary>
	/// Holds the result of the last purchase; it is handed to the callback on close and may be
	/// null.
	/// </summary>
	private PackagePurchased _purchased;
	private System.Action<PackagePurchased> _callback;
	
	private void Start()
	{
		RefreshWindow();
	}
	
	private void Update()
	{
	}
	
	/// <summary>
	/// bonusIndex indexes Bonuses, and callback receives the purchase result when the window closes
	/// through CloseWindow.
	/// </summary>
	public void Init(int bonusIndex, System.Action<PackagePurchased> callback)
	{
		currentBonusIndex = bonusIndex;
		_callback = callback;
		RefreshWindow();
	}

    protected override void OnEnable()
    {
        base.OnEnable();
        // Prev and Next may be left unassigned, but both buy buttons must be assigned.
        if (PrevButton != null)
        {
            PrevButton.OnClickUIItem += OnPrevButtonClick;
        }
        if (NextButton != null)
        {
            NextButton.OnClickUIItem += OnNextButtonClick;
        }
        BuyButton1.OnClickUIItem += OnBuyButton1Click;
        BuyButton2.OnClickUIItem += OnBuyButton2Click;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        if (PrevButton != null)
        {
            PrevButton.OnClickUIItem -= OnPrevButtonClick;
        }
        if (NextButton != null)
        {
            NextButton.OnClickUIItem -= OnNextButtonClick;
        }
        BuyButton1.OnClickUIItem -= OnBuyButton1Click;
        BuyButton2.OnClickUIItem -= OnBuyButton2Click;
    }

    private void OnPrevButtonClick(tk2dUIItem sender)
    {
		// The index wraps around: with four bonuses, Prev from 0 goes to 3.
		currentBonusIndex--;
		if (currentBonusIndex < 0)
		{
			currentBonusIndex = Bonuses.Length - 1;
		}
		RefreshWindow();
    }

	private void OnNextButtonClick(tk2dUIItem sender)
    {
		// Next from the last index (3 of 4) wraps back to 0.
		currentBonusIndex++;
		if (currentBonusIndex >= Bonuses.Length)
		{
			currentBonusIndex = 0;
		}
		RefreshWindow();
    }

	public void RefreshWindow()
	{
		if (currentBonusIndex >= 0 && currentBonusIndex < Bonuses.Length)
		{
			bonusTitle.Text = LangManager.GetText(Bonuses[currentBonusIndex].Title);
			bonusTitle.Commit();
			bonusDesc.Text = LangManager.GetText(Bonuses[currentBonusIndex].Desc);
			bonusDesc.Commit();
			// Every sprite in bonusSprites shows the same offer sprite.
			for (int i=0; i<bonusSprites.Length; i++)
			{
				bonusSprites[i].SetSprite(Bonuses[currentBonusIndex].SpriteName);
			}
		}
		RefreshText();
	}
	
	/// <summary>
	/// Expects currentBonusIndex to be a valid index into Bonuses. Each bonus type maps to a fixed
	/// pair of package constants: the first for button 1, and the second, with its discount, for
	/// button 2. A type not listed leaves the labels as they were but still commits them.
	/// </summary>
	public void RefreshText()
	{
		switch (Bonuses[currentBonusIndex].BonusType)
		{
			case BonusTypes.Single:
				TextOffer1.Text = Constants.PACKAGE_1.ToString();
				TextOffer2.Text = Constants.PACKAGE_2.ToString();
		        OfferCount1.Text = Constants.PACKAGE_1_SIZE.ToString();
		        OfferCount2.Text = Constants.PACKAGE_2_SIZE.ToString();
				TextOffer2Discount.Text = Constants.PACKAGE_2_DISCOUNT.ToString();
				break;
			case BonusTypes.Line:
				TextOffer1.Text = Constants.PACKAGE_3.ToString();
				TextOffer2.Text = Constants.PACKAGE_4.ToString();
		        OfferCount1.Text = Constants.PACKAGE_3_SIZE.ToString();
		        OfferCount2.Text = Constants.PACKAGE_4_SIZE.ToString();
				TextOffer2Discount.Text = Constants.PACKAGE_4_DISCOUNT.ToString();
				break;
			case BonusTypes.Mixer:
				TextOffer1.Text = Constants.PACKAGE_5.ToString();
				TextOffer2.Text = Constants.PACKAGE_6.ToString();
		        OfferCount1.Text = Constants.PACKAGE_5_SIZE.ToString();
		        OfferCount2.Text = Constants.PACKAGE_6_SIZE.ToString();
				TextOffer2Discount.Text = Constants.PACKAGE_6_DISCOUNT.ToString();
				break;
			case BonusTypes.Replacer:
				TextOffer1.Text = Constants.PACKAGE_7.ToString();
				TextOffer2.Text = Constants.PACKAGE_8.ToString();
		        OfferCount1.Text = Constants.PACKAGE_7_SIZE.ToString();
		        OfferCount2.Text = Constants.PACKAGE_8_SIZE.ToString();
				TextOffer2Discount.Text = Constants.PACKAGE_8_DISCOUNT.ToString();
				break;
		}
        TextOffer1.Commit();
        TextOffer2.Commit();
		OfferCount1.Commit();
		OfferCount2.Commit();
		TextOffer2Discount.Commit();
	}
	
	private void OnBuyButton1Click(tk2dUIItem sender)
	{
		// The price charged is looked up from BonusPackage1, separately from the Constants values
		// that RefreshText displays.
		int price = UserDataHolder.GetBonusPackagePrice(Bonuses[currentBonusIndex].BonusPackage1);
		if (UserDataHolder.CheckCoins(price))
		{
			_purchased = UserDataHolder.BuyBonusPackage(Bonuses[currentBonusIndex].BonusPackage1);
			// CloseWindow runs the callback with this result before the reward window opens.
			CloseWindow();
			if (_purchased != null)
			{
				// The reward window is shown, with the bought count, only when the purchase
				// returned a result.
				RewardWindow rewardWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Reward) as RewardWindow;
				rewardWindow.Init(Bonuses[currentBonusIndex].RewardType, _purchased.Count);
			}
		}
		else 
		{
			// Reason and Item are static fields on AnalyticsSender and are set before the bank
			// opens. Button 1 maps only the odd-numbered packages; any other value leaves Item
			// unchanged.
			AnalyticsSender.Reason = TransactionReason.Item;
			switch (Bonuses[currentBonusIndex].BonusPackage1)
			{
			    case BonusPackageType.Package1:
			        AnalyticsSender.Item = TransactionItem.Package1;
					break;
				case BonusPackageType.Package3:
			        AnalyticsSender.Item = TransactionItem.Package3;
					break;
				case BonusPackageType.Package5:
			        AnalyticsSender.Item = TransactionItem.Package5;
					break;
				case BonusPackageType.Package7:
			        AnalyticsSender.Item = TransactionItem.Package7;
					break;
			}
			AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank);
		}
	}

	private void OnBuyButton2Click(tk2dUIItem sender)
	{
		int price = UserDataHolder.GetBonusPackagePrice(Bonuses[currentBonusIndex].BonusPackage2);
		if (UserDataHolder.CheckCoins(price))
		{
			_purchased = UserDataHolder.BuyBonusPackage(Bonuses[currentBonusIndex].BonusPackage2);
			CloseWindow();
			if (_purchased != null)
			{
				RewardWindow rewardWindow = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Reward) as RewardWindow;
				rewardWindow.Init(Bonuses[currentBonusIndex].RewardType, _purchased.Count);
			}
		}
		else 
		{
			AnalyticsSender.Reason = TransactionReason.Item;
			// This mirrors button 1 for the even-numbered packages.
			switch (Bonuses[currentBonusIndex].BonusPackage2)
			{
			    case BonusPackageType.Package2:
			        AnalyticsSender.Item = TransactionItem.Package2;
					break;
				case BonusPackageType.Package4:
			        AnalyticsSender.Item = TransactionItem.Package4;
					break;
				case BonusPackageType.Package6:
			        AnalyticsSender.Item = TransactionItem.Package6;
					break;
				case BonusPackageType.Package8:
			        AnalyticsSender.Item = TransactionItem.Package8;
					break;
			}
			AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank);
		}	
	}	
	
	/// <summary>
	/// The callback runs before Close and receives whatever _purchased holds, which is null if no
	/// purchase set it.
	/// </summary>
	private void CloseWindow()
	{
		if (_callback != null)
		{
			_callback(_purchased);
		}
		Close();
	}
}
