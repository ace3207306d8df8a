/*
 * Runs a one-target booster: Use puts the board into selection mode and starts the sprite
 * animation, and the chosen item leads to RunHoop, which moves this object over that cell. The
 * animation event applies the effect and marks the use point, and a separate tile-destroyed report
 * sets the other flag. EndHoop runs once both flags are set, while animation completion hides the
 * object and calls the stored end callback.
 */
using UnityEngine;

public class Tail : MonoBehaviour
{
	public FieldController FieldController;
	public tk2dSpriteAnimator SpriteAnimator;
	private SelectableItem _itemToDestroy;
	private Transform _transform;
	private Vector3 _target;

	public void Use(System.Action onEndUse, System.Action onStartUse)
	{
		SelectionFilter filter = new SelectionFilter ();
		filter.IncludeBlock = true;
		filter.IncludeSuperLong = true;
		filter.IncludeIce = true;
		filter.IncludeDown = true;
		FieldController.PrepareSelectionMode (delegate(SelectableItem selectedItem) {
			RunHoop (selectedItem, onEndUse, onStartUse);
		}, filter);
		// Handlers are assigned, not added, so each use replaces whatever handlers the animator
		// held before.
		SpriteAnimator.AnimationEventTriggered = OnAnimationTriggered;
		SpriteAnimator.AnimationCompleted = OnAnimationEnds;
		SpriteAnimator.Play ();
	}

	void OnAnimationTriggered (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int value)
	{
		OnUseAnimation ();
	}

	void OnAnimationEnds (tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		OnAnimationEnds ();
	}

	private void RunHoop(SelectableItem item, System.Action onEndUse, System.Action onStartUse)
	{
		// A null selection ends the use at once through onEndUse, with no onStartUse, sound or
		// movement.
		if (item == null)
		{
			if (onEndUse != null)
			{
				onEndUse ();
			}
			return;
		}
		if (onStartUse != null)
		{
			onStartUse ();
		}
		if (_transform == null)
		{
			_transform = transform;
		}
		// Stored for OnAnimationEnds, which invokes it after hiding the object.
		_callback = onEndUse;
		gameObject.SetActive (true);
		FieldController.PrepareHoop (item, this);
		Vector3 itemPos = GetPostitionByItemCoords (item.Coords);
		// Keeps the current local z, so only x and y follow the target cell.
		_target = new Vector3 (itemPos.x, itemPos.y, _transform.localPosition.z);
		_itemToDestroy = item;
		// Reset on every use so a destroy or use-point flag left over from an earlier use cannot end
		// this one early.
		_isTileDestroyed = false;
		_isUsePointPassed = false;
		_transform.localPosition = _target;
		SoundManager.PlaySound (SoundType.game_booster_snowball);
		StartAnimation ();
	}

	void Update ()
	{

	}

	private void StartAnimation()
	{

	}

	public void OnAnimationEnds()
	{
		gameObject.SetActive (false);
		_callback.Invoke ();
	}

	public void OnUseAnimation()
	{
		FieldController.UseHoop (_itemToDestroy);
		_isUsePointPassed = true;
		Finish ();
	}

	public void OnTileDestroyed()
	{
		_isTileDestroyed = true;
		Finish ();
	}

	/// <summary>
	/// Called from both flag setters, so EndHoop runs on the second of the two reports, whichever
	/// comes first.
	/// </summary>
	private void Finish()
	{
		if (_isTileDestroyed && _isUsePointPassed)
		{
			FieldController.EndHoop ();
		}
	}

	private Vector3 GetPostitionByItemCoords(ItemCoords coords)
	{
		float xOffset = coords.I * Constants.CELL_SIZE;
		float yOffset = -coords.J * Constants.CELL_SIZE;
		return new Vector3 (xOffset, yOffset, 0);
	}

	private System.Action _onMoveFinished;
	private System.Action _callback;
	private bool _isTileDestroyed;
	private bool _isUsePointPassed;
}
