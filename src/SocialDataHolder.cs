/*
 * Keeps the friends-progress container in memory and moves it to and from PlayerPrefsSaver, while
 * per-level best scores go straight to the saver with no in-memory copy.
 */
using UnityEngine;
using JsonObject;
using ServerDataModel;


public class SocialDataHolder {

    public SocialDataContainer Container;

    public SocialDataHolder() {
        Container = new SocialDataContainer();
    }

    public void ReadData() {
        Container = PlayerPrefsSaver.ReadSocialDataContainer();
    }

    public void WriteData() {
        PlayerPrefsSaver.WriteSocialDataContainer(Container);
    }

    /// <summary>
    /// Copies each response entry's ppid and score into a new record tagged with the given level
    /// and season, then saves it.
    /// </summary>
    public void AddBestScore(BestScoreResponse response, int levelIndex, int seasonIndex) {
        var bestScore = new FriendsBestScore();
        bestScore.Level = levelIndex;
        bestScore.Season = seasonIndex;
        foreach(var data in response.data) {
            var levelInfo = new FriendsLevelInfo();
            levelInfo.Score = data.data.score;
            levelInfo.Uid = data.ppid;
            bestScore.LevelInfo.Add(levelInfo);
        }
        PlayerPrefsSaver.AddFriendsBestScore(bestScore, levelIndex, seasonIndex);
    }

    public FriendsBestScore GetBestScore(int levelIndex, int seasonIndex) {
        return PlayerPrefsSaver.GetFriendsBestScore(levelIndex, seasonIndex);
    }

    /// <summary>
    /// Clears the in-memory list and both saved stores.
    /// </summary>
    public void Clean() {
        Container.FriendProgressList.Clear();
        
        PlayerPrefsSaver.CleanSocialDataContainer();
        PlayerPrefsSaver.CleanFriendsBestScore();
    }
}
