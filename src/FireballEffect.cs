/*
 * Plays a two-part effect. On Play the left and right sprites move MoveDistance apart along local
 * x, starting from their local positions, which Reset sets to zero, while an optional explosion
 * animation plays and hides itself when done. Update moves both halves, and _moveState counts the
 * halves still travelling. A half that arrives raises OnMoveCompleted, and when the count reaches
 * zero the base completion runs, which may release the effect to its pool.
 */
using UnityEngine;
using System;

public class FireballEffect : BaseEffect 
{
	public event Action<FireballEffect, tk2dSpriteAnimator> OnMoveCompleted;

	public tk2dSpriteAnimator SpriteLeft;
	public tk2dSpriteAnimator SpriteRight;
	public tk2dSpriteAnimator ExplodeAnimator;

	protected FireballEffectConfig _config;

	protected Vector3 _leftTargetPosition;
	protected Vector3 _rightTargetPosition;
	protected int _moveState;

	public float MoveDistance = 500f;
	public float MoveSpeed = 2000f;
	protected float MIN_DISTANCE = 10f;

	protected virtual void OnEnable()
	{
		if (ExplodeAnimator != null)
		{
			ExplodeAnimator.AnimationCompleted = OnExplodeAnimationCompleted;
		}
	}
	
	protected virtual void OnDisable()
	{
		if (ExplodeAnimator != null)
		{
			ExplodeAnimator.AnimationCompleted = null;
		}
	}

	public override void Reset()
	{
		base.Reset();

		if (SpriteLeft != null)
		{
			SpriteLeft.transform.localPosition = Vector3.zero;
		}

		if (SpriteRight != null)
		{
			SpriteRight.transform.localPosition = Vector3.zero;
		}

		if (ExplodeAnimator != null)
		{
			ExplodeAnimator.gameObject.SetActive(false);
		}
	}

	public override void Play(Vector3 pos, BaseEffectConfig conf = null)
	{
		base.Play(pos, conf);

		// Without both halves, only the base placement is done and nothing moves or explodes.
		if (SpriteRight == null || SpriteLeft == null) return;

		_config = conf as FireballEffectConfig;
		if (_config != null)
		{
			if (_config.Direction == FireballEffectDirection.Horizontal)
			{
				// Rotation is set in both cases because a pooled instance keeps the angle its last
				// play left. Vertical turns the object -90 degrees about z, so the spread along
				// local x runs vertically.
				_transform.localEulerAngles = Vector3.zero;
			}
			else if (_config.Direction == FireballEffectDirection.Vertical)
			{
				Vector3 angle = _transform.localEulerAngles;
				angle.z = -90;
				_transform.localEulerAngles = angle;

			}
		}

		_leftTargetPosition = SpriteLeft.transform.localPosition;
		_leftTargetPosition.x -= MoveDistance;

		_rightTargetPosition = SpriteRight.transform.localPosition;
		_rightTargetPosition.x += MoveDistance;

		_moveState = 2;

		if (ExplodeAnimator != null)
		{
			ExplodeAnimator.gameObject.SetActive(true);
			// Resetting the frame first makes a reused instance start its explosion from the
			// beginning.
			ExplodeAnimator.StopAndResetFrame();
			ExplodeAnimator.Play();

			if (ExplodeAnimator.Paused)
			{
				ExplodeAnimator.Resume();
			}
		}
	}

	protected void MoveTransform(Transform current, Vector3 targetPosition, float speed)
	{
		current.localPosition = Vector3.MoveTowards(current.localPosition, targetPosition, speed);
	}

	protected virtual void Update()
	{
		if (_moveState > 0)
		{
			MoveTransform(SpriteLeft.transform, _leftTargetPosition, MoveSpeed * Time.deltaTime);
			// Within MIN_DISTANCE the half snaps onto its target; at MoveSpeed 2000 and
			// MoveDistance 500 a half travels for about a quarter second.
			if ((SpriteLeft.transform.localPosition - _leftTargetPosition).magnitude <= MIN_DISTANCE)
			{
				SpriteLeft.transform.localPosition = _leftTargetPosition;
				_moveState--;
				if (OnMoveCompleted != null) OnMoveCompleted(this, SpriteLeft);
			}

			MoveTransform(SpriteRight.transform, _rightTargetPosition, MoveSpeed * Time.deltaTime);
			if ((SpriteRight.transform.localPosition - _rightTargetPosition).magnitude <= MIN_DISTANCE)
			{
				SpriteRight.transform.localPosition = _rightTargetPosition;
				_moveState--;
				if (OnMoveCompleted != null) OnMoveCompleted(this, SpriteRight);
			}

			if (_moveState <= 0)
			{
				FireEventEffectCompleted();
			}
		}
	}

	private void OnExplodeAnimationCompleted(tk2dSpriteAnimator animator, tk2dSpriteAnimationClip clip)
	{
		if (ExplodeAnimator != null)
		{
			ExplodeAnimator.gameObject.SetActive(false);
		}
	}
}
