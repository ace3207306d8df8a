/*
 * Shows postcards two at a time in a fixed set of slots, pages through them with previous and next
 * buttons, and posts a chosen card to the player's social wall. The page count comes from the
 * length of PostcardsSprites, but the cards put into the slots come from Constants.CARDS at the
 * page offset. Pressing a slot's card button posts a wall entry through the shared SocialWorker
 * when the player has enough coins for its price, and opens the bank window otherwise. Handlers
 * for the buttons, the slots and post completion are attached in OnEnable and detached in
 * OnDisable. Pending posts are kept in a list until the worker reports them finished.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class SendPostcardWindow : BaseWindow
{
	private const int MAX_POSTCARDS_PER_PAGE = 2;
	
	public tk2dUIItem PrevButton;
	
	public tk2dUIItem NextButton;

	public string[] PostcardsSprites;
	
	/// <summary>
	/// _pageCount is derived in UpdatePages, and the navigation handlers keep _currentPage within 0
	/// to _pageCount - 1.
	/// </summary>
	private int _pageCount;
	private int _currentPage;

	[SerializeField]
	private PostCardSlot[] _slots;

	/// <summary>
	/// Posts sent from this window that the worker has not yet reported as finished.
	/// </summary>
	private List<PostWallData> _postWallList;

	private SocialWorker _socialWorker;

	private void Start()
	{
		FindSocialWorker();
		UpdatePages();

		_postWallList = new List<PostWallData>();
	}

	private void FindSocialWorker()
	{
		// The worker is fetched once from AppController and then reused, since both Start and
		// OnEnable call this method.
		if (_socialWorker == null)
		{
			_socialWorker = AppController.GetInstance().SocialWorker;
		}
	}

	protected override void OnEnable()
	{
		base.OnEnable();

		FindSocialWorker();

		if (PrevButton != null)
		{
			PrevButton.OnClickUIItem += PrevButton_OnClickUIItem;
		}

		if (NextButton != null)
		{
			NextButton.OnClickUIItem += NextButton_OnClickUIItem;
		}

		foreach (var item in _slots)
		{
			item.OnCardButtonPressed += OnCardButtonPressed;
		}

		_socialWorker.OnPostFinished += OnPostFinished;
	}

	protected override void OnDisable()
	{
		base.OnDisable();

		if (PrevButton != null)
		{
			PrevButton.OnClickUIItem -= PrevButton_OnClickUIItem;
		}

		if (NextButton != null)
		{
			NextButton.OnClickUIItem -= NextButton_OnClickUIItem;
		}

		foreach (var item in _slots)
		{
			item.OnCardButtonPressed -= OnCardButtonPressed;
		}

		_socialWorker.OnPostFinished -= OnPostFinished;
	}

	private void OnPostFinished(bool success, PostWallData data)
	{
		// Only entries that this window added are removed, and reports for any other post change
		// nothing here.
		if (_postWallList.Contains(data))
		{
			_postWallList.Remove(data);
		}
	}

	private void OnCardButtonPressed(PostCardInfo obj)
	{
		if (UserDataHolder.CheckCoins(obj.Price))
		{
			LangElement element = LangElement.CardPost1;

			try
			{
				// The card's text key is looked up by name, so CardId 3 gives CardPost3. If no
				// such enum member exists, the error is logged and the CardPost1 text is used.
				element = (LangElement)(Enum.Parse(typeof(LangElement), string.Format("CardPost{0}", obj.CardId)));
			}
			catch (Exception exc)
			{
				Debug.LogError("Failed parse lang element!!!");
				Debug.Log(exc);
			}
			

			// Literal backslash-n sequences in the localized text become spaces in the wall
			// message.
			string message = LangManager.GetText(element).Replace("\\n", " ");
			string title = LangManager.GetText(LangElement.AppName);
			string link = "https://apps.facebook.com/YOUR_APP_NAMESPACE";
			// The picture depends on both the network type the worker currently uses and the card
			// id.
			string picture = PostWallPictures.GetCardPicture(_socialWorker.GetCurrentType(), obj.CardId);
			
			PostWallData wallData = new PostWallData(message, title, link, picture);
			wallData.Price = obj.Price;
			
			// The entry is recorded before posting so that the finish report can find and remove
			// it.
			_postWallList.Add(wallData);
			_socialWorker.PostWallNoCallback(wallData);
		}
		else
		{
			AppController.GetInstance().WindowsController.ShowWindow(WindowType.Bank);
		}
	}
	
	private void PrevButton_OnClickUIItem(tk2dUIItem obj)
	{
		_currentPage--;
		if (_currentPage < 0)
		{
			_currentPage = 0;
		}
		
		Refresh();
	}
	
	private void NextButton_OnClickUIItem(tk2dUIItem obj)
	{
		_currentPage++;
		if (_currentPage >= _pageCount)
		{
			_currentPage = _pageCount - 1;
		}
		
		Refresh();
	}


	private void UpdatePages()
	{
		// Pages are rounded up: 5 sprites give 5 / 2 = 2, plus 1 for the remainder, so 3 pages.
		_pageCount = PostcardsSprites.Length / MAX_POSTCARDS_PER_PAGE;
		if (PostcardsSprites.Length % MAX_POSTCARDS_PER_PAGE > 0)
		{
			_pageCount++;
		}

		// Pulls the current page back to the last page when the page count has dropped below it.
		if (_currentPage >= _pageCount)
		{
			_currentPage = _pageCount - 1;
		}
		
		Refresh();
	}
	
	private string GetPostcardSprite(int index)
	{
		if (index >= 0 && index < PostcardsSprites.Length)
		{
			return PostcardsSprites[index];
		}
		
		return string.Empty;
	}
	
	public void Refresh()
	{
		// Page 2 gives offset 4, so slots 0 and 1 show cards 4 and 5. The number of slots sets how
		// many cards are read.
		int offset = _currentPage * MAX_POSTCARDS_PER_PAGE;
		
		for (int i = 0; i < _slots.Length; i++)
		{
			_slots[i].Refresh(Constants.CARDS[offset + i]);
		}
		
		RefreshNavButtons();
	}

	private void RefreshNavButtons()
	{
		// Prev is hidden on the first page and Next on the last, so a single page shows neither
		// button.
		PrevButton.gameObject.SetActive(_currentPage > 0);
		NextButton.gameObject.SetActive(_currentPage < _pageCount - 1);
	}



}
