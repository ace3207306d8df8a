/*
 * Shows one task target's icon and remaining quantity, with check and uncheck markers. The node
 * stores its world position at Init and RefreshPos for lookups through GetPos. RefreshText ignores
 * targets whose type or colour differs from the target the node was given.
 */
using UnityEngine;

public class TaskPanelNode : MonoBehaviour {

	[SerializeField]
	private tk2dSprite taskIcon;

	[SerializeField]
	private TextMeshController taskText;

	private Vector3 _pos;

	[SerializeField]
	private GameObject _check;

	[SerializeField]
	private GameObject _uncheck;

	private LevelTarget _currentTarget;

	public void Init(LevelTarget target) {
        _currentTarget = target;
        gameObject.SetActive(true);
        if (taskIcon != null)
        {
            taskIcon.SetSprite(TaskParticle.GetSpriteName(target.Type, target.Color));
        }
        // Taken before the panel controller repositions the node, so RefreshPos is needed
        // afterwards to update it.
        _pos = transform.position;
        if (_check != null)
        {
            _check.SetActive(false);
        }
        if(_uncheck != null) {
            _uncheck.SetActive(false);
        }
        RefreshText(_currentTarget);
	}

    public void RefreshPos()
    {
        _pos = transform.position;
    }

    public Vector3 GetPos()
    {
        return _pos;
    }

	public void RefreshText(LevelTarget target) {
		if (_currentTarget != null && _currentTarget.Type == target.Type && _currentTarget.Color == target.Color) {
			// A quantity of zero or less turns the check marker on, and a positive quantity turns
			// the uncheck marker on. Neither branch turns the other marker off.
			if(target.Quantity <=0) {
				if(_check != null && !_check.activeInHierarchy) {
                    _check.SetActive(true);
				}
			}else {
                if (_uncheck != null) {
                    _uncheck.SetActive(true);
                }
			}
			
			if (taskText != null) {
				taskText.Text = target.Quantity.ToString();
				taskText.Commit ();
			}
		
		}
	}

    public void Deactivate()
    {
        gameObject.SetActive(false);
    }
}
