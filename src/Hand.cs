/*
 * Performs the hand bonus as two field selections. The first picks an item, which the hand flies
 * to and grabs by reparenting it. The second picks a different target, which the hand carries the
 * item to before passing both items to the field through OnHandSelection. Update moves the hand
 * toward its target each frame and fires the arrival callback. OnTileDestroyed or Reset puts the
 * item back under its old parent, hides the hand and runs the end callback, and a null pick at
 * either step goes to Reset.
 */
using UnityEngine;

public class Hand : MonoBehaviour 
{
	private bool _isNeedMove;
	public FieldController FieldController;
	private Vector3 _target;
	private Transform _transform;
	private System.Action _onHandMoved;
	public tk2dSprite MainSprite;
	
	private SelectableItem _grabedItem;
	
	private Transform _prevParent;
	
	private Transform _grabedTransform;
	
	private Vector3 _secondLocalPos;
	
	private System.Action _onUseEnds;
	private System.Action _onUseStart;
	private System.Action _onItemGrab;

	void Start()
	{
	}
	
	void Update() 
	{
		ToGrabedMoveUpdate();
	}

	private void ToGrabedMoveUpdate()
	{
		if(_isNeedMove)
		{
			// Moves at 750 units per second and stops once within 10 units, without snapping to
			// the exact target.
			float difference = (_transform.localPosition - _target).magnitude;
			if(difference > 10.0f)
			{
				_transform.localPosition = Vector3.MoveTowards(_transform.localPosition, _target, Time.deltaTime * 750);
			}
			else
			{
				_isNeedMove = false;
				if(_onHandMoved != null) 
				{
					_onHandMoved();
				}
				// The grab is told once a use, on the first flight only.
				if(_onItemGrab != null)
				{
					_onItemGrab();
					_onItemGrab = null;
				}
			}
		}
	}
	
	public void Use(System.Action onUseEnds, System.Action onUseStart, System.Action onItemGrab)
	{
		SelectionFilter filter = new SelectionFilter();
		filter.ExcludeStatic = true;
		filter.IncludeSuperLong = true;
		
		// Static items are excluded from both selections, and super-long items are allowed.
		FieldController.PrepareSelectionMode(OnItemSelected, filter);
		_onUseEnds = onUseEnds;
		_onUseStart = onUseStart;
		_onItemGrab = onItemGrab;
	}
	
	private void OnItemSelected(SelectableItem item)
	{
		if(item != null)
		{
			gameObject.SetActive(true);
			MainSprite.SetSprite("bonus_hand_1");
			StartMoveHand(item, OnHandMoved);
			_grabedItem = item;
		}
		else
		{
			Reset();
		}
	}
	
	private void StartMoveHand(SelectableItem item, System.Action onHandMoved)
	{
		FieldController.ReportHandAnimationStart();
		_transform = transform;
		Vector3 pos = GetPostitionByItemCoords(item.Coords);
		_target = new Vector3(pos.x, pos.y, _transform.localPosition.z);
		_isNeedMove = true;
		_onHandMoved = onHandMoved;
	}
	
	private void OnHandMoved()
	{
		MainSprite.SetSprite("bonus_hand_4");
		// Reparenting makes the item travel with the hand; its old parent is kept so it can be
		// restored later.
		_grabedTransform = _grabedItem.transform;
		_prevParent = _grabedTransform.parent;
		_grabedTransform.parent = _transform;
		_grabedTransform.localPosition = new Vector3(0, 0, 4);
		
		FieldController.ReportHandAnimationEnd();
		SelectionFilter filter = new SelectionFilter();
		// The grabbed item is excluded, so the second pick has to be another item.
		filter.ExcludeInstances.Add(_grabedItem);
		filter.ExcludeStatic = true;
		filter.IncludeSuperLong = true;
		
		FieldController.PrepareSelectionMode(OnSecondItemSelected, filter);
	}
	
	private void OnSecondItemSelected(SelectableItem item)
	{
		if(item != null)
		{
			// Picking the grabbed item again is ignored.
			if(item != _grabedItem)
			{
				SoundManager.PlaySound(SoundType.game_booster_snowball);
				// The start callback, which spends the bonus in BonusesController, runs only here,
				// so a use aborted before the second pick costs nothing.
				_onUseStart();
				StartMoveHand(item, ()=>{OnSecondMoved(item);});
			}
		}
		else
		{
			Reset();
		}
	}
	
	private void OnSecondMoved(SelectableItem item)
	{
		FieldController.OnHandSelection(_grabedItem, item, this);
	}
	
	/// <summary>
	/// Ends a finished hand use: it restores the item's parent and position, ends the hand on the
	/// field, hides the hand and runs the end callback.
	/// </summary>
	public void OnTileDestroyed()
	{
		_grabedTransform.parent = _prevParent;
		_grabedItem.RefreshPosition();
		FieldController.EndHand();
		gameObject.SetActive(false);
		_onUseEnds();
	}
	
	private Vector3 GetPostitionByItemCoords(ItemCoords coords)
	{
		// J grows downward on screen; for example, I=2 and J=3 give (2·CELL_SIZE, -3·CELL_SIZE).
		float x = coords.I * Constants.CELL_SIZE;
		float y = -coords.J * Constants.CELL_SIZE;
		return new Vector3(x, y, 0.0f);
	}
	
	private void Reset()
	{
		if(_grabedItem != null && _grabedTransform.parent != null)
		{
			_grabedTransform.parent = _prevParent;
			_grabedItem.RefreshPosition();
		}
		// The hand-animation end report is sent here too, matching the start reported when the
		// hand began moving.
		FieldController.ReportHandAnimationEnd();
		gameObject.SetActive(false);
		_onUseEnds();
	}
}
