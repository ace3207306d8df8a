/*
 * Tracks the left mouse button and a tutorial flag. IsCanDrag reports true only when no windows
 * are open and tutorial mode is off, and releasing the button clears the drag flag.
 */
using UnityEngine;

public class SeasonChangeController : MonoBehaviour 
{
	private bool _isDrag;
	private bool _isTutorialMode;

	void Start()
	{
	}

	void Update()
	{
		if (Input.GetMouseButtonDown(0))
		{
		}

		if (Input.GetMouseButtonUp(0) == true)
		{
			if (_isDrag)
			{
			}
			
			_isDrag = false;
		}
	}

	private bool IsCanDrag()
	{
		return AppController.GetInstance().WindowsController.WindowsCount() == 0 && !_isTutorialMode;
	}

	public void OnTutorialModeStart()
	{
		_isTutorialMode = true;
	}

	public void OnTutorialModeEnd()
	{
		_isTutorialMode = false;
	}
}
