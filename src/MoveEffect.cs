/*
 * Moves a transform by an offset from where it stands when played, at MoveSpeed units per second,
 * then raises OnMoveCompleted and the base completion. A MoveEffectConfig can name another
 * transform to move, supply the offset, flip or scale it per axis and override the speed.
 */
using System;
using UnityEngine;

public class MoveEffect : BaseEffect
{
	public event Action<MoveEffect> OnMoveCompleted;

	public Transform TargetTransform;

	/// <summary>
	/// A MoveTo value set on the prefab takes priority over the config's value. Direction scales a
	/// copy of it on each play, so pooled replays move the same way.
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
			// A config's TargetTransform overwrites this field and stays in place for later plays.
			TargetTransform = transform;
		}

		Vector3 moveTo = MoveTo;
		_config = conf as MoveEffectConfig;
		if (_config != null)
		{
			if (_config.TargetTransform != null)
			{
				TargetTransform = _config.TargetTransform;
			}

			if (moveTo == Vector3.zero)
			{
				moveTo = _config.MoveTo;
			}

			// Direction scales each axis: MoveTo (100, 50, 0) with Direction (-1, 1, 1) gives
			// (-100, 50, 0).
			moveTo.x *= _config.Direction.x;
			moveTo.y *= _config.Direction.y;
			moveTo.z *= _config.Direction.z;
			
			// A config speed of zero or less keeps the current MoveSpeed.
			if (_config.MoveSpeed > 0)
			{
				MoveSpeed = _config.MoveSpeed;
			}
		}

		_targetPosition = TargetTransform.position + moveTo;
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
