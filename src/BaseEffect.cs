/*
 * Base behaviour for pooled visual effects: Play places the effect and keeps the config passed in,
 * and on completion it raises OnEffectCompleted and then returns itself to its pool or destroys
 * itself. The cached transform is filled by Deactivate, which the pool calls when it creates an
 * item, so Play and Reset expect that to have run first.
 */
using System;
using UnityEngine;

public class BaseEffect : MonoBehaviour 
{
	public event Action<BaseEffect> OnEffectCompleted;
	public event Action<BaseEffect, int> OnEffectTriggered;

	[HideInInspector]
	public EffectType Type;
	protected Transform _transform;
	protected Vector3 _startPosition;
	protected EffectsPoolController PoolController;
	private BaseEffectConfig _config;

	public void Init(EffectsPoolController pool)
	{
		PoolController = pool;
	}

	protected virtual void GetTransform()
	{
		if (_transform == null) _transform = transform;
	}

	public virtual void Deactivate(Transform parent)
	{
		GetTransform();

		_transform.parent = parent;
		_transform.localPosition = Vector3.zero;

		gameObject.SetActive(false);
	}

	public virtual void Activate()
	{
		gameObject.SetActive(true);
		Reset();
	}

	public virtual void Reset()
	{
		if (_config != null)
		{
			_transform.position = _config.EffectPosition;
		}
	}

	public virtual void Play(Vector3 pos, BaseEffectConfig conf = null)
	{
		// Only x and y come from the caller; the effect keeps its current depth.
		pos.z = _transform.position.z;

		_startPosition = pos;
		_transform.position = pos;

		_config = conf;
	}

	public virtual void Release()
	{
		if (PoolController != null)
		{
			PoolController.ReleaseItem(this);
		}
		else
		{
			gameObject.SetActive(false);
			Destroy(gameObject);
		}

		Reset();
	}

	protected virtual void FireEventEffectCompleted()
	{
		if (OnEffectCompleted != null) OnEffectCompleted(this);

		// With no config, or with ReleaseAfterPlayback set, a finished effect is released
		// automatically.
		if (_config == null || _config.ReleaseAfterPlayback)
		{
			Release();
		}
	}

	protected virtual void FireEventEffectTriggered(int index)
	{
		if (OnEffectTriggered != null) OnEffectTriggered(this, index);
	}
}
