/*
 * Moves an object around a circle centred on its starting local position. Radius and direction are
 * chosen at random once in Start, a new random speed is drawn every frame, and z is set to zero
 * each frame.
 */
using UnityEngine;
using Random = UnityEngine.Random;

public class ChangeSeasonsCloudMoveController : MonoBehaviour
{
	public float MinRadius = 0.1f;
	public float MaxRadius = 1f;
	public float MinSpeed = 20f;
	public float MaxSpeed = 80f;

	private Vector3 _startPosition;
	
	private float _angle;
	private float _distance;
	private int _direction;

	private void Start()
	{
		_startPosition = transform.localPosition;
		_angle = 0;
		_distance = Random.Range(MinRadius, MaxRadius);
		float directionRandom = Random.Range(0f, 1f);
		_direction = directionRandom <= 0.5f ? -1 : 1;
	}

	private void Update()
	{
		float speed = Random.Range(MinSpeed, MaxSpeed);
		// The angle is in radians: a speed of 50 over a 0.02 s frame turns it by 1 radian.
		_angle += speed * Time.deltaTime * _direction;

		Vector3 position;
		position = new Vector3();
		position.x = Mathf.Cos(_angle) * _distance + _startPosition.x;
		position.y = Mathf.Sin(_angle) * _distance + _startPosition.y;

		transform.localPosition = position;
	}
}
