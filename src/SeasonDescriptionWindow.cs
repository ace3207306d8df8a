/*
 * Shows a season screen with a next button and an optional share of a season-complete post to the
 * social wall. With the checkbox off, next closes the window. With it on, a post is built and sent
 * and an indicator starts. The matching post result ends the indicator, and only a successful
 * indicator animation closes the window.
 */
using UnityEngine;
using System.Collections;

public class SeasonDescriptionWindow : BaseWindow 
{

    [SerializeField] private tk2dUIItem _nextButton;
    [SerializeField] private tk2dUIToggleButton _checkbox;
	[SerializeField]
	private BaseAsyncIndication _shareIndication;
	private int _seasonIndex;

	private SocialWorker _socialWorker;
	private PostWallData _postWallData;
	private bool _test;
	
	public void Init(int seasonIndex, bool test = false)
	{
		FindSocialWorker();

		_test = test;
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
		// The social worker is fetched before subscribing, since OnEnable can run before Init.
		FindSocialWorker();
        base.OnEnable();

        _nextButton.OnClickUIItem += OnNextButtonPressed;
		_shareIndication.OnAnimationFinished += OnIndicatorAnimationFinished;
		_socialWorker.OnPostFinished += OnPostFinished;
	}

	protected override void OnDisable()
	{
        base.OnDisable();

        _nextButton.OnClickUIItem -= OnNextButtonPressed;
		_shareIndication.OnAnimationFinished -= OnIndicatorAnimationFinished;
		_socialWorker.OnPostFinished -= OnPostFinished;
	}

	private void OnPostFinished(bool success, PostWallData data)
	{
		if (_postWallData != null && _postWallData == data)
		{
			_shareIndication.ReportOperationEnd (success);
		}
	}

    private void OnNextButtonPressed(tk2dUIItem obj)
    {
        if (_checkbox.IsOn)
        {
            StartShare();
        }
        else
        {
            OnWindowClose();
        }
	}

	private void StartShare()
	{
		string message = LangManager.GetText (LangElement.PostSeasonMessage);
		// The season index is read from AppController and is zero-based, so season 0 appears as 1
		// in the title. The picture uses the raw index and the current social network type.
		int seasonIndex = AppController.GetInstance().currentSeason;
		string image = PostWallPictures.GetSeasonCompletePicture (_socialWorker.GetCurrentType(), seasonIndex);
		string titleTemplate = LangManager.GetText (LangElement.PostSeasonTitle);
		string title = string.Format (titleTemplate, (seasonIndex + 1));
		_postWallData = new PostWallData (message, title, "https://play.example/holiday-game", image);

		if (!_test)
		{
			_socialWorker.PostWallNoCallback (_postWallData);
		}
		else
		{
			// Test mode makes no post and reports failure after two seconds, which leaves the
			// window open.
			StartCoroutine(TestShare(false));
		}

		_shareIndication.ReportOperationStart ();
	}

	private IEnumerator TestShare(bool result)
	{
		yield return new WaitForSeconds (2.0f);

		OnPostFinished (result, _postWallData);
	}

	private void OnIndicatorAnimationFinished(bool success)
	{
		if (success)
		{
			OnWindowClose();
		}
	}
}
