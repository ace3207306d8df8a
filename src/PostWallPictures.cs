/*
 * Builds image URLs for social posts by filling a URL template with a language-based prefix and an
 * image index. The prefix is "ok" when the current language is RU and "fb" otherwise. Depending on
 * the picture, the index is random, taken from the caller, or fixed.
 */
using UnityEngine;

public class PostWallPictures
{
    private const string LEVEL_COMPLETE = "https://cdn.game.example/assets/social/{0}/level_complete/{1}.png";
    private const string LEVEL_CHAMPION = "https://cdn.game.example/assets/social/{0}/level_champion/{1}.png";
    private const string SEASON_COMPLETE = "https://cdn.game.example/assets/social/{0}/season_complete/{1}.png";
    private const string CARDS = "https://cdn.game.example/assets/social/{0}/cards/{1}.png";
    private const string BAGS = "https://cdn.game.example/assets/social/{0}/bag_opened/1.png";

    public static void Init()
    {
    }

    private static string GetSocialPrefix()
    {
        if (LangManager.CurrentLanguage == LangType.RU)
        {
            return "ok";
        }
        else
        {
            return "fb";
        }
    }


    public static string GetLevelCompleteCommonPicture(SocialNetworkType type)
    {
        // Unity's integer Random.Range excludes its upper bound, so this picks image 1 to 4.
        int firstImageIdx = Random.Range(1, 5);
        return string.Format(LEVEL_COMPLETE, GetSocialPrefix(), firstImageIdx);
    }

    public static string GetLevelChampionPicture(SocialNetworkType type)
    {
        // Picks image 1 or 2, for the same reason.
        int firstImageIdx = Random.Range(1, 3);
        return string.Format(LEVEL_CHAMPION, GetSocialPrefix(), firstImageIdx);
    }

    public static string GetSeasonCompletePicture(SocialNetworkType type, int seasonIndex)
    {
        // Season indexes start at 0 but image names start at 1, so season 0 gives image 1.
        return string.Format(SEASON_COMPLETE, GetSocialPrefix(), seasonIndex + 1);
    }

    public static string GetCardPicture(SocialNetworkType type, int cardIndex)
    {
        return string.Format(CARDS, GetSocialPrefix(), cardIndex);
    }

    public static string GetBagOpenedPicture(SocialNetworkType type)
    {
        return string.Format(BAGS, GetSocialPrefix());
    }
}
