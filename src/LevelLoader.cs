using System.Security.Cryptography;
using System.Text;
using UnityEngine;

/// <summary>
/// Serves levels from one level set: the bundled Resources/levels file, or the set RemoteLevelLoader
/// stored in PlayerPrefs. Both are the text of a whole "data/seasons" reply:
/// {"success":true,"data":{"seasons":[{"levels":[20 levels],"paywall":level}, ...]}}.
/// Every call parses the level again, so callers get fresh data and fresh generators.
/// </summary>
public class LevelLoader
{
    private const string LEVELS_RESOURCE = "levels";
    private const string DATA_KEY = "data";
    private const string SEASONS_KEY = "seasons";
    private const string LEVELS_KEY = "levels";
    private const string PAYWALL_KEY = "paywall";

    private string _levelsHash;
    private JsonObject.JSON[] _seasons;

    /// <summary>
    /// MD5 of the bundled file's text, in lower-case hex; it stays the bundled hash after a switch.
    /// </summary>
    public string LevelsHash
    {
        get { return _levelsHash; }
    }

    /// <summary>
    /// A set stored by an earlier remote update wins over the bundled one.
    /// </summary>
    public void Init()
    {
        TextAsset bundled = Resources.Load(LEVELS_RESOURCE) as TextAsset;
        _levelsHash = GetHash(bundled.text);

        if (PlayerPrefs.HasKey(RemoteLevelLoader.LOCAL_LEVELS_KEY))
        {
            ChangeSource();
        }
        else
        {
            ReadSet(bundled.text);
        }
    }

    /// <summary>
    /// Switches to the set RemoteLevelLoader has just stored.
    /// </summary>
    public void ChangeSource()
    {
        ReadSet(PlayerPrefs.GetString(RemoteLevelLoader.LOCAL_LEVELS_KEY));
    }

    public LevelFieldData GetLevel(int season, int level, LevelType type)
    {
        LevelFieldData result = new LevelFieldData();
        result.Read(ReadLevel(season, level, type));
        return result;
    }

    /// <summary>
    /// Like GetLevel, reading the task uses up the everyday gift moves.
    /// </summary>
    public TaskData GetTaskForLevel(int season, int level, LevelType type)
    {
        TaskData result = new TaskData();
        result.Read(ReadLevel(season, level, type));
        return result;
    }

    public SeasonBlockData GetSeasonBlockData(int season)
    {
        return new SeasonBlockData();
    }

    private void ReadSet(string text)
    {
        JsonObject.JSON reply = new JsonObject.JSON(text);
        _seasons = reply.ToJSON(DATA_KEY).ToArray<JsonObject.JSON>(SEASONS_KEY);
    }

    /// <summary>
    /// A season has one paywall level, so the level index is ignored for LevelType.PayWall.
    /// </summary>
    private LevelLoading.Level ReadLevel(int season, int level, LevelType type)
    {
        JsonObject.JSON levelJson;
        if (type == LevelType.PayWall)
        {
            levelJson = _seasons[season].ToJSON(PAYWALL_KEY);
        }
        else
        {
            levelJson = _seasons[season].ToArray<JsonObject.JSON>(LEVELS_KEY)[level];
        }

        LevelLoading.Level result = new LevelLoading.Level();
        result.ReadFromJson(levelJson);
        return result;
    }

    private string GetHash(string text)
    {
        byte[] hash = MD5.Create().ComputeHash(Encoding.UTF8.GetBytes(text));
        StringBuilder result = new StringBuilder();
        foreach (byte part in hash)
        {
            result.Append(part.ToString("x2"));
        }
        return result.ToString();
    }
}
