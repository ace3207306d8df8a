/*
 * Facebook version of the social adapter, combining the Facebook Unity SDK (init, login, feed and
 * app request dialogs) with direct Graph API requests sent through StartWebRequest. Login
 * initializes the SDK if needed. It then either restores a session by checking the token saved in
 * PlayerPrefs against /me, or runs the SDK login and fetches the profile to learn the user id
 * before saving the token and id. _accessToken, _userID, IsLogined and _userProfile are shared
 * state: login and logout write them and the Graph requests read the token, so GetFriends and
 * GetUserProfile need a finished login first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using IntegrationData;

public class FacebookMobileAdapter : BaseSocialAdapter
{
    private const string FBAPI = "https://graph.facebook.com/v2.2";

    /// <summary>
    /// The Graph API address, a setting that defaults to FBAPI.
    /// </summary>
    public static string GraphUrl = FBAPI;
    /// <summary>
    /// Field list sent as 'fields' on /me and the friends requests; pictures are requested at 100
    /// by 100, and GetFriends appends ',installed' for in-app friends.
    /// </summary>
    private const string PROFILE_FORMAT = "name,picture.width(100).height(100),first_name,last_name,gender,location,birthday,age_range";
    private const string INVITABLE_FRIENDS = "me/invitable_friends?fields=name,picture.width(100).height(100),first_name,last_name";

    /// <summary>
    /// PlayerPrefs key that holds the saved token and user id as JSON.
    /// </summary>
    private const string FB_KEY = "FB";

    private static Facebook.InitDelegate hw; //https://developers.facebook.com/docs/unity/reference/current/FB.Init

    public override LoginResponse GetAuthData()
    {
        var baseData = base.GetAuthData();
        baseData.Type = SocialNetworkType.Facebook;
        return baseData;
    }

    /// <summary>
    /// When the SDK is not initialized yet, Init runs first and its completion handler either
    /// continues the login or reports UNKNOWN_ERROR with a text.
    /// </summary>
    public override void Login(Action<LoginResponse> callback)
    {
        if(!FB.IsInitialized)
        {
            FB.Init(() =>
            {
                if (FB.IsInitialized)
                {
                    LoginOrCheckTonken(callback);
                }
                else
                {
                    LoginResponse r = new LoginResponse();
                    r.Code = BaseResponse.UNKNOWN_ERROR;
                    r.Text = "failed to init facebook sdk plugin";
                    callback(r);
                }
            }, null);
        }
        else
        {
            LoginOrCheckTonken(callback);
        }
    }

    /// <summary>
    /// With no saved data this goes straight to the SDK login; with saved data the token is checked
    /// by CheckToken. Success restores the fields without a new login, a timeout is reported as it
    /// is, and an HTTP error falls back to FacebookLogin, whose result goes to the same callback.
    /// </summary>
    private void LoginOrCheckTonken(Action<LoginResponse> callback)
    {
        var authData = LoadLoginData();
        if (authData == null)
        {
            FacebookLogin(callback);
        }
        else
        {
            CheckToken(authData.access_token, authData.user_id, (result) =>
            {
                LoginResponse resp = new LoginResponse();
                // Every reply built here is flagged as a session restore attempt. The HTTP-error
                // fallback returns before this reply is used, so that result comes from
                // FacebookLogin instead.
                resp.IsTryRefreshSession = true;
                // If CheckToken succeeded over HTTP but the profile id differed from the saved
                // one, result.Code is 0 and no case matches. The caller then gets UNKNOWN_ERROR
                // without a fresh login.
                switch (result.Code)
                {
                    case BaseResponse.CODE_SUCCESS:
                        resp.Code = BaseResponse.CODE_SUCCESS;
                        _accessToken = authData.access_token;
                        _userID = authData.user_id;
                        IsLogined = true;
                        resp.AccessToken = authData.access_token;
                        resp.UserId = authData.user_id;
                        resp.Type = SocialNetworkType.Facebook;
                        resp.Text = "Restore session";
                        break;
                    case BaseResponse.CODE_TIMEOUT:
                        resp.Code = BaseResponse.CODE_TIMEOUT;
                        resp.Text = "Timeout";
                        break;
                    case BaseResponse.CODE_HTTP_ERROR:
                        FacebookLogin(callback);
                        return;
                            
                }
                callback(resp);
            }
            );
        }

    }

    /// <summary>
    /// Clears the in-memory session and the saved data before anything else, so they are gone
    /// whatever the SDK does. It then logs out of the SDK, initializing it first if needed, and
    /// reports CODE_SUCCESS after one second in every case.
    /// </summary>
    public override void Logout(Action<BaseResponse> callback)
    {
        _accessToken = string.Empty;
        _userID = string.Empty;
        IsLogined = false;
        ClearLoginData();
        if(FB.IsInitialized)
        {
            FB.Logout();
        }
        else
        {
            FB.Init(() =>
            {
                if(FB.IsInitialized)
                {
                    FB.Logout();
                }
            }, null);
        }
        StartCoroutine(WaitAfterLogout(callback));
    }

    /// <summary>
    /// Checks a token by fetching /me with it; OnCheckTokenFinished accepts it only if the returned
    /// id equals userId. The token travels in the query string, and only the path before '?' is
    /// logged.
    /// </summary>
    public override void CheckToken(string accessToken, string userId, Action<BaseResponse> callback)
    {
        var dictionary = new Dictionary<string, string>(2);
        dictionary.Add("fields", PROFILE_FORMAT);
        dictionary.Add("access_token", accessToken);
        string url = PrepareRequset("/me", dictionary);
        HttpUtils.HttpRequest request = new HttpUtils.HttpRequest();
        request.Url = url;
        Debug.Log(request.Url.Split('?')[0]);
        StartWebRequest(request, (response) =>
            {
                OnCheckTokenFinished(response, userId, callback);
            });
    }

    /// <summary>
    /// Opens the SDK feed dialog with the post's Facebook-specific message, link, picture and
    /// title.
    /// </summary>
    public override void PostWall(PostWallData post, Action<BaseResponse> postwallCallback)
    {
        string message;
        string picture;
        string link;
        string title;
        post.GetData(SocialNetworkType.Facebook, out message, out link, out picture, out title);
        Debug.Log(title);

        Facebook.FacebookDelegate cb = (fbResult) =>
        {
            string check = CheckFbResult(fbResult);
            BaseResponse r = new BaseResponse();

            // Errors are checked first. Otherwise a true 'cancelled' flag in the JSON reply gives
            // UNKNOWN_ERROR with no text, and any other reply counts as success with the raw text.
            if (!string.IsNullOrEmpty(check))
            {
                r.Code = BaseResponse.CODE_HTTP_ERROR;
                r.Text = check;
            }
            else
            {
                JsonObject.JSON json = new JsonObject.JSON(fbResult.Text);
                if(json.ToBoolean("cancelled"))
                {
                    r.Code = BaseResponse.UNKNOWN_ERROR;
                }
                else
                {
                    r.Code = BaseResponse.CODE_SUCCESS;
                    r.Text = fbResult.Text;
                }
            }
            postwallCallback(r);
          
        };

        FB.Feed(string.Empty, link, title, message, string.Empty, picture,
            string.Empty, string.Empty, string.Empty, string.Empty,
            null, cb);
    }

    /// <summary>
    /// Posts to /me/feed through the Graph API instead of the dialog. The token goes in the URL and
    /// message, picture and link go in the form, the last two only when non-empty. Because Form is
    /// set, StartWebRequest sends a POST and logs the form body.
    /// </summary>
    private void PostWallProxy(PostWallData post, Action<BaseResponse> callback)
    {
        string message;
        string picture;
        string link;
        string title;
        post.GetData(SocialNetworkType.Facebook, out message, out link, out picture, out title);
        WWWForm form = new WWWForm();
        Dictionary<string, string> args = new Dictionary<string, string>();
        args.Add("access_token", _accessToken);
        form.AddField("message", message);
        
        if(!string.IsNullOrEmpty(picture))
        {
            form.AddField("picture", picture);
        }
        if(!string.IsNullOrEmpty(link))
        {
            form.AddField("link", link);
        }
        HttpUtils.HttpRequest request = new HttpUtils.HttpRequest();
        request.Form = form;
        request.Url = PrepareRequset("/me/feed", args);
        StartWebRequest(request, (response) =>
            {
                OnWallPostFinished(response, callback);
            });


    }

    /// <summary>
    /// InApp queries /me/friends with the installed field so OnGetFriendsFinished can keep only
    /// friends who have the app; otherwise it queries /me/invitable_friends and nothing is
    /// filtered. Both use _accessToken from a finished login.
    /// </summary>
    public override void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback)
    {
        var dictionary = new Dictionary<string, string>(2);
        dictionary.Add("access_token", _accessToken);
        dictionary.Add("fields", options.InApp ? PROFILE_FORMAT + ",installed" : PROFILE_FORMAT);
        string url = string.Empty;
        if(!options.InApp)
        {
            url = PrepareRequset("/me/invitable_friends", dictionary);
        }
        else
        {
            url = PrepareRequset("/me/friends", dictionary);
        }
         
        PreformGetFriends(url, callback, options.InApp);
    }

    /// <summary>
    /// Fetches the current user's profile with the stored token, and OnGetProfileFinished caches it
    /// in _userProfile on success. options is not read.
    /// </summary>
    public override void GetUserProfile(GetProfileOptions options, Action<ProfileResponse> callback)
    {
        Dictionary<string, string> dictionary = new Dictionary<string, string>(2);
        dictionary.Add("fields", PROFILE_FORMAT);
        dictionary.Add("access_token", _accessToken);
        string url = PrepareRequset("/me", dictionary);
        HttpUtils.HttpRequest request = new HttpUtils.HttpRequest();
        request.Url = url;
        Debug.Log(request.Url.Split('?')[0]);
        StartWebRequest(request, (httpResponse) =>
            {
                OnGetProfileFinished(httpResponse, callback);
            });
    }

    /// <summary>
    /// An app request counts as success only when the reply JSON has a non-empty request field. A
    /// reply without one keeps UNKNOWN_ERROR but still carries the raw text.
    /// </summary>
    private void OnAppRequestFinished(FBResult fbResult, Action<BaseResponse> callback)
    {
        string check = CheckFbResult(fbResult);
        BaseResponse response = new BaseResponse();
        response.Code = BaseResponse.UNKNOWN_ERROR;
        if (!string.IsNullOrEmpty(check))
        {
            response.Code = BaseResponse.CODE_HTTP_ERROR;
            response.Text = check;            
        }
        else 
        {
            FacebookRequestResponse fbRequest = new FacebookRequestResponse();
            fbRequest.ReadFromJson(fbResult.Text);

            if(!string.IsNullOrEmpty(fbRequest.request))
            {
                response.Code = BaseResponse.CODE_SUCCESS;
            }
            response.Text = fbResult.Text;
            
        }
        callback(response);
    }

    /// <summary>
    /// Runs the SDK login with the permission scope stored by Init.
    /// </summary>
    private void FacebookLogin(Action<LoginResponse> callback)
    {
        FB.Login(_scope, (fbResult) =>
            {
                OnFacebookLoginFinished(fbResult, callback);
            });
    }
    /// <summary>
    /// There are three outcomes: an SDK error or error text gives CODE_HTTP_ERROR, a finished
    /// dialog with no logged-in user gives CODE_CANCEL, and a logged-in user goes on to
    /// GetTokenCallback with the SDK token.
    /// </summary>
    private void OnFacebookLoginFinished(FBResult fbResult, Action<LoginResponse> callback)
    {
        LoginResponse response = new LoginResponse();
        string check = CheckFbResult(fbResult);
        if(!string.IsNullOrEmpty(check))
        {
            response.Code = BaseResponse.CODE_HTTP_ERROR;
            response.Text = check;
            callback(response);
            return;
        }


        if(FB.IsLoggedIn)
            GetTokenCallback(FB.AccessToken, callback);
        else
        {
            response.Code = LoginResponse.CODE_CANCEL;
            response.Text = "Cancel";
            callback(response);
        }
    }

    private void GetTokenCallback(string accessToken, Action<LoginResponse> callback)
    {
        if(!string.IsNullOrEmpty(accessToken))
        {
            // _accessToken must be set before GetUserProfile, which reads it to build the /me
            // request; the user id is known only once the profile arrives.
            _accessToken = accessToken;
            GetUserProfile(new GetProfileOptions(), (socialProfile) =>
                {
                    OnTokenGetProfileFinished(socialProfile, callback);
                });
        }
        else
        {
            var response = new LoginResponse();
            response.Code = BaseResponse.UNKNOWN_ERROR;
            response.Text = "failed to get token form facebook sdk";
            callback(response);
        }
    }

    /// <summary>
    /// Finishes a fresh login. Only a successful profile fetch sets IsLogined, takes the user id
    /// from the profile and saves the token and id for the next Login. On failure only the code is
    /// passed on, with no text, and _accessToken stays set while IsLogined stays false.
    /// </summary>
    private void OnTokenGetProfileFinished(ProfileResponse profileResponse, Action<LoginResponse> callback)
    {
        LoginResponse response = new LoginResponse();
        if(profileResponse.Code == BaseResponse.CODE_SUCCESS)
        {
            IsLogined = true;
            BaseAuthData authData = new BaseAuthData();
            authData.access_token = _accessToken;
            authData.user_id = profileResponse.Profile.Uid;
            _userID = profileResponse.Profile.Uid;
            SaveLoginData(authData);
            response.Code = BaseResponse.CODE_SUCCESS;
            response.AccessToken = _accessToken;
            response.UserId = _userID;
            response.Type = SocialNetworkType.Facebook;
            response.Text = profileResponse.Text;
        }
        else
        {
            response.Code = profileResponse.Code;
        }
        callback(response);
    }


    /// <summary>
    /// Waits one second and then always reports success; the result never depends on the SDK
    /// logout.
    /// </summary>
    private IEnumerator WaitAfterLogout(Action<BaseResponse> callback)
    {
        yield return new WaitForSeconds(1);
        BaseResponse result = new BaseResponse();
        result.Code = BaseResponse.CODE_SUCCESS;
        callback(result);
    }

    /// <summary>
    /// Success with a different profile id leaves Code at 0, UNKNOWN_ERROR, with no text. Only a
    /// matching id caches the fetched profile in _userProfile.
    /// </summary>
    private void OnCheckTokenFinished(HttpUtils.HttpResponse response, string id, Action<BaseResponse> callback)
    {
        BaseResponse result = new BaseResponse();
        switch (response.Type)
        {
            case HttpUtils.HttpResponseType.Success:
                FacebookSocialProfile profile = new FacebookSocialProfile();
                JsonObject.JSON jsonObject = new JsonObject.JSON(response.www.text);
                profile.ReadFromJson(jsonObject);
                if (profile.id == id)
                {
                    result.Code = BaseResponse.CODE_SUCCESS;
                    _userProfile = profile;
                }
                break;
            case HttpUtils.HttpResponseType.Timeout:
                result.Text = "Timeout";
                result.Code = BaseResponse.CODE_TIMEOUT;
                break;
            case HttpUtils.HttpResponseType.Error:
                result.Text = response.www.error;
                result.Code = BaseResponse.CODE_HTTP_ERROR;
                break;
        }
        
        callback(result);
    }

    private void OnWallPostFinished(HttpUtils.HttpResponse response, Action<BaseResponse> callback)
    {
        // On timeout, response.www is null, so the log names the timeout instead of the body.
        Debug.Log(response.www != null ? response.www.text : "Timeout");
        BaseResponse result = new BaseResponse();
        result.Code = BaseResponse.UNKNOWN_ERROR;
        switch (response.Type)
        {
            case HttpUtils.HttpResponseType.Success:
                // Any body that contains the substring 'id' counts as a created post. The Error
                // case carries no text.
                if(response.www.text.Contains("id"))
                {
                    result.Code = BaseResponse.CODE_SUCCESS;
                }
                break;
            case HttpUtils.HttpResponseType.Error:
                result.Code = BaseResponse.CODE_HTTP_ERROR;
                break;
            case HttpUtils.HttpResponseType.Timeout:
                result.Text = "Timeout";
                result.Code = BaseResponse.CODE_TIMEOUT;
                break;
        }
        callback(result);
    }

    private void PreformGetFriends(string requsetString, Action<FriendsListResponse> callback, bool reqInstalled)
    {
        HttpUtils.HttpRequest request = new HttpUtils.HttpRequest();
        request.Url = requsetString;

        StartWebRequest(request, (response) =>
            {
                OnGetFriendsFinished(response, callback, reqInstalled);
            });
    }
    private void OnGetFriendsFinished(HttpUtils.HttpResponse response, Action<FriendsListResponse> callback, bool reqInstalled)
    {
        FriendsListResponse resp = new FriendsListResponse();
        switch (response.Type)
        {
            case HttpUtils.HttpResponseType.Success:
                resp.Code = BaseResponse.CODE_SUCCESS;
                // Text holds the full raw JSON, including entries that the filter below drops.
                resp.Text = response.www.text;
                FacebookProfileList profileList = new FacebookProfileList();
                JsonObject.JSON jsonObject = new JsonObject.JSON(response.www.text);
                profileList.ReadFromJson(jsonObject);
                List<SocialProfile> friends = new List<SocialProfile>();
                foreach (var item in profileList.data)
                { 
                    // For in-app lists only entries whose installed flag is true are kept, while
                    // invitable lists keep every entry. For example, 3 entries with 1 installed
                    // give 1 friend or 3.
                    if(reqInstalled)
                    {
                        if(item.installed)
                        {
                            friends.Add(item);
                        }
                    }
                    else
                    {
                        friends.Add(item);
                    }

                }

                resp.FriendsList = friends;
                break;
            
            case HttpUtils.HttpResponseType.Timeout:
                resp.Code = BaseResponse.CODE_TIMEOUT;
                resp.Text = "Timeout";
                break;
            case HttpUtils.HttpResponseType.Error:
                resp.Code = BaseResponse.CODE_HTTP_ERROR;
                resp.Text = response.www.error;
                break;
        }
        callback(resp);
    }

    private void OnGetProfileFinished(HttpUtils.HttpResponse httpResponse, Action<ProfileResponse> callback)
    {
        ProfileResponse response = new ProfileResponse();
        switch (httpResponse.Type)
        {
            case HttpUtils.HttpResponseType.Success:
                Debug.Log(httpResponse.www.text);
                FacebookSocialProfile profile = new FacebookSocialProfile();
                JsonObject.JSON jsonObject = new JsonObject.JSON(httpResponse.www.text);
                profile.ReadFromJson(jsonObject);
                response.Text = httpResponse.www.text;
                response.Code = BaseResponse.CODE_SUCCESS;
                response.Profile = profile;
                // Cached so that the parameterless GetUserProfile() can return it later without a
                // new request.
                _userProfile = response.Profile;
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
        callback(response);
    }

    /// <summary>
    /// Opens the SDK app request dialog with the Facebook message and the invite's UserIds;
    /// OnAppRequestFinished judges the reply.
    /// </summary>
    public override void Invite(InviteData invite, Action<BaseResponse> callback)
    {
        string message;
        string link;
        invite.GetData(SocialNetworkType.Facebook, out message, out link);
        Facebook.FacebookDelegate cb = (fbResult) =>
        {
            OnAppRequestFinished(fbResult, callback);
        };
        FB.AppRequest(message, invite.UserIds, null, null, null, 
            string.Empty, string.Empty, cb);
    }

    /// <summary>
    /// App requests and invites go through the same dialog and reply handling.
    /// </summary>
    public override void AppRequset(InviteData requestData, Action<BaseResponse> callback)
    {
        Invite(requestData, callback);
    }

    /// <summary>
    /// Builds GraphUrl + query + '?' + key=value pairs joined by '&amp;', then trims the last
    /// '&amp;'. For example, '/me' with fields=F and access_token=T gives GraphUrl +
    /// '/me?fields=F&amp;access_token=T', with the pairs in dictionary enumeration order. Values
    /// are inserted as given without escaping, and with no args the URL ends in a bare '?'.
    /// </summary>
    private  string PrepareRequset(string query, Dictionary<string, string> args = null)
    {
        StringBuilder builder = new StringBuilder();
        builder.Append(GraphUrl);
        builder.AppendFormat("{0}?", query);
        if (args != null)
        {
            foreach (var pair in args)
            {
                builder.AppendFormat("{0}={1}&", pair.Key, pair.Value);
            }
        }
        return builder.ToString().Trim(new char[] { '&' });
    }

    /// <summary>
    /// Returns null when the result passes, otherwise a message. A non-empty Error comes first;
    /// otherwise the substring 'error' anywhere in Text marks a failure.
    /// </summary>
    private  string CheckFbResult(FBResult fbresult)
    {
        if (!string.IsNullOrEmpty(fbresult.Error))
        {
            return "Error from www:\n" + fbresult.Error;
        }
        else if (fbresult.Text.Contains("error"))
        {
            return "Error from responce:\n" + fbresult.Text;
        }

        return null;
    }

    /// <summary>
    /// Saves the JSON from BaseAuthData.GetJson under FB_KEY after passing it through Encrypt;
    /// LoadLoginData reverses these steps with Decrypt.
    /// </summary>
    private void SaveLoginData(BaseAuthData data)
    {
        string dataStr = Encrypt(data.GetJson().serialized);
        PlayerPrefs.SetString(FB_KEY, dataStr);
    }

    /// <summary>
    /// Returns null when the key is missing or its value is empty, which makes Login run a fresh
    /// SDK login.
    /// </summary>
    private BaseAuthData LoadLoginData()
    {
        if (PlayerPrefs.HasKey(FB_KEY))
        {
            string dataFromKey = Decrypt(PlayerPrefs.GetString(FB_KEY));
            if (!string.IsNullOrEmpty(dataFromKey))
            {
                JsonObject.JSON json = new JsonObject.JSON(dataFromKey);
                BaseAuthData data = new BaseAuthData();
                data.ReadFromJson(json);
                return data;
            }
            else
            {
                return null;
            }
        }
        else
        {
            return null;
        }
    }

    /// <summary>
    /// Deletes only the saved entry; the in-memory token, id and IsLogined are left as they are.
    /// </summary>
    public  override void ClearLoginData()
    {
        PlayerPrefs.DeleteKey(FB_KEY);
    }

}
