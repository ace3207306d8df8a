/*
 * Holds plain data records for friends' best scores, friends' progress and the social login, each
 * with a reader and a writer over JsonObject.JSON. Inside each class the reader and writer share
 * the same key constants, so a record written by one can be read back by the other. The keys are
 * case-sensitive and use different casing from class to class. FriendsBestScore nests a list of
 * FriendsLevelInfo and SocialDataContainer a list of FriendsProgress, and each list is converted
 * element by element.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using JsonObject;
using ServerDataModel;


public class FriendsBestScore {
    private const string SEASON_KEY = "season";
    private const string LEVEL_KEY = "level";
    private const string LEVEL_INFO_KEY = "level_info";

    public int Season;
    public int Level;
    public List<FriendsLevelInfo> LevelInfo;

    public FriendsBestScore() {
        LevelInfo = new List<FriendsLevelInfo>();
    }

    /// <summary>
    /// Appends to LevelInfo instead of replacing it, so reading into an instance that already holds
    /// entries keeps the old entries alongside the new ones.
    /// </summary>
    public void ReadFromJson(JsonObject.JSON jsonObject) {
        Season = jsonObject.ToInt(SEASON_KEY);
        Level = jsonObject.ToInt(LEVEL_KEY);
        var infoArray = jsonObject.ToArray<JSON>(LEVEL_INFO_KEY);
        foreach(var infoJson in infoArray) {
            var bestInfo = new FriendsLevelInfo();
            bestInfo.ReadFromJson(infoJson);
            LevelInfo.Add(bestInfo);
        }
    }

    /// <summary>
    /// Writes LevelInfo as an array of nested objects under level_info; an empty list yields an
    /// empty array.
    /// </summary>
    public JSON ToJsonObject() {
        var json = new JSON();

        json.fields.Add(SEASON_KEY, Season);
        json.fields.Add(LEVEL_KEY, Level);
        JSON[] jsonInfos = new JSON[LevelInfo.Count];
        for(int i = 0; i < jsonInfos.Length; i++) {
            jsonInfos[i] = LevelInfo[i].ToJsonObject();
        }
        json.fields.Add(LEVEL_INFO_KEY, jsonInfos);

        return json;
    }
}

/// <summary>
/// One friend's id and score for a level, stored under capitalized keys.
/// </summary>
public class FriendsLevelInfo {
    private const string UID_KEY = "Uid";
    private const string SCORE_KEY = "Score";

    public string Uid;
    public int Score;

    public FriendsLevelInfo() {
    }

    public void ReadFromJson(JsonObject.JSON jsonObject) {
        Uid = jsonObject.ToString(UID_KEY);
        Score = jsonObject.ToInt(SCORE_KEY);
    }

    public JSON ToJsonObject() {
        var json = new JSON();

        json.fields.Add(UID_KEY, Uid);
        json.fields.Add(SCORE_KEY, Score);

        return json;
    }
}

public class FriendsProgress {
    private const string ID_KEY = "id";
    private const string SEASON_KEY = "season";
    private const string LEVEL_KEY = "level";

    public string Id;
    public int season;
    public int level;

    public FriendsProgress() {
    }

    public JSON ToJsonObject() {
        var result = new JSON();
        result.fields.Add(ID_KEY, Id);
        result.fields.Add(SEASON_KEY, season);
        result.fields.Add(LEVEL_KEY, level);
        return result;
    }

    public void ReadFromJson(JsonObject.JSON jsonObject) {
        Id = jsonObject.ToString(ID_KEY);
        season = jsonObject.ToInt(SEASON_KEY);
        level = jsonObject.ToInt(LEVEL_KEY);
    }
}

public class SocialDataContainer {
    private const string FRIENDS_PROGRESS = "friends_progress";

    public List<FriendsProgress> FriendProgressList;

    public SocialDataContainer() {
        FriendProgressList = new List<FriendsProgress>();
    }

    public JsonObject.JSON ToJsonObject() {
        JSON result = new JSON();
        JSON[] json = new JSON[FriendProgressList.Count];
        for(int i = 0; i < json.Length; i++) {
            json[i] = FriendProgressList[i].ToJsonObject();
        }

        result.fields.Add(FRIENDS_PROGRESS, json);
        return result;
    }

    /// <summary>
    /// Unlike FriendsBestScore, this starts a fresh list, so entries from an earlier read are
    /// dropped.
    /// </summary>
    public void ReadFromJson(JsonObject.JSON jsonObject) {
        var jsonProgress = jsonObject.ToArray<JSON>(FRIENDS_PROGRESS);
        FriendProgressList = new List<FriendsProgress>();
        for(int i = 0; i < jsonProgress.Length; i++) {
            var friendsProgress = new FriendsProgress();
            friendsProgress.ReadFromJson(jsonProgress[i]);
            FriendProgressList.Add(friendsProgress);
        }
    }
}

public class SocialData {
    private const string KEY_TYPE = "Type";
    private const string KEY_USER_ID = "UserId";
    private const string KEY_ACCESS_TOKEN = "AccessToken";

    public SocialNetworkType Type;
    public string UserId;
    public string AccessToken;

    public SocialData() {
    }

    public void ReadFromJson(JSON json) {
        // The network type is stored as its integer value; the cast accepts any integer, including
        // ones with no named enum member.
        Type = (SocialNetworkType)json.ToInt(KEY_TYPE);
        UserId = json.ToString(KEY_USER_ID);
        AccessToken = json.ToString(KEY_ACCESS_TOKEN);
    }

    /// <summary>
    /// Returns serialized text rather than a JSON object, unlike the other records here.
    /// </summary>
    public string ToJsonString() {
        JSON json = new JSON();
        json.fields.Add(KEY_TYPE, (int)Type);
        json.fields.Add(KEY_USER_ID, UserId);
        json.fields.Add(KEY_ACCESS_TOKEN, AccessToken);

        return json.serialized;
    }

    /// <summary>
    /// Resets to the None type and empty strings.
    /// </summary>
    public void Clear() {
        Type = SocialNetworkType.None;
        UserId = string.Empty;
        AccessToken = string.Empty;
    }
}
