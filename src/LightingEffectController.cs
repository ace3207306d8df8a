using UnityEngine;

/// <summary>
/// Lightning strikes from an emitter. Only presentation; nothing is drawn here yet.
/// </summary>
public class LightingEffectController : MonoBehaviour
{
	public void Play(LightType type)
	{
	}
}
