using UnityEngine;

/// <summary>
/// Lightning strikes from an emitter. Only presentation; Play draws nothing.
/// </summary>
public class LightingEffectController : MonoBehaviour
{
	public void Play(LightType type)
	{
	}
}
