/*
 * Exposes the object's position, cached in Start, and forwards lighting requests to an assigned
 * controller.
 */
using UnityEngine;

public class EmmiterController: MonoBehaviour
{
	private Transform _transform;
	public LightingEffectController LightingController;

	void Start()
	{
		_transform = transform;
	}

	public Vector3 GetPos()
	{
		return _transform.position;
	}

	public void PlayLighting(LightType type)
	{
		LightingController.Play (type);
	}
}
