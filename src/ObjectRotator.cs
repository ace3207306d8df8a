/*
 * Spins its object around the Z axis by Speed degrees per second, scaled by frame time, through a
 * cached transform.
 */
using UnityEngine;

public class ObjectRotator : MonoBehaviour
{
    public float Speed;

    private Transform _trans;

    private void Start()
    {
        _trans = transform;
    }

    private void Update()
    {
        _trans.Rotate(0.0f, 0.0f, Time.deltaTime * Speed);
    }
}
