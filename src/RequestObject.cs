/*
 * Carries one WWW request on a throwaway object. Send starts it or fails at once, and Update polls
 * it each frame until it completes, errors or times out. The callback gets either the response
 * text or one of the error constants, at most once, and then CloseRequest destroys the object.
 * DontDestroyOnLoad keeps the object alive across scene loads while a request is in progress.
 */
using UnityEngine;

public class RequestObject : MonoBehaviour
{
    /// <summary>
    /// These strings are passed to the callback in place of a response body, so a response with the
    /// same text can't be told apart from them.
    /// </summary>
    public const string TIMEOUT_RESPONSE = "timeout";
    public const string NO_CONNECTION_RESPONSE = "no-connection";
    public const string HTTP_ERROR_RESPONSE = "server-error";
    public const string UNKNOWN_ERROR_RESPONSE = "unknown-error";

    public bool disposeRequest;

    /// <summary>
    /// Compared against realtimeSinceStartup, so time scale has no effect on it.
    /// </summary>
    public float timeOut = 30.0f;

    private System.Action<string> _callback;

    /// <summary>
    /// Also serves as the running flag: Update polls only while it is above zero, and CloseRequest
    /// sets it back to zero.
    /// </summary>
    private float sendStartTime = 0.0f;

    private WWW request;

    private void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    public void Send(RequestObjectData data, System.Action<string> callback = null)
    {
        _callback = callback;
        // Both failure branches call the callback synchronously from Send and destroy the object.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (string.IsNullOrEmpty(data.url))
            {
                OnReqeustFailed(UNKNOWN_ERROR_RESPONSE);
            }
            else
            {
                StartRequest(data.url, data.postData);
            }
        }
        else
        {
            request = null;
            OnReqeustFailed(NO_CONNECTION_RESPONSE);
        }
    }

    private void StartRequest(string url, byte[] postData)
    {
        sendStartTime = Time.realtimeSinceStartup;

        if (postData != null)
        {
            // WWW sends a POST when postData is given and a GET otherwise.
            request = new WWW(url, postData);
        }
        else
        {
            request = new WWW(url);
        }
    }

    public void CloseRequest()
    {
        sendStartTime = 0.0f;
        if (request != null)
        {
            // Disposed only when disposeRequest is set; otherwise the reference is just dropped.
            if (disposeRequest)
            {
                request.Dispose();
            }
            request = null;
        }
        // Destroys the host object, so each RequestObject serves a single request.
        Destroy(gameObject);
    }

    private void Update()
    {
        if (sendStartTime > 0.0f)
        {
            if (request != null)
            {
                if (!request.isDone)
                {
                    // Example: with timeOut 30 and a start at 12.0, the first frame at or after
                    // 42.0 fails with "timeout".
                    if ((Time.realtimeSinceStartup - sendStartTime) >= timeOut)
                    {
                        OnReqeustFailed(TIMEOUT_RESPONSE);
                    }
                }
                else if (!string.IsNullOrEmpty(request.error))
                {
                    Debug.LogError(request.error);
                    Debug.Log(request.url);
                    OnReqeustFailed(HTTP_ERROR_RESPONSE);
                }
                else
                {
                    // A callback exception is logged, not rethrown, so CloseRequest still runs.
                    try
                    {
                        if (_callback != null)
                        {
                            _callback(request.text);
                            // Cleared so no later path can call the callback a second time.
                            _callback = null;
                        }
                    }
                    catch (System.Exception exc)
                    {
                        Debug.LogError(exc);
                    }                    

                    CloseRequest();
                }
            }
            else
            {
                // Armed with no request object, the request ends as an unknown error.
                OnReqeustFailed(UNKNOWN_ERROR_RESPONSE);
            }
        }
    }

    private void OnReqeustFailed(string error)
    {
        try
        {
            if (_callback != null)
            {
                _callback(error);
                _callback = null;
            }
        }
        catch (System.Exception exc)
        {
            Debug.LogError(exc);
        }       

        CloseRequest();
    }
}

public class RequestObjectData
{
    public string url;
    public byte[] postData;
}
