/*
 * Shows the reward for opening a bag and can share it to the player's social wall. Init grants a
 * random bonus, records the bag opening and computes the star count; Start then shows the bonus
 * sprite and texts. With the share box off, the next button closes the window at once. With it on,
 * the button posts to the wall and starts an indicator, the post result ends the indicator, and
 * only a successful indicator animation closes the window. Every close runs the optional callback
 * before OnWindowClose.
 */
using UnityEngine;
using System.Collections;

public class OpenBagWindow : BaseWindow 
{
	#region Public fields

	public tk2dSprite BonusSprite;
	public TextMeshController BonusQuantity;
	public TextMeshController TextWithStar;



	#endregion



	#region Private fields

	private int _bagStars;
	private BonusTypes _bonusType;

	[SerializeField]
	private BaseAsyncIndication _shareIndication;
	[SerializeField]
	private tk2dUIItem _nextButton;
	[SerializeField]
	private tk2dUIToggleButton _shareCheckbox;

	private SocialWorker _socialWorker;
	private PostWallData _postWallData;
	private bool _test;

	private System.Action _callback;

	#endregion

	#region Social manager methods

	public void Init(int index, int season, bool test = false)
	{
		FindSocialWorker();

		// Init has side effects: each call grants another bonus and reports another bag opening,
		// so calling it twice grants two bonuses.
		_bonusType = UserDataHolder.AddRandomBonus();
		UserDataHolder.ReportBagOpened(season, index);
		// Stars scale with the bag's position: index 0 gives STARS_PER_BAG, and index 2 gives
		// three times that.
		_bagStars = (index + 1) * Constants.STARS_PER_BAG;
		_test = test;
	}

	public void AddCallback(System.Action callback)
	{
		_callback = callback;
	}	
	#endregion

	#region Window callbacks

	
	void Start() 
	{
		SetBonusType(_bonusType);
		Refresh();
	}

	private void FindSocialWorker()
	{
		if (_socialWorker == null)
		{
			_socialWorker = AppController.GetInstance().SocialWorker;
		}
	}
	protected override void OnEnable()
	{
		// OnEnable can run before Init, and it subscribes to the social worker, so the worker is
		// fetched here first.
		FindSocialWorker();

		base.OnEnable();


		_nextButton.OnClickUIItem += OnNextButtonPressed;
		_socialWorker.OnPostFinished += OnPostFinished;
		_shareIndication.OnAnimationFinished += OnIndicatorAnimationFinished;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		_nextButton.OnClickUIItem -= OnNextButtonPressed;
		_socialWorker.OnPostFinished -= OnPostFinished;
		_shareIndication.OnAnimationFinished -= OnIndicatorAnimationFinished;
	}


	protected override void OnCloseButtonClick(tk2dUIItem obj)
	{
		CloseWindow ();
	}

	private void OnIndicatorAnimationFinished(bool success)
	{
		if (success)
		{
			CloseWindow ();
		}
	}

	private void OnPostFinished(bool success, PostWallData data)
	{
		// The reference check ignores post results carrying other windows' wall data, and any
		// result that arrives before this window started a share.
		if (_postWallData != null && _postWallData == data)
		{
			_shareIndication.ReportOperationEnd (success);
		}
	}


	#endregion
	
	
	
	#region Reward buttons callbacks
	
	private void OnNextButtonPressed(tk2dUIItem obj)
	{
		if (_shareCheckbox.IsOn)
		{
			StartShare();
		}
		else
		{
			CloseWindow();
		}
	}

	private void StartShare()
	{
		string message = LangManager.GetText (LangElement.PostOpenBagMessage);
		string image = PostWallPictures.GetBagOpenedPicture (_socialWorker.GetCurrentType ());
		string caption = LangManager.GetText (LangElement.PostOpenBagTitle);

		_postWallData = new PostWallData (message, caption, "https://play.example/holiday-game", image);

		if (!_test)
		{
			_socialWorker.PostWallNoCallback (_postWallData);
		}
		else
		{
			// In test mode no post is made; after two seconds the share is reported as failed,
			// which leaves the window open.
			StartCoroutine(TestShare(false));
		}

		_shareIndication.ReportOperationStart ();
	}

	private IEnumerator TestShare(bool result)
	{
		yield return new WaitForSeconds (2.0f);
		OnPostFinished (result, _postWallData);
	}
	
	#endregion
	
	
	#region Public methods
	
	public void Refresh()
	{
		GUILocalizedText localizedText = TextWithStar.GetComponent<GUILocalizedText> ();
		TextWithStar.Text = string.Format(LangManager.GetText (localizedText.Element), _bagStars);
		TextWithStar.Commit ();

		BonusQuantity.Text = Constants.BAG_BONUSES_COUNT.ToString ();
		BonusQuantity.Commit ();
	}

	public void SetBonusType(BonusTypes type)
	{
		switch(type)
		{
			case BonusTypes.Single:
				BonusSprite.SetSprite("Snow_ball");
				break;
				
			case BonusTypes.Mixer:
				BonusSprite.SetSprite("Wind");
				break;
				
			case BonusTypes.Line:
				BonusSprite.SetSprite("Lightning");
				break;
		}
	}
	
	#endregion 

	private void CloseWindow()
	{
		if (_callback != null)
			_callback ();

		OnWindowClose ();
	}
}
