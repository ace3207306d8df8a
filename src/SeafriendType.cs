/*
 * Turns a season and a level into a sea-friend id made of a letter for the season followed by a
 * number for the level.
 */
using System;

public class SeafriendType {
    public static string GetSeafriendId(int season, int level)
    {
        // The number is (level + 1) / 10 with integer division: level 9 gives 1, 19 gives 2, and 8
        // gives 0. Only levels of -11 or below give a negative number and so an empty id.
        int number = GetNumberByLevel(level);
        if (number >= 0)
        {
            string letter = GetLetterBySeason(season);
            return letter + number;
        }
        return string.Empty;
    }

    private static string GetLetterBySeason(int season)
    {
        switch (season)
        {
            case 0:
                return "a";
            case 1:
                return "b";
            case 2:
                return "c";
            case 3:
                return "d";
            case 4:
                return "e";
            case 5:
                return "f";
            case 6:
                return "g";
            case 7:
                return "h";
            case 8:
                return "i";
            case 9:
                return "j";
        }
        // Seasons outside 0 to 9 get no letter, so season 10 at level 9 yields just "1".
        return String.Empty;
    }

    private static int GetNumberByLevel(int level)
    {
        return (level + 1) / 10;
    }

}
