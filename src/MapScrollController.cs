/*
 * Scrolls the map vertically with a mouse drag measured in screen fractions and keeps it between
 * GetMaxHeight and 0. After release the map keeps moving and slows down. While the map is held at
 * an edge, the drag passes to MapChangeSeasonsController as a pull on the top or bottom clouds.
 * The map does not scroll while windows are open, in tutorial mode, or while the clouds are pulled
 * or returning. The seasons controller is updated every frame, its season events are passed on,
 * and the map position is saved on disable and restored on start.
 */
using UnityEngine;
using System;

public class MapScrollController : MonoBehaviour
{
	private const float ADD_SPEED_FACTOR = 2f;		// Коэффициент силы добавочной скорости при отводе мыши
	private const float LOW_PANEL_HEIGHT = 0;		// Высота нижней границы экрана в координатах уровней

	/// <summary>
	/// Turns a fraction of the screen into map units. For example, moving 0.01 of the screen height
	/// scrolls 12 units.
	/// </summary>
	private float _scrollFactor = 1200f;

	private bool _isDrag;

	#region Inspector Settings
	
	public Transform MainTransform;
	public Transform BackgroundTransform;

	public tk2dCamera tk2dMainCamera;
	public MapGUIController MapGUIController;		// Контроллер GUI карты

	public ParallaxController TopCloudsParallax;	// Верхние облачка
	public ParallaxController BottomCloudsParallax;	// Нижние облачка
	public MapChangeSeasonsController SeasonsController;

	public Transform CloudsGroup;
	
	#endregion

	// ########## СМЕНА СЕЗОНОВ ##########

	public event Action OnIncreaseSeason;
	public event Action OnDecreaseSeason;

	private Vector3 _prevMousePosition;
	private Vector3 _deltaMousePosition;

	private float _additionalSpeed;
	/// <summary>
	/// Sums the recent per-frame movement (each scaled by frame time) and decays every frame, so
	/// the speed after release reflects recent motion rather than the whole drag.
	/// </summary>
	private Vector3 _deltaChange;

	// ############################################################

	//Old Interface
	private Vector3 _lastActiveButtonPostiton;
	
	private bool _isTutorialMode;


	/// <summary>
	/// Set from ReportNextSeasonNotReady; while false, a season switch shows the coming-soon
	/// controls.
	/// </summary>
	private bool _isNextSeasonReady;


	#region Methods

	private void Start()
	{
		// Uses a position that was saved earlier or set by ChangePrevPostition, so
		// ChangePrevPostition only has an effect if it is called before Start.
		GoToDefaultPosition();
		if(SeasonsController != null)
		{
			SeasonsController.Start();
		}
	}

	private void OnEnable()
	{
		SeasonsController.OnIncreaseSeason += SeasonsController_OnIncreaseSeason;
		SeasonsController.OnDecreaseSeason += SeasonsController_OnDecreaseSeason;
	}

	private void OnDisable()
	{
		SeasonsController.OnIncreaseSeason -= SeasonsController_OnIncreaseSeason;
		SeasonsController.OnDecreaseSeason -= SeasonsController_OnDecreaseSeason;

		// Saved so that GoToDefaultPosition can restore the same scroll position the next time.
		UserDataHolder.PreviousMapPosition = MainTransform.localPosition;
	}

	void SeasonsController_OnIncreaseSeason ()
	{
		// Stops the movement after release so the new season's map does not keep scrolling.
		_additionalSpeed = 0;

		if ( OnIncreaseSeason != null )
			OnIncreaseSeason();
	}

	void SeasonsController_OnDecreaseSeason ()
	{
		_additionalSpeed = 0;

		if ( OnDecreaseSeason != null )
			OnDecreaseSeason();
	}

	private void Update()
	{
		if(Input.GetMouseButtonDown(0))
		{
			Vector3 mousePos = RecalculateMousePosition();
			// A press in the lowest tenth of the screen does not start a drag.
			if(IsCanStartDrag(mousePos))
			{
				_prevMousePosition = mousePos;
				_isDrag = true;

				#region Change Season Logic

				// Сброс параметров смены времени года
				_additionalSpeed = 0;
				_deltaChange = Vector3.zero;
				SeasonsController.Reset(true);

				#endregion
			}
		}

		// Отход от мыши -> скорость слоёв увеличивается
		if(Input.GetMouseButtonUp(0))
		{
			if ( _isDrag == true )
				_additionalSpeed = _deltaChange.y * _scrollFactor * ADD_SPEED_FACTOR;

			_isDrag = false;

			#region Change Season Logic

			// Сброс параметров смены времени года
			SeasonsController.Reset(false);

			#endregion
		}

		// While the seasons controller is pulling or returning clouds, the map stays still and
		// only the clouds move.
		if(IsCanDrag() && SeasonsController.IsNeedToReturnClouds() == false)
		{
			// пользователь переключающий мышку не перемещая её
			if(_isDrag == true)
			{
				Vector3 mousePos = RecalculateMousePosition ();
				// The previous position minus the current one is positive when the mouse moves
				// down, so the map moves the opposite way (-delta).
				_deltaMousePosition = _prevMousePosition - mousePos;
				_prevMousePosition = mousePos;

				// Добавочная скорость для плавного замедлении при отведении мыши
				_deltaChange += _deltaMousePosition * Time.deltaTime;
				
				Vector3 delta = new Vector3(0, _deltaMousePosition.y, 0) * _scrollFactor;

				// Движение вниз
				if(_deltaMousePosition.y > 0) 
				{
					// The map's y is never below GetMaxHeight; the move is only made if it stays
					// above that limit.
					if(MainTransform.localPosition.y - delta.y > GetMaxHeight())	// Отклонение от верхней точки
					{
						MainTransform.Translate(-delta);
					}
					else
					{
						MainTransform.localPosition = new Vector3(0, GetMaxHeight(), MainTransform.localPosition.z);

						// Held at this edge, a further drag pulls the top clouds, unless the
						// current season is already the last one.
						if(MapGUIController.GetCurrentSeason() < Constants.MAX_SEASON_COUNT)
							SeasonsController.UpdateTop();
					}
				}

				// Движение вверх
				if(_deltaMousePosition.y < 0)
				{
					if(MainTransform.localPosition.y - delta.y < LOW_PANEL_HEIGHT)	// Отклонение от нижней точки
					{
						MainTransform.Translate(-delta);
					}
					else
					{
						MainTransform.localPosition = new Vector3(0, LOW_PANEL_HEIGHT, MainTransform.localPosition.z);

						// Held at y = 0, a further drag pulls the bottom clouds, unless the
						// current season is the first one (0).
						if(MapGUIController.GetCurrentSeason() > 0)
							SeasonsController.UpdateBottom();
					}
				}

				// Плавное замедление при отведении мыши
				_deltaChange = Vector3.Lerp(_deltaChange, Vector3.zero, Time.deltaTime * 10f);
			}
			// Отводим мышку от карты
			else if(Mathf.Abs(_additionalSpeed) > 0.1f)
			{
				// Движение вниз
				if(_additionalSpeed > 0) 
				{
					if(MainTransform.localPosition.y - _additionalSpeed > GetMaxHeight())	// Отклонение от верхней точки
					{
						MainTransform.localPosition -= new Vector3 (0, _additionalSpeed, 0);
					}
					else
					{
						MainTransform.localPosition = new Vector3(0, GetMaxHeight(), MainTransform.localPosition.z);
					}
				}

				// Движение вверх
				if(_additionalSpeed < 0)
				{
					if(MainTransform.localPosition.y - _additionalSpeed < LOW_PANEL_HEIGHT)	// Отклонение от нижней точки
					{
						MainTransform.localPosition -= new Vector3 (0, _additionalSpeed, 0);
					}
					else
					{
						MainTransform.localPosition = new Vector3(0, LOW_PANEL_HEIGHT, MainTransform.localPosition.z);
					}
				}

				// Плавное замедление после отведения мыши
				_additionalSpeed = Mathf.Lerp(_additionalSpeed, 0f, Time.deltaTime * 2f);
			}
		}

		// Runs even when scrolling is blocked, so cloud returns and season switches keep moving.
		SeasonsController.Update();
	}

	private bool IsCanStartDrag(Vector3 mousePos)
	{
		if(mousePos.y > 0.1f)
			return true;

		return false;
	}
	
	private Vector3 RecalculateMousePosition()
	{
		// Scales the mouse to 0–1 on each axis, so drag amounts do not depend on screen size.
		return new Vector3(Input.mousePosition.x / Screen.width, Input.mousePosition.y / Screen.height, 0);
	}

	// Проверка на возможность скроллинга экрана (всплывающие окна и т.д.)
	private bool IsCanDrag()
	{
		return (AppController.GetInstance().WindowsController.WindowsCount() == 0) && _isTutorialMode == false;
	}

	// Получение максимального вертикального перемещения 
	private float GetMaxHeight()
	{
		// The lowest y the map can reach. Example: with a screen height of 1080 the limit is -840,
		// so y stays between -840 and 0.
		return -1920f + tk2dMainCamera.ScreenExtents.height; 
	}

	#endregion

	public void ChangePrevPostition(Vector3 lastActiveButtonPostition)
	{
		_lastActiveButtonPostiton = lastActiveButtonPostition;
	}

	public void GoToDefaultPosition()
	{
		// Vector3.zero counts as no value for both the saved position and the button position.
		if ( UserDataHolder.PreviousMapPosition != Vector3.zero )
		{
			MainTransform.localPosition = UserDataHolder.PreviousMapPosition;
		}
		else if ( _lastActiveButtonPostiton != Vector3.zero )
		{
			// Puts the button at mid-screen. Example: button y 1200 and height 1080 give -1200 +
			// 540 = -660, which is kept if it is above GetMaxHeight; button y 500 gives 40, which
			// is clamped to 0.
			Vector3 point = new Vector3(0, -_lastActiveButtonPostiton.y + tk2dMainCamera.ScreenExtents.height / 2, MainTransform.localPosition.z);

			if(point.y < GetMaxHeight())
			{
				MainTransform.localPosition = new Vector3(0, GetMaxHeight(), MainTransform.localPosition.z);
			}
			else if(point.y < 0f)
			{
				MainTransform.localPosition = new Vector3(0, point.y, MainTransform.localPosition.z);
			}
			else
			{
				MainTransform.localPosition = new Vector3(0, 0f, MainTransform.localPosition.z);
			}
		}
	}
	
	public void OnTutorialModeStart()
	{
		_isTutorialMode = true;
	}
	
	public void OnTutorialModeEnd()
	{
		_isTutorialMode = false;
	}



	// ########## СМЕНА СЕЗОНОВ ##########


	protected void OnChangeSeasonOverlay(int increaseSeason)
	{
		if ( CloudsGroup != null )
			CloudsGroup.transform.parent = CloudsGroup.transform.parent.parent;

		if ( TopCloudsParallax != null ) 
			TopCloudsParallax.enabled = false;

		if ( BottomCloudsParallax != null )
			BottomCloudsParallax.enabled = false;

		SeasonsController.FireSwitchCurrentSeason();

		if(BackgroundTransform != null)
		{
			Vector3 backPos = BackgroundTransform.localPosition;
			backPos.y = 0;
			BackgroundTransform.localPosition = backPos;
		}

		if(increaseSeason == 1)
		{
			// An increase puts the map at y = 0, its lowest edge.
			MainTransform.localPosition = new Vector3 (0, 0, MainTransform.localPosition.z);
		}
		
		if ( !_isNextSeasonReady )
		{
			MapGUIController.ShowComingSoonControlls();
		} 
	}

	protected void OnChangeSeasonReady()
	{
		if ( CloudsGroup != null )
		{
			// Puts the clouds back under the map, undoing the move made in OnChangeSeasonOverlay;
			// the parallax is turned on again only after ResetSeasonChange has restored the
			// sprites.
			CloudsGroup.transform.parent = MainTransform;
			CloudsGroup.transform.localPosition = Vector3.zero;
		}

		SeasonsController.ResetSeasonChange();

		if ( TopCloudsParallax != null )
			TopCloudsParallax.enabled = true;

		if ( BottomCloudsParallax != null )
			BottomCloudsParallax.enabled = true;
	}

	public void ReportNextSeasonNotReady(bool isReady)
	{
		_isNextSeasonReady = isReady;

		SeasonsController.ReportNextSeasonNotReady(isReady);
	}

	public void ForceIncreaseSeason()
	{
		// Run on this component because the seasons controller is not a MonoBehaviour and cannot
		// start coroutines.
		StartCoroutine(SeasonsController.ForceIncreaseSeason());
	}
}
