/*
 * Moves an object back and forth between its starting position and EndPoint, scaling its sprite by
 * how far it still has to travel. Each leg begins with InitMove, which records the target and the
 * leg's full length. Update derives progress from that length and turns around on arrival.
 */
using UnityEngine;

public class TestMove : MonoBehaviour {
    public Transform EndPoint;
    private Transform _transform;
    private Vector3 _startPoint;
    public tk2dSprite MainSprite;
    private float _totalDistance;

    public AnimationCurve Curve;
    public AnimationCurve SpeedCurve;
    private Vector3 _targetPosition;

    private bool _isInEnd;

	// Use this for initialization
	void Start () 
    {
	    _transform = transform;
        _startPoint = _transform.position;
        InitMove(EndPoint.position);
	}

    private void InitMove(Vector3 target)
    {
        MainSprite.scale = Vector3.one;
        _totalDistance = (_transform.position - target).magnitude;
        _targetPosition = target;
    }
	
	// Update is called once per frame
	void Update () 
    {
        float dist = (_transform.position - _targetPosition).magnitude;
        // Runs from 1 at the start of a leg to 0 on arrival; the two-argument Vector3 sets the z
        // scale to 0.
        float normalizedDist = dist / _totalDistance;
        MainSprite.scale = new Vector3(Curve.Evaluate(normalizedDist), Curve.Evaluate(normalizedDist));
	    if (dist > 0f)
	    {
	        // Speed is 300 units per second times SpeedCurve at the progress made, 1 -
	        // normalizedDist, so a curve that is 0 at 0 never moves the object. MoveTowards lands
	        // exactly on the target, which lets dist reach 0.
	        _transform.position = Vector3.MoveTowards(_transform.position, _targetPosition,
	            Time.deltaTime*300f*SpeedCurve.Evaluate(1f - normalizedDist));
	    }
	    else
	    {
	        _transform.position = _targetPosition;

	        // _isInEnd starts false, so the first arrival, at EndPoint, sends the object back to
	        // the start; the flip below then alternates the legs.
	        if (_isInEnd)
	        {
	            InitMove(EndPoint.position);
	        }
	        else
	        {
	            InitMove(_startPoint);
	        }

	        _isInEnd = !_isInEnd;
	    }
	}
}
