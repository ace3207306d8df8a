/*
 * Moves its object's local position toward a target at a fixed speed each frame. Half a second
 * after it arrives, it calls a callback once. StartMove arms a move, Update advances and ends it,
 * and GetMovingState reports whether a move is still running.
 */
using UnityEngine;
using System.Collections;
using System;

public class CharacterIndicator : MonoBehaviour
{
	/// <summary>
	/// Units per second in local space; at 50 fps each frame moves at most 100 * 0.02 = 2 units.
	/// </summary>
	private const float SPEED = 100f;

	private Transform _transform;
	private Vector3 _target;
	private Action _callback;
	private bool _isMoveEnded;
	private bool _isNeedMove;

	private void Start () 
	{
		_transform = transform;
	}

	public void StartMove(Vector3 target, Action callback)
	{
		// StartMove can run before Start has cached the transform, so the transform is cached here
		// too.
		if(_transform == null)
		{
			_transform = transform;
		}
		
		_target = target;
		// Keeps the current depth so that only x and y change and the distance can reach zero.
		_target.z = _transform.localPosition.z;

		_isMoveEnded = false;
		_callback = callback;

		_isNeedMove = true;
	}

	public bool GetMovingState()
	{
		return _isNeedMove;
	}

	private void Update () 
	{
		if(_isNeedMove)
		{
			float dist = (_transform.localPosition - _target).magnitude;

			// MoveTowards lands exactly on the target once the remaining distance is within one
			// step, so dist becomes 0 and the else branch runs.
			if(dist > 0)
			{
				_transform.localPosition = Vector3.MoveTowards(_transform.localPosition, _target, Time.deltaTime * SPEED);
			}
			else if(!_isMoveEnded)
			{
				_isMoveEnded = true;
				_isNeedMove = false;
				// _isNeedMove is cleared before the delay, so GetMovingState already reports false
				// while the callback is still pending.
				StartCoroutine(WaitCallback());
			}
		}
	}

	private IEnumerator WaitCallback()
	{
		yield return new WaitForSeconds(0.5f);

		if(_callback != null)
		{
			_callback();
		}
	}
}
