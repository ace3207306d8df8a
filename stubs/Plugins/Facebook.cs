// Stand-in for the Facebook Unity SDK (old 5.x/6.x API: FB, FBResult, Facebook delegates): no network.
// Init succeeds at once; Login signs in the user StandInUserId with the token the Graph stand-in
// (StandInServer) knows for that user; Feed and AppRequest answer with a made-up post id / request id.
// Graph calls go over WWW, not through here.
using System.Collections.Generic;

namespace Facebook
{
    public delegate void FacebookDelegate(FBResult result);
    public delegate void InitDelegate();
    public delegate void HideUnityDelegate(bool isUnityShown);
}

public class FBResult
{
    public FBResult(string text, string error = null)
    {
        Text = text;
        Error = error;
    }

    public string Text { get; private set; }
    public string Error { get; private set; }
}

public static class FB
{
    private static int _lastId = 1000;

    public static bool IsInitialized { get; private set; }
    public static bool IsLoggedIn { get; private set; }
    public static string AccessToken { get; private set; }
    /// <summary>Stand-in only: the user who signs in (one of StandInServer.Users).</summary>
    public static string StandInUserId = StandInServer.Users[0][0];

    public static void Init(Facebook.InitDelegate onInitComplete, Facebook.HideUnityDelegate onHideUnity = null)
    {
        IsInitialized = true;
        if (onInitComplete != null)
            onInitComplete();
    }

    public static void Login(string scope, Facebook.FacebookDelegate callback)
    {
        IsLoggedIn = true;
        AccessToken = StandInServer.TokenOf(StandInUserId);
        if (callback != null)
            callback(new FBResult("{\"access_token\":\"" + AccessToken + "\",\"is_logged_in\":true}"));
    }

    public static void Logout()
    {
        IsLoggedIn = false;
        AccessToken = "";
    }

    public static void Feed(string toId, string link, string linkName, string linkCaption, string linkDescription,
        string picture, string mediaSource, string actionName, string actionLink, string reference,
        Dictionary<string, string[]> properties, Facebook.FacebookDelegate callback)
    {
        if (callback != null)
            callback(new FBResult("{\"id\":\"" + NextId() + "_" + NextId() + "\"}"));
    }

    public static void AppRequest(string message, string[] to, string filters, string[] excludeIds, int? maxRecipients,
        string data, string title, Facebook.FacebookDelegate callback)
    {
        var reply = new JsonObject.JSON();
        reply.fields.Add("request", NextId());
        reply.fields.Add("to", to ?? new string[0]);
        if (callback != null)
            callback(new FBResult(reply.serialized));
    }

    private static string NextId()
    {
        _lastId++;
        return _lastId.ToString();
    }
}
