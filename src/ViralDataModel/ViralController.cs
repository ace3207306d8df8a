/*
 * Keeps social and engagement state for the player. A ViralData record is loaded from player prefs
 * by Init and written back after each change, and in-memory flags track the friends quest and coin
 * requests. Callers report events such as a completed quest, an app-rate press, a life request or
 * a viral action, and ask whether the quest is done or a request may be sent. ViralData converts
 * its fields to and from a JSON object by fixed keys, and FriendRequestData does the same for each
 * stored friend request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ViralDataModel;
using UnityEngine;
using Random = UnityEngine.Random;

public class ViralController
{
    public const string MERMAID_HELPER = "mermaid";
    /// <summary>
    /// Null until Init runs, so every method that reads or writes it needs Init to run first.
    /// </summary>
    private static ViralData _data;

    public static void Init()
    {
        _data = PlayerPrefsSaver.ReadViralData();
    }

    public static void RefreshDataAfterUnpause()
    {
        CalculateLivesMessagesTime();
        PlayerPrefsSaver.WriteViralData(_data);
    }

    /// <summary>
    /// Not saved; it holds only what Report3FriendsInGame and ReportClearFriends set during this
    /// run.
    /// </summary>
    private static bool _questFriends = false;

    private const int MAX_COINS_PER_DAY = 3;

    /// <summary>
    /// Starts true; ReportCountFriendWithoutCoin clears it.
    /// </summary>
    private static bool _isCanSendCoinsRequests = true;


    public static void Report3FriendsInGame()
    {
        _questFriends = true;
    }

    public static void ReportClearFriends()
    {
        _questFriends = false;
    }

    public static void ReportQuestRewardToken()
    {
        _data.QuestCompleted = true;
        PlayerPrefsSaver.WriteViralData(_data);
    }

    public static ViralQuestData CheckViralQuest()
    {
        ViralQuestData data = new ViralQuestData();
        data.Friends = _questFriends;
        // Friends comes from the in-memory flag, Levels from UserDataHolder with fixed arguments,
        // and AlreadyCompleted from the saved record.
        data.Levels = UserDataHolder.IsLevelPassed(0, 9);
        data.AlreadyCompleted = _data.QuestCompleted;
        return data;
    }

    public static void ReportLogout()
    {
        PlayerPrefsSaver.WriteViralData(_data);
    }

    public static bool IsAppRatePressed()
    {
        return _data.IsAppRatePressed;
    }

    public static void ReportAppRatePressed()
    {
        _data.IsAppRatePressed = true;
        PlayerPrefsSaver.WriteViralData(_data);
    }

    public static bool IncreaseFactCounter()
    {
        bool result = false;
        // Counts up to 5, and the call that finds 5 resets the count to 0 and returns true.
        // Starting from 0, the sixth call is the first to return true.
        if (_data.FactDisplayCount < 5)
        {
            _data.FactDisplayCount ++;
        }
        else
        {
            _data.FactDisplayCount = 0;
            result = true;
        }
        Debug.Log("interesting fact counter: " + _data.FactDisplayCount);
        PlayerPrefsSaver.WriteViralData(_data);
        return result;
    }

    public static void AddLivesMessages(List<ServerDataModel.SocialMailData> prize)
    {
    }

    public static void TakeLivesFromFriends(int count)
    {
        // The record is saved before the lives are restored.
        PlayerPrefsSaver.WriteViralData(_data);
        UserDataHolder.RestoreLivesWithFriends(count);
    }

    public static void ReportSendLives()
    {
    }

    public static void ReportAskLives()
    {
        // The time is written with FriendRequestData.TIME_PATTERN and read back by
        // IsCanSendLiveRequestNow with DateTime.TryParse.
        _data.LastLiveRequestTime = DateTime.Now.ToString(FriendRequestData.TIME_PATTERN);
        PlayerPrefsSaver.WriteViralData(_data);
    }

    public static bool IsCanSendLiveRequestNow()
    {
        // With no request stored yet, a request may be sent.
        if (String.IsNullOrEmpty(_data.LastLiveRequestTime))
        {
            return true;
        }

        DateTime requestTime = DateTime.Now;
        if (DateTime.TryParse(_data.LastLiveRequestTime, out requestTime))
        {
            // A request made in an earlier year, or on an earlier day of the current year, allows
            // another. For example, a stored day 40 with today as day 41 gives true, while the
            // same day gives false. A later stored time, or a string that fails to parse, gives
            // false.
            if (requestTime.Year < DateTime.Now.Year)
            {
                return true;
            }

            if (DateTime.Now.DayOfYear > requestTime.DayOfYear)
            {
                return true;
            }
        }

        return false;
    }


    private static void CalculateLivesMessagesTime()
    {
       
    }

    public static void ReportCountFriendWithoutCoin(int count)
    {
        // Reaching MAX_COINS_PER_DAY friends turns coin requests off. Nothing in this class sets
        // the flag back, so it stays off for the rest of the run.
        if (count >= MAX_COINS_PER_DAY)
        {
            _isCanSendCoinsRequests = false;
        }
    }

    public static bool IsCanSendCoinsRequest()
    {
        return _isCanSendCoinsRequests;
    }

    public static int GetViralActionId()
    {
        return _data.ViralAmountActions;
    }

    public static void IncreaseViralActionId()
    {
        // Each call saves the record, so GetViralActionId still returns the new value after a
        // restart.
        _data.ViralAmountActions++;
        PlayerPrefsSaver.WriteViralData(_data);
    }
}

namespace ViralDataModel
{
    /// <summary>
    /// Player-prefs record for ViralController; each field is stored under its own JSON key.
    /// </summary>
    public class ViralData
    {
        private const string QUEST_COMPLETED_KEY = "quest_completed";
        private const string FRIEND_REQUESTS_KEY = "friend_requests";
        private const string FRIEND_REQUEST_TIME_KEY = "request_time";
        private const string FRIEND_HELPER = "friend_helper";
        private const string APP_RATE_PRESSED = "app_rate_pressed";
        private const string FACT_COUNT = "fact_count";
        private const string LIVE_MESSAGE_KEY = "live_messages";
        private const string LAST_LIVE_REQUEST_TIME = "last_live_requset_time";
        private const string VIRAL_AMOUNT_ACTIONS_KEY = "viral_amount_actions";
        public bool QuestCompleted;
        public List<FriendRequestData> FriendsRequests;
        public String FriendRequestTime;
        public string[] FriendHelperData;
        public bool IsAppRatePressed;
        public string LastLiveRequestTime;
        public int ViralAmountActions;
        public int FactDisplayCount;
 

        public ViralData()
        {
            FriendsRequests = new List<FriendRequestData>();
            // Five helper slots, with the first preset to MERMAID_HELPER and the rest starting
            // null.
            FriendHelperData = new string[5];
            FriendHelperData[0] = ViralController.MERMAID_HELPER;
            LastLiveRequestTime = String.Empty;
        }

        public string ToJsonString()
        {
            
            JsonObject.JSON json = new JsonObject.JSON();
            json.fields.Add(QUEST_COMPLETED_KEY, QuestCompleted);

            // Each friend request is turned into its own JSON string and wrapped as a nested
            // object.
            JsonObject.JSON[] friendsArray = new JsonObject.JSON[FriendsRequests.Count];
            for (int i = 0; i < friendsArray.Length; i++)
            {
                friendsArray[i] = new JsonObject.JSON(FriendsRequests[i].ToJsonString());
            }

            json.fields.Add(FRIEND_REQUESTS_KEY, friendsArray);
            json.fields.Add(FRIEND_REQUEST_TIME_KEY, FriendRequestTime);
            json.fields.Add(FRIEND_HELPER, FriendHelperData);
            json.fields.Add(APP_RATE_PRESSED, IsAppRatePressed);
            json.fields.Add(FACT_COUNT, FactDisplayCount);
            json.fields.Add(LAST_LIVE_REQUEST_TIME, LastLiveRequestTime);
            json.fields.Add(VIRAL_AMOUNT_ACTIONS_KEY, ViralAmountActions);
            
            
            return json.serialized;
        }
        
        public void ReadFromJson(string json)
        {
            JsonObject.JSON data = new JsonObject.JSON(json);
            QuestCompleted = data.ToBoolean(QUEST_COMPLETED_KEY);
            JsonObject.JSON[] friendsArray = data.ToArray<JsonObject.JSON>(FRIEND_REQUESTS_KEY);
            FriendsRequests = new List<FriendRequestData>();
            for (int i = 0; i < friendsArray.Length; i++)
            {
                FriendRequestData friendData = new FriendRequestData();
                friendData.ReadFromJsonObject(friendsArray[i]);
                FriendsRequests.Add(friendData);
            }

            FriendRequestTime = data.ToString(FRIEND_REQUEST_TIME_KEY);

            // When the helper key is absent, the current slots stay as they are. Fewer than five
            // stored entries overwrite the first slots and keep the rest: one stored entry
            // replaces slot 0, and slots 1 to 4 keep their values. Five or more entries replace
            // the whole array, which may then hold more than five.
            if (data.fields.ContainsKey(FRIEND_HELPER))
            {
                string[] helpers = data.ToArray<string>(FRIEND_HELPER);
                if (helpers.Length < 5)
                {
                    Array.Copy(helpers, FriendHelperData, helpers.Length);
                }
                else
                {
                    FriendHelperData = helpers;
                }
            }

            IsAppRatePressed = data.ToBoolean(APP_RATE_PRESSED);
            FactDisplayCount = data.ToInt(FACT_COUNT);
            LastLiveRequestTime = data.ToString(LAST_LIVE_REQUEST_TIME);
            ViralAmountActions = data.ToInt(VIRAL_AMOUNT_ACTIONS_KEY);
        }
        
        
    }

    public class FriendRequestData
    {
        /// <summary>
        /// Format used when ViralController writes LastLiveRequestTime.
        /// </summary>
        public const string TIME_PATTERN = "yyyy.MM.dd HH:mm:ss";
        private const string ID_KEY = "Id";
        private const string LASTTIME_KEY = "LastTime";
        public string Id;
        public string LastTime;

        public void ReadFromJsonObject(JsonObject.JSON jsonObject)
        {
            Id = jsonObject.ToString(ID_KEY);
            LastTime = jsonObject.ToString(LASTTIME_KEY);
        }

        public string ToJsonString()
        {
            JsonObject.JSON json = new JsonObject.JSON();
            json.fields.Add(ID_KEY, Id);
            json.fields.Add(LASTTIME_KEY, LastTime);
            return json.serialized;
        }
    }

    /// <summary>
    /// Result of CheckViralQuest; each flag reports one condition of the viral quest.
    /// </summary>
    public class ViralQuestData
    {
        public bool Friends;
        public bool Levels;
        public bool AlreadyCompleted;
    }
}
