using UnityEngine;

/// <summary>
/// Spinning effect shown while the board is mixed; it hides itself and calls back at the end of the
/// first cycle that ends after the board has reported the mix done.
/// </summary>
public class Tornado : MonoBehaviour
{
	private const float TIME = 0.75f;
	private float _timer;
	private bool _isFieldMixed;
	private bool _isRotationDone;
	private System.Action _callback;

	public void Activate(System.Action callback)
	{
		gameObject.SetActive (true);
		_isFieldMixed = false;
		_callback = callback;
		_isRotationDone = false;
	}

	public void ReportFieldMixed()
	{
		_isFieldMixed = true;
		Finish ();
	}

	private void Update()
	{
		if (_timer < TIME)
		{
			_timer += Time.deltaTime;
		} else
		{
			// Completion is checked at every 0.75 second step, and the timer restarts while the
			// object stays active.
			_isRotationDone = true;
			Finish ();
			_timer = 0;
		}
	}

	private void Finish()
	{
		// The callback runs and the object hides only when both flags are set.
		if (_isFieldMixed && _isRotationDone)
		{
			if (_callback != null)
			{
				_callback.Invoke ();
			}
			gameObject.SetActive (false);
		}
	}
}
