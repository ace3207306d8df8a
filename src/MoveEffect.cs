using System;
using UnityEngine;

public class MoveEffect : BaseEffect
{
	public event Action<MoveEffect> OnMoveCompleted;

	public Transform TargetTransform;

	/// <summary>
	/// A MoveTo value set on the prefab takes priority over the config's value. Direction scales it
	/// in place, so the scaling builds up across pooled replays.
	/// </summary>
	public Vector3 MoveTo;

	protected MoveEffectConfig _config;

	protected int _moveState;
	protected Vector3 _targetPosition;
	public float MoveSpeed = 150;
	protected float MIN_DISTANCE = 10f;

	public override void Reset()
	{
		base.Reset();
		if (TargetTransform != null)
		{
			TargetTransform.localPosition = Vector3.zero;
		}
	}

	public override void Play(Vector3 pos, BaseEffectConfig conf = null)
	{
		base.Play(pos, conf);

		if (TargetTransform == null)
		{
			TargetTransform = transform;
		}

		_config = conf as MoveEffectConfig;
		if (_config != null)
		{
			if (_config.TargetTransform != null)
			{
				TargetTransform = _config.TargetTransform;
			}

			if (MoveTo == Vector3.zero)
			{
				MoveTo = _config.MoveTo;
			}

			MoveTo.x *= _config.Direction.x;
			MoveTo.y *= _config.Direction.y;
			MoveTo.z *= _config.Direction.z;
			
			if (_config.MoveSpeed > 0)
			{
				MoveSpeed = _config.MoveSpeed;
			}
		}

		// The target is fixed at start in world space. Later changes to TargetTransform's parent
		// do not move it.
		_targetPosition = TargetTransform.position + MoveTo;
		_moveState = 1;
	}

	protected virtual void Update()
	{
		if (_moveState > 0)
		{
			TargetTransform.position = Vector3.MoveTowards(TargetTransform.position, _targetPosition, MoveSpeed * Time.deltaTime);
			if ((TargetTransform.position - _targetPosition).magnitude <= MIN_DISTANCE)
			{
				TargetTransform.position = _targetPosition;
				_moveState = 0;
				if (OnMoveCompleted != null) OnMoveCompleted(this);
				FireEventEffectCompleted();
			}
		}
	}
}
