/*
 * Plain record for one leaderboard entry, with copy and dummy-fill helpers and a comparison that
 * orders entries by descending score.
 */
using System;
using UnityEngine;

public class MiniTopPersonData : IComparable
{
    public string Name;
    public int Score;
    public string PictureUrl;
    public string SpriteName;
    public string Id;

    /// <summary>
    /// Returns the other score minus this one, so higher scores sort first: this at 300 against 100
    /// gives -200, placing this entry earlier. Non-matching objects compare as equal.
    /// </summary>
    public int CompareTo(object obj)
    {
        if (obj is MiniTopPersonData)
        {
            return (obj as MiniTopPersonData).Score - Score;
        }
        return 0;
    }

    /// <summary>
    /// Sets only score and sprite; with no picture URL, a dummy is drawn with its placeholder
    /// sprite.
    /// </summary>
    public void MakeDummy(int index) {
        switch (index)
        {
            case 0:
                {
                    Score = 3000;
                    SpriteName = "Snowmen_1";
                }
                break;
            case 1:
                {
                    Score = Constants.DUMMY2_SCORE;
                    SpriteName = "Snowmen_2";
                }
                break;
            case 2:
                {
                    SpriteName = "Snowmen_1";
                    Score = 6300;
                }
                break;
            default: {
                        Score = 3000;
                        SpriteName = "Snowmen_2";
                    }
                break;
        }
    }

    /// <summary>
    /// Copies every field, including the sprite name, so it replaces all dummy values.
    /// </summary>
    public void Copy(MiniTopPersonData input)
    {
        Name = input.Name;
        Score = input.Score;
        PictureUrl = input.PictureUrl;
        Id = input.Id;
        SpriteName = input.SpriteName;
	}
}
