/*
 * Settings every effect config shares: a reset position and an auto-release flag.
 */
using UnityEngine;

public class BaseEffectConfig 
{
	public Vector3 EffectPosition;
	public bool ReleaseAfterPlayback = true;
}
