/*
 * Runs the lightning bonus. After a field selection, it places itself over the chosen column, asks
 * the field for the items to destroy, and plays a sprite animation whose events destroy those
 * items one at a time from the front. It finishes only after the animation has completed and the
 * field has signalled OnTilesDestroyed, in either order. It then reports the end to the field,
 * runs the end callback and hides.
 */
using UnityEngine;
using System.Collections.Generic;

public class MagicWand : MonoBehaviour 
{
	private System.Action _onMoveFinished;
	public FieldController FieldController;
	private List<BaseItem> _destroyList;
	private float _maxDistance;
	private bool _isTileDestroyed;
	private bool _isUsePointPassed;
	
	public tk2dSpriteAnimator SpriteAnimator;
	
	public void Use(System.Action onEndUse, System.Action onStartUse)
	{
		// Both completion flags are cleared on each use, so Finish waits for this use's own two
		// signals.
		_isTileDestroyed = false;
		_isUsePointPassed = false;
		
		SelectionFilter filter = new SelectionFilter();
		filter.IncludeBlock = true;
		filter.IncludeSuperLong = true;
		// Block, super-long and ice items can be selected.
		filter.IncludeIce = true;
		
		FieldController.PrepareSelectionMode( 
			(SelectableItem selectedItem)=> 
			{ 
				Run(selectedItem, onEndUse, onStartUse); 
			}, 
			filter );
	}
	
	private void Run(SelectableItem item, System.Action onEndUse, System.Action onStartUse)
	{
		if(item == null)
		{
			if(onEndUse != null)
			{
				onEndUse();
			}
			return;
		}
		
		if(onStartUse != null)
		{
			onStartUse();
		}
		
		SoundManager.PlaySound(SoundType.game_booster_lightning);
		
		Vector3 pos = GetPostitionByItemCoords(item.Coords);
		// Only the column's x is used; the effect sits at local y 0 and keeps its own z.
		transform.localPosition = new Vector3(pos.x, 0.0f, transform.localPosition.z);
		gameObject.SetActive(true);
		_onMoveFinished = onEndUse;
		_destroyList = FieldController.UseMagicWand(item.Coords, this);
		if(SpriteAnimator != null)
		{
			// The handlers are assigned rather than added, so each use replaces the previous ones.
			SpriteAnimator.AnimationCompleted = OnAnimationSpriteFinished;
			SpriteAnimator.AnimationEventTriggered = OnAnimationSpriteTrigger;
			SpriteAnimator.gameObject.SetActive(true);
			SpriteAnimator.Play("Lightning");
			// A paused animator is resumed so the clip actually plays.
			if(SpriteAnimator.Paused)
			{
				SpriteAnimator.Resume();
			}
		}
	}
	
	private void OnAnimationSpriteFinished(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		SpriteAnimator.gameObject.SetActive(false);
		_isUsePointPassed = true;
		Finish();
	}
	
	private void OnAnimationSpriteTrigger(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip, int currentFrame)
	{
		// Every event destroys the front item, and an event on frame 0 destroys two more, so the
		// first strike removes up to three. Once the list is empty, these calls do nothing.
		DestroyFirstItem();
		if(currentFrame == 0)
		{
			DestroyFirstItem();
			DestroyFirstItem();
		}
	}
	
	private void DestroyFirstItem()
	{
		if(_destroyList.Count > 0)
		{
			BaseItem item = _destroyList[0];
			_destroyList.Remove(item);
			FieldController.ReportDolphinCollides(item);
		}
	}
	
	private void Finish()
	{
		// Called by both signals; it goes ahead only after both flags are set.
		if(_isTileDestroyed && _isUsePointPassed)
		{
			FieldController.ReportDolphinFinished();
			_onMoveFinished();
			gameObject.SetActive(false);
		}
	}
	
	public void OnTilesDestroyed()
	{
		_isTileDestroyed = true;
		Finish();
	}
	
	private Vector3 GetPostitionByItemCoords(ItemCoords coords)
	{
		float x = coords.I * Constants.CELL_SIZE;
		float y = coords.J * -Constants.CELL_SIZE;
		return new Vector3(x, 400.0f, 0.0f);
	}
}
