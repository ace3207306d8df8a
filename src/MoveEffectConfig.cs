/*
 * Movement settings for MoveEffect, built on the animated-effect config.
 */
using UnityEngine;

public class MoveEffectConfig : AnimatedEffectConfig
{
	public Vector3 MoveTo;
	public float MoveSpeed;
	public Transform TargetTransform;
	public Vector3 Direction = Vector3.one;
}
