/*
 * Test screen that builds one button per WindowType name in a scrollable list on first enable,
 * then opens the matching window when a button is pressed and fills some windows with fixed sample
 * data. Button subscriptions follow enable and disable, the exit button loads the "menu" scene,
 * and the up and down arrows change the day value passed to the everyday gift window.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class WindowsTester : MonoBehaviour 
{
	[SerializeField] private tk2dUIScrollableArea _area;
	[SerializeField] private Transform _content;
	[SerializeField] private Transform _windowPoint;
	[SerializeField] private GameObject _buttonPrefab;
	[SerializeField] private tk2dUIItem _exitButton;

	private WindowsController _windowsController;

	private List<string> _itemNames;
	private WindowsTestButton[] _buttons;
	private bool _initalized;
	private Vector3 _spawnPosition = new Vector3(0, -71f, 0);
	private int _dayGift;

	private void OnEnable()
	{
		if (_initalized == false)
		{
			_windowsController = AppController.GetInstance().WindowsController;
			_windowsController.SetWindowPoint(_windowPoint.position);
			_itemNames = new List<string>(Enum.GetNames(typeof(WindowType)));
			_buttons = new WindowsTestButton[_itemNames.Count];

			for(int i = 0; i < _itemNames.Count; i++)
			{
				GameObject item = (GameObject)Instantiate(_buttonPrefab);
				_buttons[i] = item.GetComponent<WindowsTestButton>();
				// The index is cast to WindowType, which relies on the enum's values running 0, 1,
				// 2 in the order Enum.GetNames lists them; labels are 1-based, so index 0 gets "1
				// " plus the first name.
				_buttons[i].Initalize((WindowType)i, (i + 1).ToString() + " " + _itemNames[i]); 

				Transform itemTransform = item.GetComponent<Transform>();
				itemTransform.SetParent(_content);
				itemTransform.localPosition = _spawnPosition;
				// Buttons are spaced 100 units apart starting at y = -71, so the third sits at
				// -271.
				_spawnPosition += new Vector3(0, -100, 0);
			}

			// After n buttons the spawn y is -71 - 100n, so the content length grows by 71 + 100n;
			// three buttons add 371.
			_area.ContentLength -= _spawnPosition.y;
			_initalized = true;
		}

		// Handlers are added on every enable, the first included, and removed in OnDisable, so
		// each button has one handler while active.
		if (_buttons != null)
		{
			foreach(WindowsTestButton button in _buttons)
			{
				button.OnButtonPressed += OnButtonPressed;
			}
		}

		_exitButton.OnClickUIItem += OnExitButtonPressed;
	}

	private void OnDisable()
	{
		foreach(WindowsTestButton button in _buttons) 
		{
			button.OnButtonPressed -= OnButtonPressed;
		}

		_exitButton.OnClickUIItem -= OnExitButtonPressed;
	}

	private void OnExitButtonPressed(tk2dUIItem obj)
	{
		Application.LoadLevel("menu");
	}

	private void OnButtonPressed(WindowType type)
	{
		// The returned window is cast to the class expected for its type; types not listed here
		// open without an Init call.
		BaseWindow window = _windowsController.ShowWindow(type);
		switch (type)
		{
			case WindowType.Mail:
				(window as MailWindow).Init(result => { }, true);
				break;
			case WindowType.WinLevel:
				EndBattleResult battleResult = new EndBattleResult();
				battleResult.levelWinData = new LevelEndData();
				battleResult.levelWinData.IsWin = true;
				battleResult.levelWinData.Points = 10000;
				(window as WinWindow).Init(battleResult, (result) => {});
				break;
			case WindowType.Champion:
				FriendsBestScore bestScore = new FriendsBestScore();
				bestScore.Level = 0;
				bestScore.Season = 0;
				bestScore.LevelInfo = new List<FriendsLevelInfo>();
				bestScore.LevelInfo.Add(new FriendsLevelInfo {Uid = "1", Score = 100});
				bestScore.LevelInfo.Add(new FriendsLevelInfo {Uid = "2", Score = 101});
				bestScore.LevelInfo.Add(new FriendsLevelInfo {Uid = "3", Score = 102});
				(window as ChampionWindow).Init(bestScore, () => { }, true);
				break;
			case WindowType.OpenBag:
				(window as OpenBagWindow).Init(0, 0, true);
				break;
			case WindowType.SeasonDescription:
				(window as SeasonDescriptionWindow).Init(1, true);
				break;
			case WindowType.InviteFriends:
				(window as SelectFriendsWindow).Init(SelectFriendsWindowType.RequestFood, true);
				break;
			case WindowType.Offers:
				(window as OfferWindow).Init(TellaVio.OfferType.Double, null);
				break;
			case WindowType.Error:
				(window as ErrorWindow).Init(ErrorWindow.ErrorWindowType.PaymentFailed);
				break;
			case WindowType.EverydayGift:
				(window as EverydayGiftWindow).Init(_dayGift);
				break;
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.UpArrow))
		{
			_dayGift++;
			Debug.Log(_dayGift);
		}

		if (Input.GetKeyDown(KeyCode.DownArrow))
		{
			_dayGift--;
			Debug.Log(_dayGift);
		}
	}
}
