/*
 * Bridges a native Android web view and Unity for sign-in pages. Init(callback) measures the exit
 * bar, stores the callback and creates the Java launcher object, except in the Windows editor. The
 * other methods pass margins, visibility, URLs, cookie clearing and scripts to that object, and do
 * nothing when it is absent. Results come back through GetTokenCallback, RedirectCallback,
 * CancelCallback and ErrorCallback, which hand a string or null to the callback and destroy the
 * GameObject; OnDestroy then hides and disposes the native view. OnGUI draws a full-width exit bar
 * and, in the editor, a box for pasting a token by hand.
 */
using UnityEngine;
using System;

public class WebViewObject : MonoBehaviour
{
	private const string BUTTON_IMAGE_PATH = "Integration/EXIT_web";

	private int _buttonSize;
	private System.Action<string> _callback;

	private AndroidJavaObject webView;

	public static string ExitButtonLabel = "Close";
	string _tokenString = "Enter Token";

	int _fontSize;

	public void Init()
	{
		// With no native object, every null-guarded call below does nothing in the Windows editor.
		if (Application.platform == RuntimePlatform.WindowsEditor) 
		{
			return;
		}
		webView = new AndroidJavaObject ("com.brileren.customwebview.WebViewLauncher");
	}

	/// <summary>
	/// _buttonSize is a ninth of the screen width. For example, 1080 px gives 120 px, and this
	/// sizes both the exit bar and the editor entry controls. The exit bar's font is 4% of the
	/// screen height.
	/// </summary>
	public void Init(System.Action<string> callback)
	{
		_buttonSize = Screen.width/9;
		_fontSize = (int)(Screen.height * 0.04f);
		_callback = callback;
		Init ();
		ButtonExit = Resources.Load (BUTTON_IMAGE_PATH) as Texture2D; 
	}

	public void CloseWebView()
	{
		Destroy (this.gameObject);
	}

	/// <summary>
	/// Init(callback) must run first, because the stored callback is invoked without a null check.
	/// </summary>
	public void GetTokenCallback(string acessTokenString)
	{
		_callback (acessTokenString);
		CloseWebView ();
	}

	public void RedirectCallback(string result)
	{
		_callback(result);
		CloseWebView ();
	}

	public void CancelCallback()
	{
		// Cancel and error both deliver null, so the callback cannot tell them apart from the
		// value alone.
		_callback (null);
		CloseWebView ();
	}

	public void ErrorCallback(string errorText)
	{
		Debug.LogError ("Error from webView: " + errorText);
		_callback (null);
		CloseWebView ();
	}

	public Texture2D ButtonExit;


	void OnDestroy()
	{
		if (webView == null) 
		{
			return;
		}
		// Hides the view before Dispose releases the Java reference, so the native view is off
		// screen first.
		webView.Call("SetVisibility", false);
		webView.Dispose();
	}

	public void SetMargins(int left, int top, int right, int bottom)
	{
		if (webView == null) 
		{
			return;
		}
		webView.Call("SetMargins", left, top, right, bottom);
	}
	
	System.Action _resetCookiesCallback;

	public void ResetCookies(System.Action callback)
	{
		// The callback is stored even without a native object; it runs from ResetCookiesCallback,
		// which first destroys this object.
		_resetCookiesCallback = callback;
		if (webView == null) 
		{
			return;
		}
		webView.Call("ClearCookies");
	}

	public void ResetCookiesCallback(string message)
	{
		Destroy (gameObject);
		if(_resetCookiesCallback != null)
			_resetCookiesCallback();
	}

	public void SetRequestType(SocialNetworkType type, SocialNetworkRequset req)
	{
	}

	/// <summary>
	/// Keeps the last requested visibility. OnGUI draws the exit bar only while this is true, even
	/// when there is no native view.
	/// </summary>
	bool visibility = false;
	public void SetVisibility(bool v)
	{
		visibility = v;
		if (webView == null) 
		{
			return;
		}
		webView.Call("SetVisibility", v);
	}

	public void LoadURL(string url)
	{
		if (webView == null) 
		{
			return;
		}
		webView.Call("StartWebView", url);
	}
	
	public void LoadURLRedirect(string redirectUrl, string url)
	{
		if (webView != null)
		{
			// The native method takes the page URL first and the redirect URL second, the reverse
			// of this method's parameter order.
			webView.Call("StartWebViewhRedirectUrl", url, redirectUrl);
		}
	}

	public void EvaluateJS(string js)
	{
		if (webView == null) 
		{
			return;
		}
		// Runs script by loading a javascript: URL into the native view.
		webView.Call("LoadURL", "javascript:" + js);
	}

	public void CallFromJS(string message)
	{
	}

	void Update ()
	{
	}

	void OnGUI()
	{
		// The style is rebuilt on every OnGUI call. All states share one background and white
		// text, so the bar looks the same whether idle or pressed.
		GUIStyle skin = new GUIStyle ();
		GUIStyleState styles = new GUIStyleState ();
		styles.background = ButtonExit;
		styles.textColor = Color.white;
		skin.alignment = TextAnchor.MiddleCenter;
		skin.fontSize = _fontSize;
		skin.onNormal =  styles;
		skin.onFocused = styles;
		skin.onHover = styles;
		skin.onActive = styles;
		skin.normal = styles;
		skin.hover = styles;
		skin.active = styles;
			
		// The bar spans the bottom of the screen and is _buttonSize tall. On a 1080x1920 screen it
		// sits at y = 1800 with a height of 120.
		if (visibility && GUI.Button (new Rect (0, Screen.height - _buttonSize, Screen.width, _buttonSize), ExitButtonLabel, skin)) 
		{
			CancelCallback ();
		}

		// In the editor the token is typed in by hand. Enter passes the text to GetTokenCallback,
		// which destroys this object, and Cancel passes null.
		if (Application.isEditor) 
		{
			GUI.Label (new Rect (_buttonSize, Screen.height/2 - _buttonSize, Screen.width - _buttonSize*2, _buttonSize),"WebView Object Editor Emulation: Copy String from you browser and pastle here");
			_tokenString = GUI.TextArea (new Rect (_buttonSize, Screen.height/2, Screen.width - _buttonSize*2,_buttonSize), _tokenString);
			
			if (GUI.Button (new Rect (_buttonSize, Screen.height/2 + _buttonSize, (Screen.width - _buttonSize*2)/2, _buttonSize), "Enter")) 
			{
				GetTokenCallback(_tokenString);
				_tokenString = String.Empty;
			}
			// Enter and Cancel split the space between the side margins in half. With a width of
			// 1080 and _buttonSize 120, each button is (1080 - 240) / 2 = 420 wide, and they start
			// at x = 120 and x = 420 + 120 = 540.
			if (GUI.Button (new Rect ((Screen.width - _buttonSize*2)/2 + _buttonSize, Screen.height/2 + _buttonSize, (Screen.width - _buttonSize*2)/2, _buttonSize), "Cancel")) 
			{
				CancelCallback();
			}
		}
	}
}
