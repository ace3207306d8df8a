/*
 * Opens and closes prefab windows as a stack and animates a shared shadow behind them. Awake reads
 * a JSON table from Resources that maps each window type to a prefab path; ShowWindow loads,
 * positions and registers a window and hides the one below it, and OnWindowClose pops it and shows
 * the next one or fades the shadow out. Update drives the fade through a small state value set by
 * EnableShadow, and sounds play on open and close when the sound option is on.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using JsonObject;
using System.IO;

[Serializable]
public class WindowInfo
{
	public WindowType Type;
	public string Path;
}

public class WindowsController : MonoBehaviour {

	/// <summary>
	/// Prefix for every prefab path taken from the table.
	/// </summary>
	private const string PATH = "Windows/XMas/";
	/// <summary>
	/// Used both as the Resources name of the table and as the JSON key of its array.
	/// </summary>
	private const string INFO_PATH = "windows";

	private WindowInfo[] _windowsInfo;
	public GameObject Shadow;
	/// <summary>
	/// Open windows, oldest first; only the last one is kept active.
	/// </summary>
	private List<BaseWindow> _activeWindows;

	private Vector3 _windowPosition;

    public AudioClip WindowOpenClip;
    public AudioClip WindowCloseClip;
    public AudioSource MainAudioSoure;

	public event Action<BaseWindow> OnShowWindow;
	public event Action<BaseWindow> OnCloseWindow;

	public void Awake () {
        TextAsset text = Resources.Load(INFO_PATH)as TextAsset;
        JSON json = new JSON(text.text);
		JSON[] list = json.ToArray<JSON>(INFO_PATH);
		
		_windowsInfo = new WindowInfo[list.Length];
		for (int i = 0; i < list.Length; i++) {
			_windowsInfo[i] = new WindowInfo();
			_windowsInfo[i].Path = list[i].ToString ("path");
			// Enum.Parse throws on a name the enum does not define, so the table must use exact
			// type names.
			_windowsInfo[i].Type = (WindowType) Enum.Parse(typeof(WindowType), list[i].ToString("type"));
		}
		_activeWindows = new List<BaseWindow>();
	}

	Color shadowStartColor;

	public void Start()
	{
		if (Shadow != null) {
			// Remembers the shadow's configured tint; its alpha is the fade-in target.
			shadowStartColor = Shadow.renderer.material.GetColor ("_TintColor");		
		}	
	}

	public void SetWindowPoint(Vector3 pos)
	{
		_windowPosition = pos;
		Shadow.transform.position = pos;
	}

	public BaseWindow ShowWindow(WindowType type) {
		// A type missing from the table yields an empty path, leaving just the prefix.
		string path = PATH + GetWindowPath(type);
		UnityEngine.Object prefab = Resources.Load(path);
        if (prefab == null)
		{
			UnityEngine.Debug.LogError("Window not found at " + path);
			return null;
		}
		GameObject windowObject = (GameObject) Instantiate(prefab);
		BaseWindow window = windowObject.GetComponent<BaseWindow>();
		window.SetController(this, type);

		Transform trans = window.transform; 
		// Placed at the window point, 50 units lower on z.
		trans.position = _windowPosition - new Vector3(0f,0f,50f);
		if (!window.gameObject.activeSelf) {
			window.gameObject.SetActive(true);
		}
		EnableShadow(true);

		// Only the top window stays active; the previous top is switched off until this one
		// closes.
		if (_activeWindows.Count > 0) {
			_activeWindows[_activeWindows.Count - 1].gameObject.SetActive(false);
		} 
		_activeWindows.Add(window);

        PlaySound(true);

		if (OnShowWindow != null) {	
			OnShowWindow(window);
		}

		return window;
	}

	public T ShowWindow<T> (WindowType type) where T : BaseWindow
	{
		return ShowWindow (type) as T;
	}

	/// <summary>
	/// Listeners hear of the close before the window leaves the stack. Removing a window not in the
	/// list does nothing, and the current top is reactivated either way.
	/// </summary>
	public void OnWindowClose(BaseWindow window)
	{
		if (OnCloseWindow != null) {
			OnCloseWindow(window);
		}
		_activeWindows.Remove(window);
		if (_activeWindows.Count > 0) {
			_activeWindows[_activeWindows.Count - 1].gameObject.SetActive(true);
		} else {
			EnableShadow(false);
		}

	    PlaySound(false);

	    // Asks Unity to release assets no longer referenced after the close.
	    Resources.UnloadUnusedAssets();
	}
	/// <summary>
	/// Alpha change per second for both fades; at 28 with a start alpha of 0.7, a fade takes about
	/// 0.025 seconds.
	/// </summary>
	public float ShowShadowSpeed = 28f;
	/// <summary>
	/// 0 idle, 1 fading in, 2 fading out.
	/// </summary>
	private int colorState = 0;
	public void Update () {
            if (colorState > 0)
            {
                Color currentColor = Shadow.renderer.material.GetColor("_TintColor");
                if (colorState == 1)
                {

                    // Clamps at the starting alpha and stops fading.
                    currentColor.a += ShowShadowSpeed * Time.deltaTime;
                    if (currentColor.a >= shadowStartColor.a)
                    {
                        currentColor.a = shadowStartColor.a;
                        colorState = 0;
                    }
                }
                else if (colorState == 2)
                {
                    currentColor.a -= ShowShadowSpeed * Time.deltaTime;
                    if (currentColor.a <= 0)
                    {
                        currentColor.a = 0;
                        colorState = 0;
                        // The shadow is deactivated only after it has fully faded.
                        Shadow.SetActive(false);
                    }
                }

                Shadow.renderer.material.SetColor("_TintColor", currentColor);
            }
	}

	Boolean shadowEnabled = false;
	int shadowEnabledCount = 0;

	/// <summary>
	/// Fading in restarts from alpha 0 only when the shadow was inactive; an active shadow
	/// continues from its current alpha. Disabling an inactive shadow just stops any fade.
	/// </summary>
	public void EnableShadow(bool enable) {
		if (enable) {
			colorState = 1;
			if (!Shadow.activeSelf) {
				Color hiddenColor = shadowStartColor;
				hiddenColor.a = 0;
				Shadow.renderer.material.SetColor("_TintColor", hiddenColor);
				Shadow.SetActive(true);
			}
		} else {
			if (Shadow.activeSelf) {
				colorState = 2;
			} else {
				colorState = 0;
			}
		}
	}

	private string GetWindowPath(WindowType type)
	{
		foreach (WindowInfo info in _windowsInfo) {
			if (info.Type == type) {
				return info.Path;
			}
		}
		return string.Empty;
	}

	/// <summary>
	/// Returns 0 before Awake has created the list.
	/// </summary>
	public int WindowsCount()
	{
		if (_activeWindows != null) {
			return _activeWindows.Count;
		}
		return 0;
	}

	/// <summary>
	/// Picks up the first AudioSource found after the scene change, then clears the stack and fades
	/// the shadow.
	/// </summary>
	public void OnSceneChanged()
	{
        MainAudioSoure = FindObjectOfType<AudioSource>();

		foreach (BaseWindow w in _activeWindows) {
			Destroy(w);
		}
		_activeWindows.Clear();

		EnableShadow(false);
	}
	
	/// <summary>
	/// Plays nothing without an audio source or with sound turned off in the options.
	/// </summary>
	private void PlaySound(bool open)
	{
		if (MainAudioSoure != null && UserDataHolder.Options.Sound)
		{
			if (open) {
				MainAudioSoure.PlayOneShot (WindowOpenClip);
			} else {
				MainAudioSoure.PlayOneShot (WindowCloseClip);
			}
		}
	}

    /// <summary>
    /// Checks every stacked window, including inactive ones below the top.
    /// </summary>
    public bool HasActiveWindow(WindowType type)
    {
        foreach (BaseWindow w in _activeWindows)
        {
            if (w.GetWindowType() == type)
            {
                return true;
            }
        }
        return false;
    }
}
