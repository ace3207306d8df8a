/*
 * Builds analytics events for the game, sends them out, and keeps running counters in PlayerPrefs.
 * Init must run before SendEvent. Init starts Adjust with the current platform's token and creates
 * the worker list, so SendEvent would throw on a null list without it. SendEvent fills each event
 * in place with environment, device, app, progress and social fields, then passes it to every
 * worker. AddSocialData stores the profile and friend counts that later events copy. Each
 * PlayerPrefs counter has a getter that returns 0 when its key is absent, and an increment that
 * writes the getter's value plus one.
 */
using System;
using System.Collections.Generic;
using com.adjust.sdk;
using com.adjust.sdk.plugin;
using UnityEngine;

public class AnalyticsSender : MonoBehaviour
{
    /// <summary>
    /// Keys under which the counters persist in PlayerPrefs across sessions.
    /// </summary>
    private const string EVENT_ID_KEY = "event_id";
    private const string GAMES_COUNT_KEY = "games_count";
    private const string NORMAL_TRIES_KEY = "normal_tries";
    private const string JAR_TRIES_KEY = "jar_tries";
    private const string TIME_TRIES_KEY = "time_tries";
    private const string INNER_TRANSACTION_ID_KEY = "inner_transaction_id";
    private const string OUT_TRANSACTION_ID_KEY = "out_transaction_id";
    private const string VIRAL_ID_KEY = "viral_id";
    private const string INSTALL_TIME_KEY = "install_time";

    private List<IAnalyticsWorker> _workers;

    public FieldReplayReason FReplayReason;
    public static TransactionItem Item;
    public static TransactionReason Reason;

    public DeviceIdBridge IdBridge;
    public string AndroidAppId;
    public string iOSAppId;

    private string android_id;

    private string device_id;

    public string bundle_version;
    private string install_time;

    private SocialProfile _profile;
    private int app_friends;
    private int inv_friends;
    private int all_friends;

    /// <summary>
    /// Sandbox picks the Adjust environment and the event's environment label. Test only overrides
    /// that label to "test" and does not change how Adjust is launched.
    /// </summary>
    public bool Sandbox;
    public bool Test;
    public string AdjustAndroidToken;
    public string AdjsutIosToken;

    /// <summary>
    /// Each package item maps to its BonusPackageType price from UserDataHolder. None and any value
    /// not listed return 0.
    /// </summary>
    public static int GetPriceOpenItem(TransactionItem item)
    {
        switch (item)
        {
            case TransactionItem.None:
                return 0;
            case TransactionItem.Package1:
                return UserDataHolder.GetBonusPackagePrice(BonusPackageType.Package1);
            case TransactionItem.Package2:
                return UserDataHolder.GetBonusPackagePrice(BonusPackageType.Package2);
            case TransactionItem.Package3:
                return UserDataHolder.GetBonusPackagePrice(BonusPackageType.Package3);
            case TransactionItem.Package4:
                return UserDataHolder.GetBonusPackagePrice(BonusPackageType.Package4);
            case TransactionItem.Package5:
                return UserDataHolder.GetBonusPackagePrice(BonusPackageType.Package5);
            case TransactionItem.Package6:
                return UserDataHolder.GetBonusPackagePrice(BonusPackageType.Package6);
            case TransactionItem.Package7:
                return UserDataHolder.GetBonusPackagePrice(BonusPackageType.Package7);
            case TransactionItem.Package8:
                return UserDataHolder.GetBonusPackagePrice(BonusPackageType.Package8);
            default:
                return 0;
        }
    }
    public void Init()
    {
        // Recreating the list on each call means a second Init discards the workers built by the
        // first.
        _workers = new List<IAnalyticsWorker>();
        // The init data keeps its field defaults; nothing here changes them before the worker is
        // built.
        CustomWorkerAnalyticsInitData data = 
            new CustomWorkerAnalyticsInitData();

        string token = string.Empty;
        // Any platform that is not Android, including the editor, falls through to the iOS token.
        if (Application.platform == RuntimePlatform.Android)
        {
            token = AdjustAndroidToken;
        }
        else
        {
            token = AdjsutIosToken;
        }
        // An empty or null token skips the Adjust launch only; the analytics worker below is still
        // created.
        if (!string.IsNullOrEmpty(token))
        {
            if (Sandbox)
            {
                // Sandbox launches with Info logging and true as the last argument, while
                // production uses Warn and false.
                Adjust.appDidLaunch(token, AdjustUtil.AdjustEnvironment.Sandbox, AdjustUtil.LogLevel.Info, true);
            }
            else
            {
                Adjust.appDidLaunch(token, AdjustUtil.AdjustEnvironment.Production, AdjustUtil.LogLevel.Warn, false);
            }
            
        }
        // The worker's constructor also configures the shared event tracker.
        CustomAnalyticsWorker worker = new CustomAnalyticsWorker(data);
        _workers.Add(worker);
    }

    private void OnDeviceIdToken(string id)
    {
        device_id = id;
    }

    /// <summary>
    /// Reads the static int field Build.VERSION.SDK_INT through JNI and returns it as a decimal
    /// string, so 29 becomes "29".
    /// </summary>
    public static string OSVersion
    {
        get
        {
            IntPtr clazz = AndroidJNI.FindClass("android.os.Build$VERSION");
            IntPtr fieldID = AndroidJNI.GetStaticFieldID(clazz, "SDK_INT", "I");
            return AndroidJNI.GetStaticIntField(clazz, fieldID).ToString();
        }
    }

    /// <summary>
    /// Overwrites fields of the caller's event. The Test check comes after the Sandbox choice, so
    /// Sandbox=true with Test=true yields "test".
    /// </summary>
    private void AddRenviTroMetadata(AnalyticsEvent ev)
    {
        if (Sandbox)
        {
            ev.environment = "sandbox";
        }
        else
        {
            ev.environment = "production";
        }
        if (Test)
        {
            ev.environment = "test";
        }
        // A null or empty device_id falls back to Unity's deviceUniqueIdentifier.
        if (!string.IsNullOrEmpty(device_id))
        {
            ev.idfv_gadid = device_id;
        }
        else
        {
            ev.idfv_gadid = SystemInfo.deviceUniqueIdentifier;
        }

        ev.app_id = (Application.platform == RuntimePlatform.Android) ? AndroidAppId : iOSAppId;

        ev.android_id = android_id;
        ev.app_version = bundle_version;
        ev.device_language = Application.systemLanguage.ToString();
        ev.device_manufacturer = SystemInfo.deviceModel;
        ev.device_model = SystemInfo.deviceModel;
        ev.screen_resolution = string.Format("{0}x{1}", Screen.width, Screen.height);
        ev.os_name = SystemInfo.operatingSystem;
        ev.os_version = OSVersion;
        ev.location_star_total = UserDataHolder.GetTotalStars();
        // game_count is only set while the scene named "game" is loaded; elsewhere the event keeps
        // whatever value it already had.
        if (Application.loadedLevelName == "game")
        {
            ev.game_count = GetGamesCount();
        }
        ev.install_time = install_time;
        // Social fields are filled only after AddSocialData has supplied a non-null profile. Sex
        // codes 0, 1 and 2 map to "z", "f" and "m"; any other code leaves user_gender_app
        // untouched.
        if (_profile != null)
        {
            ev.uid = _profile.Uid;
            ev.user_friends_app = app_friends;
            ev.user_friends_invitable = inv_friends;
            ev.user_friends_total = all_friends;
            ev.user_city_app = _profile.City;
            ev.user_age_app = _profile.Age;
            ev.user_country_app = _profile.Country;
            switch (_profile.Sex)
            {
                case 0:
                    ev.user_gender_app = "z";
                    break;
                case 1:
                    ev.user_gender_app = "f";
                    break;
                case 2:
                    ev.user_gender_app = "m";
                    break;
            }
        }
    }

    public void AddSocialData(SocialProfile profile, int inAppFriendsCount, int invFriendsCount)
    {
        // The stored values feed every later event. For example, 3 in-app and 7 invitable friends
        // give all_friends = 10.
        _profile = profile;
        app_friends = inAppFriendsCount;
        inv_friends = invFriendsCount;
        all_friends = app_friends + inv_friends;
    }

    public void SendEvent(AnalyticsEvent @event)
    {
        // Metadata is added before dispatch, so every worker receives the same filled event
        // object, in the order the workers were added.
        AddRenviTroMetadata(@event);
        foreach (IAnalyticsWorker worker in _workers)
        {
            worker.SendObject(@event);
        }
    }

    /// <summary>
    /// The first call stores and returns 0. Each later call returns the stored value plus one and
    /// saves it, so a stored 4 yields 5.
    /// </summary>
    public int GetEventID()
    {
        int id = 0;
        if (PlayerPrefs.HasKey(EVENT_ID_KEY))
        {
            id = PlayerPrefs.GetInt(EVENT_ID_KEY) + 1;
        }
        PlayerPrefs.SetInt(EVENT_ID_KEY, id);
        return id;
    }
    public int GetGamesCount()
    {
        if (PlayerPrefs.HasKey(GAMES_COUNT_KEY))
        {
            return PlayerPrefs.GetInt(GAMES_COUNT_KEY);
        }
        return 0;
    }
    /// <summary>
    /// With no key saved, the getter gives 0, so the first increment stores 1.
    /// </summary>
    public void IncreaseGamesCount()
    {
        int count = GetGamesCount();
        count++;
        PlayerPrefs.SetInt(GAMES_COUNT_KEY, count);
    }

    public int GetNormalModeTriesCount()
    {
        if (PlayerPrefs.HasKey(NORMAL_TRIES_KEY))
        {
            return PlayerPrefs.GetInt(NORMAL_TRIES_KEY);
        }
        return 0;
    }
    public void IncreaseNormalModeTriesCount()
    {
        int count = GetNormalModeTriesCount();
        count++;
        PlayerPrefs.SetInt(NORMAL_TRIES_KEY, count);
    }
    /// <summary>
    /// The transaction and viral counters follow the same pattern: read with a 0 default, then an
    /// increment that stores the value plus one.
    /// </summary>
    public int GetInnerTransactionId()
    {
        if (PlayerPrefs.HasKey(INNER_TRANSACTION_ID_KEY))
        {
            return PlayerPrefs.GetInt(INNER_TRANSACTION_ID_KEY);
        }
        return 0;
    }
    public void IncreaseInnerTransactionId()
    {
        int count = GetInnerTransactionId();
        count++;
        PlayerPrefs.SetInt(INNER_TRANSACTION_ID_KEY, count);
    }
    public int GetOutTransactionId()
    {
        if (PlayerPrefs.HasKey(OUT_TRANSACTION_ID_KEY))
        {
            return PlayerPrefs.GetInt(OUT_TRANSACTION_ID_KEY);
        }
        return 0;
    }
    public void IncreaseOutTransactionId()
    {
        int count = GetOutTransactionId();
        count++;
        PlayerPrefs.SetInt(OUT_TRANSACTION_ID_KEY, count);
    }

    public int GetViralId()
    {
        if (PlayerPrefs.HasKey(VIRAL_ID_KEY))
        {
            return PlayerPrefs.GetInt(VIRAL_ID_KEY);
        }
        return 0;
    }
    public void IncreaseViralId()
    {
        int count = GetViralId();
        count++;
        PlayerPrefs.SetInt(VIRAL_ID_KEY, count);
    }
}
