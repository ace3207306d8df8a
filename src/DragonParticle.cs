/*
 * Flies this object from its resting spot to a grid cell and then puts it back. Init records the
 * transform, parent, resting local position and scale, so it must run before StartMove. StartMove
 * reparents to TargetParent, computes the target and activates the object. Update steps toward the
 * target each frame, and OnMoveEnds deactivates the object, restores parent and position, and only
 * then runs the callback.
 */
using UnityEngine;

public class DragonParticle : MonoBehaviour {

	private Transform _transform;
	private Transform _defaultParent;
	private Vector3 _defaultPosition;
	private Vector3 _target;

	private float _scale;
	private bool _isNeedMove;

	public Transform TargetParent;
	private System.Action _callback;

	void Start () {
	
	}

	public void Init(float scale) {
		this._transform = GetComponent<Transform>();
		this._defaultParent = this._transform.parent;
		this._defaultPosition = this._transform.localPosition;
		this._scale = scale;
	}
	
	public void StartMove(ItemCoords coords, System.Action callback) {
		this._transform.parent = TargetParent;
		// Runs after the reparent, so the localPosition it reads is relative to TargetParent.
		this._target = this.GetPostitionByItemCoords(coords);
		this._isNeedMove = true;
		this.gameObject.SetActive(true);
		this._callback = callback;
    }

    void Update () {
		if (this._isNeedMove) {
			var dx = this._target - this._transform.localPosition;
			// Movement stops once within 10 units of the target. Vector3.Angle is unsigned (0 to
			// 180 degrees), so up-slanting and down-slanting paths get the same Z rotation.
			if (dx.magnitude > 10f) {
				this._transform.localPosition = Vector3.MoveTowards(this._transform.localPosition, this._target, Time.deltaTime * Constants.ITEM_SPEED * 1.5f);
				var angle = Vector3.Angle(Vector3.right, dx);
				this._transform.rotation = Quaternion.Euler(0, 0, angle);
			}
			else
			{
				this._isNeedMove = false;
				this.OnMoveEnds();
			}
		}
				
	}

	private Vector3 GetPostitionByItemCoords(ItemCoords coords) {
		// Example with scale 0.5 and localPosition.x 100: x = I * CELL_SIZE * 0.5 - 50. With scale
		// 1 the correction term is zero.
		float x = coords.I * (Constants.CELL_SIZE * this._scale) - this._transform.localPosition.x * (1 - this._scale);
		float y = -coords.J * (Constants.CELL_SIZE * this._scale) - this._transform.localPosition.y * (1 - this._scale);
		return new Vector3(x, y, 0);
	}
	
	private void OnMoveEnds() {
		this.gameObject.SetActive(false);
		this._transform.parent = this._defaultParent;
		this._transform.localPosition = this._defaultPosition;
		if (this._callback != null) {
			this._callback();
		}
	}
}
