/*
 * Base MonoBehaviour for social network adapters: Init stores the app credentials, permission
 * scope and timeout, and the virtual Login, Logout, CheckToken, posting, invite, friends and
 * profile calls have empty bodies, so they never invoke their callbacks until a subclass overrides
 * them. Subclasses send HTTP requests through StartWebRequest, whose coroutine polls until the
 * request is done or the timeout passes and then reports Success, Error or Timeout;
 * GetBaseResponeFromHttp turns that result into a BaseResponse. Login web views are created at
 * most once and kept in _webviewobject. The token, user id and cached profile sit in protected
 * fields read by GetAuthData and GetUserProfile.
 */
using UnityEngine;
using System.Collections;
using System;
using IntegrationData;

public class BaseSocialAdapter : MonoBehaviour {

    protected string _accessToken;
    protected string _userID;
    protected string _scope;
    protected string _appId;
    protected string _appKey;

    protected WebViewObject _webviewobject;

    protected SocialProfile _userProfile;

    /// <summary>
    /// Seconds HttpRequest keeps polling. Only Init sets it, so while it is 0 the loop never runs
    /// and any request not already done reports Timeout.
    /// </summary>
    private float _timeout;

    public bool IsLogined { get; protected set; }

    public virtual void Init(SocialNetworkAppData data, float timeout)
    {
        _appId = data.AppId;
        _appKey = data.AppKey;
        _scope = data.LoginPermissions;
        _timeout = timeout;
    }



    public virtual void Login(Action<LoginResponse> callback)
    {

    }

    public virtual void Logout(Action<BaseResponse> callback)
    {

    }

    public virtual void CheckToken(string accessToken, string userId, Action<BaseResponse> callback)
    {

    }

    public virtual void PostWall(PostWallData post, Action<BaseResponse> callback)
    {

    }

    public virtual void Invite(InviteData invite, Action<BaseResponse> callback)
    {

    }

    public virtual void AppRequset(InviteData requestData, Action<BaseResponse> callback)
    {

    }

    public virtual void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback)
    {

    }

    public virtual void GetUserProfile(GetProfileOptions options, Action<ProfileResponse> callback)
    {

    }

    /// <summary>
    /// Returns a new LoginResponse with only the token and user id filled in; Code stays 0.
    /// FacebookMobileAdapter overrides this to also set Type.
    /// </summary>
    public virtual LoginResponse GetAuthData()
    {
        LoginResponse response = new LoginResponse();
        response.AccessToken = _accessToken;
        response.UserId = _userID;
        return response;
    }

    protected void StartWebRequest(HttpUtils.HttpRequest data, Action<HttpUtils.HttpResponse> callback)
    {
        StartCoroutine(HttpRequest(data, callback));
    }

    private IEnumerator HttpRequest(HttpUtils.HttpRequest data, Action<HttpUtils.HttpResponse> callback)
    {
        // timer counts the waited intervals, not real time. With _timeout 10 the loop waits 34
        // times (0.3 × 34 = 10.2) before it gives up.
        float timer = 0;
        WWW www = null;
        // Form takes precedence over PostData, and a request with neither is sent as a plain GET.
        if(data.Form != null)
        {
            string formText = System.Text.Encoding.UTF8.GetString(data.Form.data);
            // Only the URL part before '?' is logged, so query values such as access_token stay
            // out of the log, while the whole form body is logged.
            Debug.Log((data.Url ?? string.Empty).Split('?')[0] + " " + formText);
            www = new WWW(data.Url, data.Form);
        }
        else if(data.PostData != null)
        {
            www = new WWW(data.Url, data.PostData);
        }
        else
        {
            www = new WWW(data.Url);
        }
        while (timer < _timeout && !www.isDone)
        {
            timer += 0.3f;
            yield return new WaitForSeconds(0.3f);
        }

        HttpUtils.HttpResponse response = new HttpUtils.HttpResponse();
        
        // www is attached only when the request finished, so on Timeout response.www stays null
        // and handlers must not read it.
        if(www.isDone)
        {
            response.www = www;
            if(string.IsNullOrEmpty(www.error))
            {
                response.Type = HttpUtils.HttpResponseType.Success;
            }
            else
            {
                response.Type = HttpUtils.HttpResponseType.Error;
            }
        }
        else
        {
            response.Type = HttpUtils.HttpResponseType.Timeout;
        }

        callback(response);
    }

    /// <summary>
    /// Encrypt and Decrypt return their input unchanged. Saved login data passes through this pair,
    /// so a change to one must be matched in the other.
    /// </summary>
    protected string Encrypt(string input)
    {
        return input;
    }

    protected string Decrypt(string input)
    {
        return input;
    }

    /// <summary>
    /// Does nothing while a web view already exists, so a second call neither loads loadUrl nor
    /// ever invokes its callback.
    /// </summary>
    protected void CreateWebView(string loadUrl, SocialNetworkType type, Action<string> callback)
    {
        if (_webviewobject == null)
        {
            Debug.Log(loadUrl);
            GameObject go = new GameObject("WebView");
            _webviewobject = go.AddComponent<WebViewObject>();
            _webviewobject.Init(callback);
            _webviewobject.SetRequestType(type, SocialNetworkRequset.Login);
            _webviewobject.LoadURL(loadUrl);
        }
    }

    /// <summary>
    /// Same guard and login request type as the overload above, but it loads through
    /// LoadURLRedirect with the redirect URL first.
    /// </summary>
    protected void CreateWebView(string loadUrl, string redirectUrl, SocialNetworkType type, Action<string> callback)
    {
        if (_webviewobject == null)
        {
            GameObject go = new GameObject("WebView");
            _webviewobject = go.AddComponent<WebViewObject>();
            _webviewobject.Init(callback);
            _webviewobject.SetRequestType(type, SocialNetworkRequset.Login);
            _webviewobject.LoadURLRedirect(redirectUrl, loadUrl);
            Debug.Log(loadUrl);
        }
    }



    /// <summary>
    /// Builds a web view without a result callback only to clear cookies. Like CreateWebView it is
    /// skipped while a web view exists, and then callback never runs.
    /// </summary>
    protected void ResetCookes(System.Action callback)
    {
        if(_webviewobject == null)
        {
            GameObject go = new GameObject("WebView");
            _webviewobject = go.AddComponent<WebViewObject>();
            _webviewobject.Init();
            _webviewobject.ResetCookies(callback);
        }
    }

    /// <summary>
    /// Any Type other than the three handled leaves Code at 0, UNKNOWN_ERROR. The Timeout branch
    /// never reads www, which is null in that case.
    /// </summary>
    protected BaseResponse GetBaseResponeFromHttp(HttpUtils.HttpResponse httpResponse)
    {
        BaseResponse response = new BaseResponse();

        switch(httpResponse.Type)
        {
            case HttpUtils.HttpResponseType.Success:
                response.Code = BaseResponse.CODE_SUCCESS;
                response.Text = httpResponse.www.text;
                   
                break;
            case HttpUtils.HttpResponseType.Timeout:
                response.Code = BaseResponse.CODE_TIMEOUT;
                response.Text = "Timeout";
                break;
            case HttpUtils.HttpResponseType.Error:
                response.Code = BaseResponse.CODE_HTTP_ERROR;
                response.Text = httpResponse.www.error;
                break;
        }
        return response;
    }

    public SocialProfile GetUserProfile()
    {
        return _userProfile;
    }

    public virtual void ClearLoginData()
    {

    }

}
