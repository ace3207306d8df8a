/*
 * Stores game state in PlayerPrefs. Most items are serialized to JSON, passed through Encrypt, and
 * saved under a fixed key. Each reader starts from a default-constructed object and fills it only
 * when its key exists, so a first run gets defaults. Friends' best scores are the exception: they
 * are kept per season and level as plain JSON, and they return null when absent.
 */
using System;
using System.Text;
using UnityEngine;
using ViralDataModel;
using TellaVio;

public static class PlayerPrefsSaver
{
    private const string USER_DATA_KEY = "UserData";
    private const string SOCIAL_DATA_KEY = "SocialData";
    private const string USER_OPTIONS_KEY = "OptionsData";
    private const string VIRAL_DATA_KEY = "ViralData";
    private const string LEVELS_TOP_DATA_KEY = "LevelsTopData";
    private const string SOCIAL_DATA_CONTAINER = "SocialDataContrainer";
    private const string ACTIONS_DATA_KEY = "Actions";
    /// <summary>
    /// Format string for per-level keys: season 2, level 5 gives "FriendsBestScore2;5".
    /// </summary>
    private const string FRIENDS_BEST_SCORE_KEY = "FriendsBestScore{0};{1}";

    /// <summary>
    /// XOR key used by EncryptOrDecrypt for every encrypted entry; changing it makes stored data
    /// unreadable.
    /// </summary>
    private const int SECRET_KEY = 18;


    public static void WriteUserData(UserData data)
    {
        string jsonData = data.ToJsonString();

        PlayerPrefs.SetString(USER_DATA_KEY, Encrypt(jsonData));
        // Save flushes PlayerPrefs to disk right away instead of waiting for the application to
        // quit.
        PlayerPrefs.Save();
    }
    
    public static UserData ReadUserData()
    {
        UserData result = new UserData();

        if (PlayerPrefs.HasKey(USER_DATA_KEY))
        {

            // Any failure while decoding or parsing leaves result as a fresh UserData. The other
            // readers have no such guard, so bad stored data throws from them.
            try
            {
                string jsonData = Decrypt(PlayerPrefs.GetString(USER_DATA_KEY));
                result.ReadFormJson(jsonData);
            }
            catch (Exception)
            {
            }
        }

        return result;
    }


    public static void WriteSocialData(SocialData data)
    {
        string jsonData = data.ToJsonString();
        PlayerPrefs.SetString(SOCIAL_DATA_KEY, Encrypt(jsonData));
        PlayerPrefs.Save();
    }

    public static SocialData ReadSocialData()
    {
        SocialData result = new SocialData();

        if (PlayerPrefs.HasKey(SOCIAL_DATA_KEY))
        {
            string dataString = Decrypt(PlayerPrefs.GetString(SOCIAL_DATA_KEY));
            JsonObject.JSON dataObject = new JsonObject.JSON(dataString);
            result.ReadFromJson(dataObject);
        }

        return result;
    }
    
    public static UserOptions ReadUserOptions()
    {
        UserOptions result = new UserOptions();

        if (PlayerPrefs.HasKey(USER_OPTIONS_KEY))
        {
            string dataString = Decrypt(PlayerPrefs.GetString(USER_OPTIONS_KEY));
            result.ReadFromJson(new JsonObject.JSON(dataString));
        }

        return result;
    }

    public static void WriteUserOptions(UserOptions options)
    {
        string data = options.ToJsonString();
        PlayerPrefs.SetString(USER_OPTIONS_KEY, Encrypt(data));
        PlayerPrefs.Save();
    }

    public static void WriteViralData(ViralData data)
    {
        string stringData = data.ToJsonString();
        PlayerPrefs.SetString(VIRAL_DATA_KEY, Encrypt(stringData));
        PlayerPrefs.Save();
    }

    public static ViralData ReadViralData()
    {
        ViralData data = new ViralData();
        if (PlayerPrefs.HasKey(VIRAL_DATA_KEY))
        {
            data.ReadFromJson(Decrypt(PlayerPrefs.GetString(VIRAL_DATA_KEY)));
        }

        return data;
    }

    public static void WriteSocialDataContainer(SocialDataContainer data)
    {
        string stringData = data.ToJsonObject().serialized;
        PlayerPrefs.SetString(SOCIAL_DATA_CONTAINER, Encrypt(stringData));
        PlayerPrefs.Save();
    }

    public static SocialDataContainer ReadSocialDataContainer()
    {
        SocialDataContainer data = new SocialDataContainer();

        if (PlayerPrefs.HasKey(SOCIAL_DATA_CONTAINER))
        {
            JsonObject.JSON inputObject = new JsonObject.JSON(Decrypt(PlayerPrefs.GetString(SOCIAL_DATA_CONTAINER)));
            data.ReadFromJson(inputObject);
        }
        
        return data;
    }

    /// <summary>
    /// Deletes without calling PlayerPrefs.Save, so the removal is written out on the next save.
    /// </summary>
    public static void CleanSocialDataContainer()
    {
        PlayerPrefs.DeleteKey(SOCIAL_DATA_CONTAINER);
    }

    public static FriendsBestScore GetFriendsBestScore(int seasonIndex, int levelIndex)
    {
        string key = string.Format(FRIENDS_BEST_SCORE_KEY, seasonIndex, levelIndex);

        // Stored without Encrypt, so the value is read as plain JSON; a missing key returns null
        // rather than an empty object.
        if (PlayerPrefs.HasKey(key))
        {
            string jsonString = PlayerPrefs.GetString(key);
            FriendsBestScore result = new FriendsBestScore();
            result.ReadFromJson(new JsonObject.JSON(jsonString));
            return result;
        }

        return null;
    }

    public static void AddFriendsBestScore(FriendsBestScore data, int seasonIndex, int levelIndex)
    {
        string key = string.Format(FRIENDS_BEST_SCORE_KEY, seasonIndex, levelIndex);
        // Overwrites any earlier entry for this season and level; PlayerPrefs.Save is not called
        // here.
        PlayerPrefs.SetString(key, data.ToJsonObject().serialized);
    }

    public static void CleanFriendsBestScore()
    {
        // Only keys inside the season and level bounds in Constants are removed; entries stored
        // with larger indices remain.
        for (int i = 0; i < Constants.MAX_SEASON_COUNT; i++)
        {
            for (int j = 0; j < Constants.MAX_LEVEL_IN_SEASON; j++)
            {
                string key = string.Format(FRIENDS_BEST_SCORE_KEY, i, j);
                PlayerPrefs.DeleteKey(key);
            }
        }
    }

    public static void WriteActionsData(OffersdataModel data)
    {
        string stringData = data.ToJsonObject().serialized;
        PlayerPrefs.SetString(ACTIONS_DATA_KEY, Encrypt(stringData));
        PlayerPrefs.Save();
    }

    public static OffersdataModel ReadActionsData()
    {
        OffersdataModel data = new OffersdataModel();

        if (PlayerPrefs.HasKey(ACTIONS_DATA_KEY))
        {
            JsonObject.JSON inputObject = new JsonObject.JSON(Decrypt(PlayerPrefs.GetString(ACTIONS_DATA_KEY)));
            data.ReadFromJson(inputObject);
        }
        
        return data;
    }

    /// <summary>
    /// XORs each character, encodes the result as UTF-8, then Base64-encodes it, so the stored
    /// string uses only Base64 characters.
    /// </summary>
    private static string Encrypt(string input)
    {
        var result = EncryptOrDecrypt(input, SECRET_KEY);

        var base64String = Convert.ToBase64String(
          System.Text.Encoding.UTF8.GetBytes(result));

        return base64String;
    }

    /// <summary>
    /// Undoes Encrypt in reverse order: Base64 to bytes, UTF-8 to text, then the same XOR. Input
    /// that is not valid Base64 makes Convert throw.
    /// </summary>
    private static string Decrypt(string input)
    {
        var data = Encoding.UTF8.GetString(Convert.FromBase64String(input));
        var result = EncryptOrDecrypt(data, SECRET_KEY);

        return result;
    }

    /// <summary>
    /// Applying this twice with the same key returns the input; 'a' (97) XOR 18 gives 115, which is
    /// 's'. It works one UTF-16 unit at a time; a surrogate unit stays a surrogate of the same kind,
    /// so a pair stays a pair.
    /// </summary>
    private static string EncryptOrDecrypt(string text, int key)
    {
        var result = new StringBuilder();

        for (int c = 0; c < text.Length; c++)
        {
            int symbol = Convert.ToInt32(text[c]);
            symbol ^= key;
            result.Append((char)symbol);
        }

        return result.ToString();
    }

}
