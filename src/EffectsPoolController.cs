/*
 * Keeps inactive effect instances in one list and hands them out by EffectType. _lastItemIndex
 * maps each type to the list index of its most recently stored instance. Prepare fills the list
 * ahead of time. GetFreeItem activates and removes that entry, or creates a new instance when none
 * is stored. ReleaseItem deactivates an effect under PoolParent and appends it again.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class EffectsPoolController : MonoBehaviour
{
	public Transform PoolParent;
	public EffectItemData[] Effects;

	private List<BaseEffect> _pool;
	private Dictionary<EffectType, int> _lastItemIndex;

	public EffectsPoolController()
	{
		_pool = new List<BaseEffect>();
		_lastItemIndex = new Dictionary<EffectType, int>();
	}

	/// <summary>
	/// Entries without a prefab are skipped, so a type with only such entries is treated as unknown
	/// and GetFreeItem returns null for it.
	/// </summary>
	private EffectItemData GetEffectData(EffectType type)
	{
		for (int i = 0; i < Effects.Length; i++)
		{
			if (Effects[i] != null && Effects[i].Prefab != null)
			{
				if (Effects[i].Type == type) return Effects[i];
			}
		}

		return null;
	}

	public void Prepare(EffectType type, int size)
	{
		EffectItemData data = GetEffectData(type);
		if (data != null)
		{
			for (int i = 0; i < size; i++)
			{
				BaseEffect item = CreateItem(data);
				if (_lastItemIndex.ContainsKey(data.Type))
				{
					_lastItemIndex[data.Type] = _pool.Count;
				}
				else
				{
					_lastItemIndex.Add(data.Type, _pool.Count);
				}
				_pool.Add(item);
			}
		}
	}

	private BaseEffect CreateItem(EffectItemData effectData)
	{
		BaseEffect effect = Instantiate(effectData.Prefab) as BaseEffect;
		effect.Init(this);
		effect.Deactivate(PoolParent);

		return effect;
	}

	private void FindLastIndex(EffectType type)
	{
		for (int i = _pool.Count - 1; i >= 0; i--)
		{
			if (_pool[i] != null && _pool[i].Type == type)
			{
				if (_lastItemIndex.ContainsKey(type))
				{
					_lastItemIndex[type] = i;
				}
				else
				{
					_lastItemIndex.Add(type, i);
				}
				return;
			}
		}

		if (_lastItemIndex.ContainsKey(type))
		{
			_lastItemIndex.Remove(type);
		}
	}

	public BaseEffect GetFreeItem(EffectType type)
	{
		EffectItemData data = GetEffectData(type);

		if (data == null) return null;

		if (_lastItemIndex.ContainsKey(type))
		{
			int index = _lastItemIndex[type];
			BaseEffect effect = _pool[index];

			effect.Activate();
			_pool.RemoveAt(index);
			// Removal shifts later entries down by one, so every stored index above it drops too;
			// with [A, B, A] and B taken at 1, A's index 2 becomes 1. The keys are copied first
			// because the dictionary is written inside the loop.
			List<EffectType> keys = new List<EffectType>(_lastItemIndex.Keys);
			foreach (EffectType key in keys)
			{
				if (_lastItemIndex[key] > index) _lastItemIndex[key]--;
			}
			// Rescans from the end for another instance of this type, or drops the key when none
			// is left.
			FindLastIndex(type);

			return effect;
		}
		else
		{
			BaseEffect effect = CreateItem(data);

			effect.Activate();

			return effect;
		}
	}

	public void ReleaseItem(BaseEffect effect)
	{
		effect.Deactivate(PoolParent);

		if (_lastItemIndex.ContainsKey(effect.Type))
		{
			_lastItemIndex[effect.Type] = _pool.Count;
		}
		else
		{
			_lastItemIndex.Add(effect.Type, _pool.Count);
		}

		_pool.Add(effect);
	}
}

[System.Serializable]
public class EffectItemData
{
	public EffectType Type;
	public BaseEffect Prefab;
}
