/*
 * Each request spawns a RequestObject from RequestPrefab. Its completion removes the data from the
 * pending list, calls the request's own callback, raises OnRequestFinished and then starts the
 * next request. The running request stays in _pending until it finishes, and the next one started
 * is the most recently added.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Runs one request at a time; the rest wait in _pending until the current one finishes.
/// </summary>
public class RequestManager : MonoBehaviour
{
    [SerializeField]
    private GameObject RequestPrefab;

    private List<ManagedRequestData> _pending;
    private RequestObject _currentRequest;
    private ManagedRequestData _currentData;

    public event System.Action<ManagedRequestData, string> OnRequestFinished;

    public void AddRequest(ManagedRequestData data)
    {
        Debug.Log(data.Request.url);
        if (_pending == null)
        {
            _pending = new List<ManagedRequestData>();
        }

        _pending.Add(data);
        StartNextRequest();
    }

    private void StartRequest(ManagedRequestData data)
    {
        GameObject go = Instantiate(RequestPrefab) as GameObject;
        _currentRequest = go.GetComponent<RequestObject>();
        _currentData = data;
        // With no network or an empty url, Send reports failure at once, so
        // OnCurrentRequestFinished can run and start the next request before this call returns.
        _currentRequest.Send(data.Request, OnCurrentRequestFinished);  
    }

    private void StartNextRequest()
    {
        // A null _currentRequest is the only idle signal; it is cleared after the callbacks of the
        // finished request.
        if (_currentRequest == null && _pending != null && _pending.Count > 0)
        {            
            // Takes the last entry, so with A running and B then C waiting, C runs before B.
            StartRequest(_pending[_pending.Count - 1]);
        }
    }

    private void OnCurrentRequestFinished(string result)
    {
        _pending.Remove(_currentData);
        if (_currentData.Callback != null)
        {
            _currentData.Callback(result);
        }

        if (OnRequestFinished != null)
        {
            OnRequestFinished(_currentData, result);
        }

        // Cleared only after the callbacks, so a request added from a callback is just queued, and
        // being last in the list it is started right after.
        _currentRequest = null;
        StartNextRequest();
    }
}

public class ManagedRequestData
{
    public RequestObjectData Request;
    public System.Action<string> Callback;

    public ManagedRequestData()
    {
        // Request is created up front so callers can set url and postData directly.
        Request = new RequestObjectData();
    }
}
