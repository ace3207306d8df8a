/*
 * Records which level, or which special level type of a season, a tutorial belongs to, and
 * compares that with a player's position given as a season index and a zero-based level within the
 * season.
 */
using UnityEngine;

public class TutorialLevelData
{
    private int _season;
    private int _level;
    private LevelType _levelType;

    private FieldTutorialType _type;

    public TutorialLevelData(int readableLevelNumber, FieldTutorialType type) 
    {
        // Readable numbers start at 1; if MAX_LEVEL_IN_SEASON were 20, number 45 would give season
        // 2, level 4.
        _season = (readableLevelNumber - 1) / Constants.MAX_LEVEL_IN_SEASON;
        _level = (readableLevelNumber - 1) % Constants.MAX_LEVEL_IN_SEASON;

        _type = type;
        _levelType = LevelType.Normal;
    }

    public TutorialLevelData(int seasonIndex, LevelType levelType, FieldTutorialType type)
    {
        _season = seasonIndex;
        _level = 0;

        _type = type;
        _levelType = levelType;
    }

    /// <summary>
    /// Season and level type must both match. Only Normal tutorials also need the exact level, so
    /// other types match any level of their season.
    /// </summary>
    public bool IsHaveTutorial(int season, int level, LevelType levelType)
    {
        if (_season == season)
        {
            Debug.Log(string.Format("{0}:{1}", _levelType, levelType));
            if (_levelType == levelType)
            {
                if (_levelType == LevelType.Normal)
                {
                    if (_level == level)
                    {
                        return true;
                    }
                }
                else
                {
                    return true;
                }
            }
        }
        return false;
    }

    /// <summary>
    /// True when this tutorial's season and level are at or before the given ones; level type is
    /// ignored.
    /// </summary>
    public bool IsBelowLevel(int season, int level)
    {
        if (_season < season)
        {
            return true;
        }
        else if (_season > season)
        {
            return false;
        }
        else
        {
            if (_level <= level)
            {
                return true;
            }
        }
        return false;
    }

    public FieldTutorialType GetTutorialType()
    {
        return _type;
    }

    /// <summary>
    /// Inverse of the first constructor; for a season-type tutorial it gives the season's first
    /// level number.
    /// </summary>
    public int GetReadableLevelNumber()
    {
        return _season * Constants.MAX_LEVEL_IN_SEASON + _level + 1;
    }
}
