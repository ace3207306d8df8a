/*
 * Drives the pull-to-change-season gesture at the map's top and bottom edges by moving a top or
 * bottom cloud sprite with the mouse, fading and animating arrow hints, and requesting a season
 * switch once a sprite is pulled its full distance. A host calls Start once, Reset on press and
 * release, UpdateTop or UpdateBottom while the map is clamped at an edge, and Update every frame.
 * _isDragTop and _isDragBottom hold each edge's state (0 idle, 1 pulling, 2 fully pulled, -1
 * sliding back), and _isSeasonChange runs the switch (1 requested, 2 in progress). The switch ends
 * through FireSwitchCurrentSeason and then ResetSeasonChange, which restore idle state.
 */
using System;
using System.Collections;
using UnityEngine;

[Serializable]
public class MapChangeSeasonsController
{
	/// <summary>
	/// Arrow scale: a pull counts from 0 to 100 here, so 100 means fully shown, and a sprite starts
	/// showing the arrow once it is within 100 units of its maximum distance.
	/// </summary>
	private const float SHOW_ARROW_DELTA = 100f;

	#region Inspector Settings

	public float ReturnSpeed = 180f;
	public float TopMaxDragDistance = 40f;
	public float BottomMaxDragDistance = 40f;
	/// <summary>
	/// Read by nothing in the shown code.
	/// </summary>
	public float MinTimeDragToPull = 0.2f;

	public GameObject TopSprite;
	public GameObject BottomSprite;

	public GameObject CloudsTopGroup;
	public GameObject CloudsBottomGroup;

	public tk2dSprite ArrowTopSprite;
	public Animator ArrowTopAnimator;
	public tk2dSprite ArrowBottomSprite;
	public Animator ArrowBottomAnimator;

	public GameObject RelatedTarget;

	public Animator SwitchCurrentSeasonAnimator;

	#endregion

	#region Changing Season State

	/// <summary>
	/// Raised from FireSwitchCurrentSeason when the top sprite was fully pulled; the decrease event
	/// is raised for the bottom sprite.
	/// </summary>
	public event Action OnIncreaseSeason;
	public event Action OnDecreaseSeason;

	private bool _isDrag;
	private int _isDragTop;
	private int _isDragBottom;

	private Vector3 _lastDragMousePosition;
	private Vector3 _startDragCloudsGroupPosition;
	private Vector3 _startDragTopCloudsGroupPosition;
	private float _mouseDistance;
	/// <summary>
	/// One pull distance shared by both edges, measured from the sprites' start positions and kept
	/// within 0 and the edge's maximum.
	/// </summary>
	private float _dragDistance;
	private float _moveDistance;
	private float _dragValue;

	private int _isSeasonChange;
	private float _dragTime;

	#endregion

	#region Methods

	public void Start()
	{
		// These start positions are the base for every later sprite placement, so Start must run
		// before Update.
		_startDragCloudsGroupPosition = BottomSprite.transform.localPosition;
		_startDragTopCloudsGroupPosition = TopSprite.transform.localPosition;

		if (ArrowTopAnimator != null)
			ArrowTopAnimator.SetBool("Active", false);

		if (ArrowBottomSprite != null)
		{
			Color color = ArrowBottomSprite.color;
			color.a = 0;
			ArrowBottomSprite.color = color;
		}

		if (ArrowBottomAnimator != null)
			ArrowBottomAnimator.SetBool("Active", false);
	}

	public void Reset(bool isDrag)
	{
		// A press or release during a season switch is ignored, so the switch cannot be cancelled
		// by input.
		if (_isSeasonChange > 0) return;

		_isDrag = isDrag;

		if (isDrag)
		{
			// Only pulling states are cleared; a sprite already sliding back (-1) keeps sliding
			// until UpdateTop or UpdateBottom grabs it again.
			if (_isDragTop > 0) _isDragTop = 0;

			if (_isDragBottom > 0) _isDragBottom = 0;

			_dragTime = 0f;

			// Stored so the first Update of the drag measures movement from the press point
			// instead of an older position.
			_lastDragMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
		}
		else
		{
			// Releasing mid-pull starts the slide back, while a fully pulled state (2) is kept so
			// Update turns it into a season change request.
			if (_isDragTop == 1) _isDragTop = -1; // Обратный сброс

			if (_isDragBottom == 1) _isDragBottom = -1; // Обратный сброс
		}
	}

	public void UpdateTop()
	{
		if (TopSprite == null) return;

		// Called each frame the map is held at its edge; this also takes hold of a sprite that is
		// sliding back (-1).
		if (_isDragTop <= 0) _isDragTop = 1;

		_lastDragMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
	}

	public void UpdateBottom()
	{
		if (BottomSprite == null) return;

		if (_isDragBottom <= 0) _isDragBottom = 1;

		_lastDragMousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
	}


	public bool IsNeedToReturnClouds()
	{
		if (_isDragBottom > 0 || _isDragTop > 0 || _isDragTop > 0 || _isDragBottom > 0 || _isForceAnimation)
		{
			return true;
		}

		return false;
	}

	public void FireSwitchCurrentSeason()
	{
		// A fully pulled top sprite means the next season; a bottom one means the previous season.
		if (_isDragTop == 2)
		{
			if (OnIncreaseSeason != null)
				OnIncreaseSeason();

			if (SwitchCurrentSeasonAnimator != null)
			{
				// With an animator the switch is finished by clearing the bool; without one
				// SeasonChange starts the slide back right away.
				SwitchCurrentSeasonAnimator.SetBool("OpenNext", false);
			}
			else
			{
				SeasonChange();
			}
		}
		else if (_isDragBottom == 2)
		{
			if (OnDecreaseSeason != null)
				OnDecreaseSeason();

			if (SwitchCurrentSeasonAnimator != null)
				SwitchCurrentSeasonAnimator.SetBool("OpenPrev", false);
			else
				SeasonChange();
		}
	}


	public void SeasonChange()
	{
		// Both sprites slide back from their current distance, and the season change request is
		// cleared so Update runs the drag code again.
		_isDragTop = -1;
		_isDragBottom = -1;
		_isSeasonChange = 0;
	}


	public void ResetSeasonChange()
	{
		if (SwitchCurrentSeasonAnimator != null)
			SwitchCurrentSeasonAnimator.enabled = false;

		// Restores both sprites in one step, skipping the slide back.
		TopSprite.transform.localPosition = _startDragTopCloudsGroupPosition;
		BottomSprite.transform.localPosition = _startDragCloudsGroupPosition;

		if (_isDragTop == 2)
		{
			CloudsBottomGroup.transform.localPosition = Vector3.zero;
		}

		// With both states at 0, the UpdateArrow(0) below touches no arrows and only moves
		// RelatedTarget back to (0, 0).
		_isDragTop = 0;
		_isDragBottom = 0;
		_isSeasonChange = 0;

		_dragDistance = 0;


		ArrowTopSprite.gameObject.SetActive(true);
		ArrowBottomSprite.gameObject.SetActive(true);

		UpdateArrow(0);
	}

	public void Update()
	{
		if (_isSeasonChange > 0)
		{
			// The switch starts once: the counter moves to 2, and Update then returns early every
			// frame until SeasonChange or ResetSeasonChange sets it back to 0.
			if (_isSeasonChange == 1)
			{
				_isSeasonChange++;

				if (SwitchCurrentSeasonAnimator != null)
				{
					if (_isDragTop == 2)
					{
						// The arrow of the other edge is hidden while the next-season animation
						// plays; ResetSeasonChange shows it again.
						ArrowBottomSprite.gameObject.SetActive(false);
						SwitchCurrentSeasonAnimator.SetBool("OpenNext", true);
					}
					else if (_isDragBottom == 2)
					{
						ArrowTopSprite.gameObject.SetActive(false);
						SwitchCurrentSeasonAnimator.SetBool("OpenPrev", true);
					}
				}
				else
				{
					FireSwitchCurrentSeason();
				}
			}

			return;
		}

		// Счётчик времени
		if (_isDrag)
			_dragTime += Time.deltaTime;

		if (_isDrag)
		{
			if (_isDragBottom != 0 || _isDragTop != 0)
			{
				Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
				// World-space vertical mouse movement since the last frame; it is measured only
				// during a drag while an edge is not idle.
				_mouseDistance = mousePosition.y - _lastDragMousePosition.y;
				_lastDragMousePosition = mousePosition;
			}
		}


		if (!_isDrag)
		{
			// After release, a fully pulled edge requests the season change for the next frame.
			if (_isDragTop >= 2)
			{
				_isSeasonChange = 1;
			}

			if (_isDragBottom >= 2)
			{
				_isSeasonChange = 1;
			}
		}

		// верх
		if (_isDragTop >= 1)
		{
			// Subtracting means a downward mouse move lengthens the top pull, and the top sprite
			// is then moved down by the same distance.
			_dragDistance -= _mouseDistance;

			if (_dragDistance > TopMaxDragDistance)
				_dragDistance = TopMaxDragDistance;

			if (_dragDistance < 0)
				_dragDistance = 0;

			if (TopMaxDragDistance - _dragDistance <= SHOW_ARROW_DELTA)
			{
				// The two SHOW_ARROW_DELTA factors cancel. Example with TopMaxDragDistance 40 and
				// a pull of 20: 40 - 20 = 20, and 100 - 20 = 80 goes to UpdateArrow; at a pull of
				// 40 the value is 100.
				UpdateArrow((SHOW_ARROW_DELTA - (TopMaxDragDistance - _dragDistance)) * SHOW_ARROW_DELTA / SHOW_ARROW_DELTA);
			}

			Vector3 newPos = TopSprite.transform.localPosition;
			newPos.y = _startDragTopCloudsGroupPosition.y - _dragDistance;
			TopSprite.transform.localPosition = newPos;

			// Reaching the maximum arms the switch; moving back below it returns to pulling (1).
			// With the default maximum of 40 the second check is always true.
			if (_dragDistance >= TopMaxDragDistance)
			{
				_isDragTop = 2;
			}
			else if (_dragDistance <= SHOW_ARROW_DELTA - 5)
			{
				_isDragTop = 1;
			}
		}
		else if (_isDragTop < 0) // Обратное перемещение
		{
			// Example: at ReturnSpeed 180 a full 40-unit pull returns in about 0.22 seconds, after
			// which the edge is idle again.
			_dragDistance -= ReturnSpeed * Time.deltaTime;

			if (_dragDistance <= 0)
			{
				_dragDistance = 0;
				_isDragTop = 0;
			}

			if (TopMaxDragDistance - _dragDistance <= SHOW_ARROW_DELTA)
			{
				UpdateArrow((SHOW_ARROW_DELTA - (TopMaxDragDistance - _dragDistance)) * SHOW_ARROW_DELTA / SHOW_ARROW_DELTA);
			}

			Vector3 newPos = TopSprite.transform.localPosition;
			newPos.y = _startDragTopCloudsGroupPosition.y - _dragDistance;
			TopSprite.transform.localPosition = newPos;
		}

		// низ

		if (_isDragBottom >= 1)
		{
			// Adding means an upward mouse move lengthens the bottom pull, and the bottom sprite
			// rises by the same distance.
			_dragDistance += _mouseDistance;

			if (_dragDistance > BottomMaxDragDistance)
				_dragDistance = BottomMaxDragDistance;

			if (_dragDistance < 0)
				_dragDistance = 0;

			if (BottomMaxDragDistance - _dragDistance <= SHOW_ARROW_DELTA)
			{
				UpdateArrow((SHOW_ARROW_DELTA - (BottomMaxDragDistance - _dragDistance)) * SHOW_ARROW_DELTA / SHOW_ARROW_DELTA);
			}
			else
			{
				// Outside the arrow range the arrow is hidden instead of keeping its last value.
				UpdateArrow(0);
			}

			Vector3 newPos = BottomSprite.transform.localPosition;
			newPos.y = _startDragCloudsGroupPosition.y + _dragDistance;
			BottomSprite.transform.localPosition = newPos;

			if (_dragDistance >= BottomMaxDragDistance)
			{
				_isDragBottom = 2;
			}
			else if (_dragDistance <= SHOW_ARROW_DELTA - 5)
			{
				_isDragBottom = 1;
			}
		}
		else if (_isDragBottom < 0) // Обратное перемещение
		{
			_dragDistance -= ReturnSpeed * Time.deltaTime;

			if (_dragDistance <= 0)
			{
				_dragDistance = 0;
				_isDragBottom = 0;
			}

			if (BottomMaxDragDistance - _dragDistance <= SHOW_ARROW_DELTA)
			{
				UpdateArrow((SHOW_ARROW_DELTA - (BottomMaxDragDistance - _dragDistance)) * SHOW_ARROW_DELTA / SHOW_ARROW_DELTA);
			}
			else
			{
				UpdateArrow(0);
			}

			Vector3 newPos = BottomSprite.transform.localPosition;
			newPos.y = _startDragCloudsGroupPosition.y + _dragDistance;
			BottomSprite.transform.localPosition = newPos;
		}

		if (SwitchCurrentSeasonAnimator != null && !SwitchCurrentSeasonAnimator.enabled)
		{
			// ResetSeasonChange disables the animator, and it is turned on again here on the next
			// frame that is not inside a season switch.
			SwitchCurrentSeasonAnimator.enabled = true;
		}
	}

	/// <summary>
	/// While true, IsNeedToReturnClouds reports true, so the scroll controller stops scrolling the
	/// map during the forced pull.
	/// </summary>
	public bool _isForceAnimation;

	public IEnumerator ForceIncreaseSeason()
	{
		_isForceAnimation = true;

		Vector3 pos = TopSprite.transform.localPosition;
		// The target is the top sprite's fully pulled position, TopMaxDragDistance below where it
		// is now.
		Vector3 target = pos - new Vector3(0, TopMaxDragDistance);

		float distance = (TopSprite.transform.localPosition - target).magnitude;

		while (distance > 1f)
		{
			yield return null; // Ожидание перемещения

			distance = (TopSprite.transform.localPosition - target).magnitude;
			// Moves 750 units per second and stops within 1 unit of the target. Example: 40 units
			// take about three frames at 60 frames per second.
			TopSprite.transform.localPosition = Vector3.MoveTowards(TopSprite.transform.localPosition, target, Time.deltaTime * 750f);
		}

		// Marks the top edge as fully pulled and requests the switch, so Update treats it like a
		// finished manual pull.
		_isDragTop = 2;
		_isSeasonChange = 1;
		_isForceAnimation = false;
	}

	#endregion

	private void UpdateArrow(float showPercent)
	{
		if (_isDragBottom != 0)
		{
			// Обновление прозрачности спрайта стрелочки

			if ( ArrowBottomSprite ) 
			{
				Color color = ArrowBottomSprite.color;
				// Maps the 0–100 value to 0–1 opacity. For example, 80 gives an opacity of 0.8.
				color.a = showPercent / SHOW_ARROW_DELTA;
				ArrowBottomSprite.color = color;
			} 

			if (ArrowBottomAnimator != null)
			{
				// The arrow animation runs only at a full 100, meaning the sprite is pulled all
				// the way.
				if (showPercent >= SHOW_ARROW_DELTA)
					ArrowBottomAnimator.SetBool("Active", true);
				else
					ArrowBottomAnimator.SetBool("Active", false);
			}
		}

		if (_isDragTop != 0 && ArrowTopAnimator != null)
		{
			if (showPercent >= SHOW_ARROW_DELTA)
				ArrowTopAnimator.SetBool("Active", true);
			else
				ArrowTopAnimator.SetBool("Active", false);
		}

		if ( RelatedTarget != null )
		{
			// The target moves down by the same value, from 0 to -100.
			RelatedTarget.transform.localPosition = new Vector3 (0, -showPercent);
		}
	}

	public void ReportNextSeasonNotReady(bool isReady)
	{
		// Passes the flag to the animator; this method requires SwitchCurrentSeasonAnimator to be
		// assigned.
		SwitchCurrentSeasonAnimator.SetBool("NextSeasonReady", isReady);
	}
}
