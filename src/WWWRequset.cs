/*
 * Runs one WWW request on its own GameObject. Init starts a GET, or a POST when a form is given,
 * and Update reports success or a 15-second timeout to the callback, then destroys the object.
 */
using UnityEngine;
using System;

public class WWWRequset : MonoBehaviour 
{
	private const float TIMEOUT = 15f;

	WWW www;
	System.Action<bool,WWW> _callback;
	float _timer;

	public void Init(string Url, WWWForm form, System.Action<bool,WWW> callback)
	{
		if (form == null)
			www = new WWW (Url);
		else
			www = new WWW (Url, form);
		_callback = callback;
	}

	void Start ()
	{
	}

	void Update ()
	{
		_timer += Time.deltaTime;
		if(_timer < TIMEOUT)
		{
			if (www.isDone) 
			{
				// Destroy takes effect at the end of the frame, so the callback below still runs.
				Destroy(gameObject);
				if(_callback!=null)
					_callback(true,www);
			}
		}
		else
		{
			if(_callback != null)
				_callback(false,www);
			Destroy(gameObject);
			
			Debug.LogWarning("www timeout: " + www.url);
		}
	}
}
