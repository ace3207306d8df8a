/*
 * Moves a star toward its target at a speed that rises over time. Once the star is within 1 unit
 * of the target, or no longer above it, it reports its position to the emitter and destroys
 * itself.
 */
using UnityEngine;

public class MoveParticle : MonoBehaviour {

    private Vector3 _target;
    private EndMovesEmmiter _controller;
    private Transform _transform;
    private float _speedFactor = 1.0F;

    public Transform GraphicsTransfrom;

    public void Init(Vector3 target, EndMovesEmmiter emmitter) {
        _target = target;
        _controller = emmitter;
        _transform = transform;
    }

    private void Update() {
        float distance = (transform.position - _target).magnitude;
        if (distance > 1.0F ) {
            // Reaching the target's height or going below it also counts as arrival.
            if(_transform.position.y > _target.y) {
                // Base speed is 750 units per second, scaled by a factor that grows by one per
                // second, so after 1 s the star moves at 1500.
                _transform.position = Vector3.MoveTowards(transform.position, _target, Time.deltaTime * 750.0F * _speedFactor);
                _speedFactor += Time.deltaTime;
            } else {
                _controller.ReportStarFinished(_transform.position);
                Destroy(gameObject);
            }            
        }else {
            _controller.ReportStarFinished(_transform.position);
            Destroy(gameObject);
        }
    }

}
