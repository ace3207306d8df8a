/*
 * Sends messages to the game server as UTF-8 POST bodies through the RequestManager queue, and
 * defines request-data classes that fill outgoing message objects. BaseRequestData holds an Id and
 * maps a social network to a short key. AuthRequestData adds friend and name fields, and its three
 * subclasses copy their fields into a best-score, post or accept message through PrepareMessage.
 */
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public class ServerConnector : MonoBehaviour
{
    public const string SERVER_URL = "https://game-server.example/";

    /// <summary>
    /// The game server's address, a setting that defaults to SERVER_URL.
    /// </summary>
    public static string ServerUrl = SERVER_URL;

    [SerializeField]
    private RequestManager _manager;

    public void Send(string message, System.Action<string> callback)
    {
        ManagedRequestData request = new ManagedRequestData();
        request.Request.url = ServerUrl;
        request.Callback = callback;
        // A null message throws here before anything is queued; otherwise the body is never null,
        // so the request goes out as a POST.
        request.Request.postData = Encoding.UTF8.GetBytes(message);
        _manager.AddRequest(request);
    }
}

public class AuthRequestData : BaseRequestData
{
    public List<string> Friends;
    public string FirstName;
    public string LastName;
    public int sex;
    public SocialNetworkType type;

    /// <summary>
    /// FirstName and LastName start as "mobile"; sex and type keep their type defaults.
    /// </summary>
    public AuthRequestData()
    {
        Friends = new List<string>();
        FirstName = "mobile";
        LastName = "mobile";
    }
}

public class BaseRequestData
{
    public string Id;

    protected string GetNetworkKey(SocialNetworkType type)
    {
        switch (type)
        {
            case SocialNetworkType.Facebook:
                return "fb";
            case SocialNetworkType.OK:
                return "ok";
            case SocialNetworkType.VK:
                return "vk";
            // Any type not listed maps to "fb", the same as Facebook.
            default:
                return "fb";
        }
    }
}

public class BestScoreRequestData : AuthRequestData
{
    public int level;
    public int season;

    public void PrepareMessage(BestScoreMessage message)
    {
        message.@params.level = level;
        message.@params.season = season;
        // The network type goes into the message as its short key from GetNetworkKey.
        message.@params.type = GetNetworkKey(type);
    }
}

public class PostRequestData : AuthRequestData
{
    public PostMessageType requestType;

    public void PrepareMessage(PostServerMessage message)
    {
        Debug.Log("PostRequestData: PrepareMessage: " + requestType);
        // Only Lives and Paywall set a name; any other type leaves the message's name as it was.
        switch (requestType)
        {
            case PostMessageType.Lives:
                message.@params.name = PostServerMessage.GET_LIFE;
                break;
            case PostMessageType.Paywall:
                message.@params.name = PostServerMessage.GET_KEYS;
                break;
        }
        message.@params.@params = Friends;
    }
}

public class AcceptRequestData : AuthRequestData
{
    public bool IsRequest;
    public PostMessageType Category;

    public void PrepareMessage(AcceptServerMessage message)
    {
        // IsRequest chooses between the request and response accept methods.
        if (IsRequest)
        {
            message.method = AcceptServerMessage.REQUEST_ACCEPT;
        }
        else
        {
            message.method = AcceptServerMessage.RESPONSE_ACCEPT;
        }

        // A category not listed leaves the message's category as it was.
        switch (Category)
        {
            case PostMessageType.Lives:
                message.@params.category = AcceptServerMessageParams.GET_LIFE;
                break;
            case PostMessageType.Paywall:
                message.@params.category = AcceptServerMessageParams.GET_KEYS;
                break;
            case PostMessageType.NewFriend:
                message.@params.category = AcceptServerMessageParams.INVITED_FRIENDS;
                break;
            case PostMessageType.Boosters:
                message.@params.category = AcceptServerMessageParams.GET_BOOSTERS;
                break;
        }
        message.@params.friends = Friends;
    }
}
