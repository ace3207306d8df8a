using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Drives the match-3 board and owns its sub-controllers. This is the outline its callers need:
/// input is never locked, no selection mode runs, the boosters find nothing to act on and the
/// board reports are ignored.
/// </summary>
public class FieldController : MonoBehaviour
{
	public TaskController TaskController;
	public FieldSoundController SoundController;
	public FieldParticlesController ParticlesController;
	public EffectsPoolController EffectsController;
	public TilePoolController PoolController;
	public BonusesController BonusesController;

	/// <summary>
	/// Colour tiles are the FishBegin..FishEnd range.
	/// </summary>
	public static bool IsFish(ItemType type)
	{
		return type >= ItemType.FishBegin && type <= ItemType.FishEnd;
	}

	public bool GetInputLockedState()
	{
		return false;
	}

	/// <summary>
	/// Returns whether the item should show as selected.
	/// </summary>
	public bool OnItemSelect(SelectableItem item)
	{
		return false;
	}

	public void OnSelectableItemMouseEnter(SelectableItem item)
	{
	}

	/// <summary>
	/// The next selected item goes to onSelected; a null item means the selection was cancelled.
	/// </summary>
	public void PrepareSelectionMode(Action<SelectableItem> onSelected, SelectionFilter filter)
	{
	}

	public bool GetSelectionModeState()
	{
		return false;
	}

	public void EndSelectionMode()
	{
	}

	public void ForceHintItems(List<ItemCoords> coords)
	{
	}

	public bool IsOnTop(ItemCoords coords)
	{
		return false;
	}

	/// <summary>
	/// The piece lying over a back item, such as a jar.
	/// </summary>
	public BaseItem GetMainFieldItem(BaseItem backItem)
	{
		return null;
	}

	/// <summary>
	/// The back item lying under a piece, such as a box.
	/// </summary>
	public BaseItem GetBackFieldItem(BaseItem mainItem)
	{
		return null;
	}

	/// <summary>
	/// Adds the pieces of one random colour to items and returns how many were added.
	/// </summary>
	public int GetRandomColorItems(List<BaseItem> items)
	{
		return 0;
	}

	public void CountDownItem()
	{
	}

	public void ReportDownItemDestroyed()
	{
	}

	public void OnOilDamaged()
	{
	}

	public void OnBossDamaged()
	{
	}

	public void RemoveYeti(Yeti yeti)
	{
	}

	public void PrepareHoop(SelectableItem item, Tail tail)
	{
	}

	public void UseHoop(SelectableItem item)
	{
	}

	public void EndHoop()
	{
	}

	/// <summary>
	/// Returns the items the dolphin will hit, in order.
	/// </summary>
	public List<BaseItem> UseMagicWand(ItemCoords coords, MagicWand wand)
	{
		return new List<BaseItem>();
	}

	public void ReportDolphinCollides(BaseItem item)
	{
	}

	public void ReportDolphinFinished()
	{
	}

	public void UseTornado(Action onEnd)
	{
	}

	public void OnHandSelection(SelectableItem first, SelectableItem second, Hand hand)
	{
	}

	public void ReportHandAnimationStart()
	{
	}

	public void ReportHandAnimationEnd()
	{
	}

	public void EndHand()
	{
	}

	/// <summary>
	/// Returns the items the dragon will damage; onAllDestroyed runs once they are gone.
	/// </summary>
	public List<BaseItem> UseDragon(Action onAllDestroyed)
	{
		return new List<BaseItem>();
	}

	public void ReportDragonItemDamaged(BaseItem item)
	{
	}

	public void EndDragonSequence()
	{
	}
}
