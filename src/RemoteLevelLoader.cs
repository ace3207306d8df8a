/*
 * Keeps downloaded level data current. CheckLevels starts a refresh once a day has passed since
 * the last successful hash check. A refresh fetches the server's levels hash and compares it with
 * the stored hash, or with the LevelLoader's hash if nothing has been downloaded yet. On a
 * mismatch it downloads all seasons, stores the response text and hash in PlayerPrefs, and calls
 * ChangeSource on the LevelLoader. Init must be called first, because the callbacks use the
 * LevelLoader it receives.
 */
using System;
using System.Text;
using System.Collections.Generic;
using UnityEngine;

public class RemoteLevelLoader : MonoBehaviour
{
    public const string LOCAL_LEVELS_KEY = "LocalLevels";
    public const string LOCAL_LEVELS_HASH = "LocalLevelsHash";
    private const string CHECK_TIME = "CheckTime";

    private const bool _debugMode = false;

    private LevelLoader _levelLoader;
    /// <summary>
    /// Time of the last successful hash check, persisted under CHECK_TIME.
    /// </summary>
    private DateTime _checkTime;
    
    private bool _isReady = true;


    public void Init(LevelLoader levelLoader)
    {
        _levelLoader = levelLoader;
        
        _checkTime = DateTime.Now;

        if (PlayerPrefs.HasKey(CHECK_TIME))
        {
            string timeString = PlayerPrefs.GetString(CHECK_TIME);

            // If the stored text does not parse, TryParse sets _checkTime to DateTime.MinValue, so
            // the next CheckLevels refreshes.
            DateTime.TryParse(timeString, out _checkTime);
        }
        else
        {
            // On first run the time is set a day back, so the first CheckLevels call starts a
            // refresh.
            _checkTime = DateTime.Now - new TimeSpan(24, 0, 0);
            PlayerPrefs.SetString(CHECK_TIME, _checkTime.ToString("yyyy.MM.dd HH:mm:ss"));
        }
    }

    public void CheckLevels()
    {
        TimeSpan timeSpan = DateTime.Now - _checkTime;

        WriteLog("RemoteLevelLoader: check time delta: " + timeSpan.TotalHours);

        // For example, a last check 30 hours ago gives 1.25 days and refreshes, while 20 hours
        // gives 0.83 and does nothing.
        if (timeSpan.TotalDays >= 1)
        {
            RefreshLevels();
        }
    }

    public void RefreshLevels()
    {
        // With no network nothing is started, and _isReady keeps its value.
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            // _isReady stops overlapping refreshes; it is set back to true when the refresh ends:
            // with no new hash, or at the end of LoadRemoteLevel.
            if (_isReady)
            {
                _isReady = false;
                StartCoroutine(LoadRemoteHash(OnRemoteHashRecieved));
                WriteLog("RemoteLevelLoader: start refresh");
            }
            else
            {
                WriteLog("RemoteLevelLoader: not ready");
            }
        }
    }

    private void OnRemoteHashRecieved(string remoteHash)
    {
        WriteLog("RemoteLevelLoader hash: " + remoteHash);

        // LoadRemoteHash passes an empty string on a network error or an unsuccessful reply, which
        // ends the refresh here.
        if (string.IsNullOrEmpty(remoteHash) == false)
        {
            bool needReload = false;

            string currentHash = string.Empty;
            if (PlayerPrefs.HasKey(LOCAL_LEVELS_HASH))
            {
                currentHash = PlayerPrefs.GetString(LOCAL_LEVELS_HASH);
            }

            // A hash saved from an earlier download takes precedence; the LevelLoader's hash is
            // compared only when no download has been stored.
            if (string.IsNullOrEmpty(currentHash) == false)
            {
                if (currentHash != remoteHash)
                {

                    WriteLog(string.Format("RemoteLevelLoader: local-({0},{1})", remoteHash, currentHash));
                    needReload = true;
                }
            }
            else
            {
                if (_levelLoader.LevelsHash != remoteHash)
                {
                    WriteLog(string.Format("RemoteLevelLoader: static-({0},{1})", remoteHash, _levelLoader.LevelsHash));
                    needReload = true;
                }
            }


            if (needReload)
            {
                // _isReady stays false until LoadRemoteLevel finishes.
                StartCoroutine(LoadRemoteLevel(remoteHash));
            }
            else
            {
                _isReady = true;
                WriteLog("RemoteLevelLoader: end refresh - no changes");
            }
        }
        else
        {
            _isReady = true;
        }
    }

    private System.Collections.IEnumerator LoadRemoteHash(Action<string> callback)
    {
        WriteLog("RemoteLevelLoader: start load hash");

        JsonObject.JSON request = new JsonObject.JSON();

        request.fields.Add("method", "data/seasons_hash");
        // Both ppid and params are sent as the boolean true.
        request.fields.Add("ppid", true);
        request.fields.Add("params", true);

        byte[] postData = Encoding.UTF8.GetBytes(request.serialized);
        WWW www = new WWW(ServerConnector.ServerUrl, postData);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            JsonObject.JSON result = new JsonObject.JSON(www.text);
            bool success = result.ToBoolean("success");

            if (success)
            {
                // The check time advances only on a successful reply, so failed checks are retried
                // on the next CheckLevels.
                _checkTime = DateTime.Now;
                PlayerPrefs.SetString(CHECK_TIME, _checkTime.ToString("yyyy.MM.dd HH:mm:ss"));


                JsonObject.JSON data = result.ToJSON("data");
                string remoteHash = data.ToString("hash");
                callback.Invoke(remoteHash);
            }
            else
            {
                callback.Invoke(string.Empty);
            }
        }
        else
        {
            callback.Invoke(string.Empty);
        }
    }

    private System.Collections.IEnumerator LoadRemoteLevel(string hash)
    {
        WriteLog("RemoteLevelLoader: start load levels");

        JsonObject.JSON request = new JsonObject.JSON();

        request.fields.Add("method", "data/seasons");
        request.fields.Add("ppid", true);
        request.fields.Add("params", true);

        byte[] postData = Encoding.UTF8.GetBytes(request.serialized);
        WWW www = new WWW(ServerConnector.ServerUrl, postData);
        yield return www;

        if (string.IsNullOrEmpty(www.error))
        {
            JsonObject.JSON result = new JsonObject.JSON(www.text);
            bool success = result.ToBoolean("success");

            if (success)
            {
                // The hash is stored only after a successful download, so a failed download is
                // retried on a later refresh. The full response text is stored as the local
                // levels.
                PlayerPrefs.SetString(LOCAL_LEVELS_HASH, hash);
                PlayerPrefs.SetString(LOCAL_LEVELS_KEY, www.text);
                _levelLoader.ChangeSource();
            }
        }

        // Reset on every path, including a network error or an unsuccessful reply, so later
        // refreshes can run.
        _isReady = true;
        WriteLog("RemoteLevelLoader: end load levels");
    }

    /// <summary>
    /// The body is empty, so every WriteLog call produces no output.
    /// </summary>
    private void WriteLog(string log)
    {
    }
}
