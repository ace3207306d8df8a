/*
 * Counts battles started since the last rewarded ad and shows rewarded videos through the Unity
 * Ads SDK. Init restores the saved counter from PlayerPrefs and starts SDK initialization.
 * ReportSessionStarted raises the counter up to AD_SESSIONS, and IsSessionReady reports when it
 * has reached that cap. ShowAd plays a video; a finished result calls GiveReward, which grants the
 * reward, resets the counter to zero, saves it and raises OnRewardToken.
 */
using UnityEngine;
using UnityEngine.Advertisements;
using System;

public static class AdHelper
{
    private const string AD_ID_ANDROID = "YOUR_ANDROID_GAME_ID";
    private const string AD_ID_IOS = "YOUR_IOS_GAME_ID";

    /// <summary>
    /// Cap of the session counter. With 3, the third battle after a reward makes IsSessionReady
    /// true, and later battles keep the counter at 3.
    /// </summary>
    private const int AD_SESSIONS = 3;

    private const string AD_DATA_KEY = "ad_sessions";

    private static int _adSessions = 0;

    public static event Action OnRewardToken;

    public static void Init()
    {        
        _adSessions = ReadAdData();
        TryInitAfterStart();
    }

    /// <summary>
    /// The SDK is initialized only when the network is reachable, the SDK is not yet initialized
    /// and the platform is Android or iPhone. Any other supported platform falls through with no
    /// call and no log.
    /// </summary>
    public static void TryInitAfterStart()
    {
        var isTest = false;
        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            if (!Advertisement.isInitialized)
            {
                if (Advertisement.isSupported)
                {
					if (Application.platform == RuntimePlatform.Android)
					{
						Advertisement.Initialize(AD_ID_ANDROID, isTest);
					}
					else if (Application.platform == RuntimePlatform.IPhonePlayer)
					{
						Advertisement.Initialize(AD_ID_IOS, isTest);
					}
				}
				else
                {
                    Debug.LogWarning("Unity ad not supported!");
                }                
            }
            else
            {
                Debug.Log("init already start");
            }
        }
        else
        {
            Debug.Log("no internet - no init");
        }
    }

    public static void ReportSessionStarted()
    {
        if (_adSessions < AD_SESSIONS)
        {
            _adSessions++;
        }

        WriteAdData(_adSessions);
    }

    public static bool IsSessionReady()
    {
        return _adSessions == AD_SESSIONS;
    }

    public static bool IsVideoReady()
    {
        if (Application.isEditor)
        {
            return true;            
        }
        return Advertisement.IsReady();
    }

    public static void OnAdShowEnds(ShowResult result)
    {
        // Only a finished video pays out; skipped and failed results are ignored and leave the
        // counter as it is.
        switch (result)
        {
            case ShowResult.Finished:
                GiveReward();
                break;
        }
    }

    public static void ShowAd()
    {
        var options = new ShowOptions();
        options.resultCallback = OnAdShowEnds;
        Advertisement.Show(null, options);
    }
        

    public static void GiveReward()
    {
        UserDataHolder.GiveAdReward();
        _adSessions = 0;
        WriteAdData(_adSessions);

        if(OnRewardToken != null)
        {
            OnRewardToken();
        }
    }

    private static int ReadAdData()
    {
        int adSessions = 0;
        if (PlayerPrefs.HasKey(AD_DATA_KEY))
        {
            adSessions = PlayerPrefs.GetInt(AD_DATA_KEY);
        }

        return adSessions;
    }

    private static void WriteAdData(int data)
    {
        PlayerPrefs.SetInt(AD_DATA_KEY, data);
    }
}
