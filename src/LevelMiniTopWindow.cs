/*
 * Base for level windows that show a small leaderboard of the player and two friends for _season
 * and _level. RefreshMiniTop builds the player row from the saved level score and the current
 * social profile. It then fills the friend slots from the social worker's cached best scores and
 * leaves dummy data where the cache has no entry. While enabled, it listens for best-score results
 * and redraws only for its own season and level; subclasses set _season and _level.
 */
using UnityEngine;

public class LevelMiniTopWindow : BaseLevelWindow
{
	[SerializeField]
	protected MiniTopController _miniTop;
	
	protected SocialWorker _socialWorker;
	
	protected int _season;
	protected int _level;

    /// <summary>
    /// Fetched lazily from AppController; OnEnable calls this before subscribing so the event
    /// hookup has a worker.
    /// </summary>
    protected void FindSocialWorker()
    {
        if (_socialWorker == null)
        {
            _socialWorker = (AppController.GetInstance()).SocialWorker;
        }
    }

	protected void RefreshMiniTop ()
	{
		MiniTopPersonData player = new MiniTopPersonData();
		player.MakeDummy(0);
		player.Score = UserDataHolder.GetScoreForLevel(_season, _level);
		SocialProfile profile = _socialWorker.GetCurrentSocialProfile();
		if (profile != null)
		{
			player.Id = profile.Uid;
			player.PictureUrl = profile.PictureUrl;
			player.Name = profile.Name;
		}
		
		FriendsBestScore cachedBestScore = _socialWorker.GetFriendsBestScoreCache(_season, _level);
		
		// Slot i takes cached entry i when present. For example, a cache with one entry fills slot
		// 0 and leaves slot 1 as MakeDummy(1).
		MiniTopPersonData[] friends = new MiniTopPersonData[2];
		for (int i = 0; i < friends.Length; i++)
		{
			friends[i] = new MiniTopPersonData();
			friends[i].MakeDummy(i);
			if (cachedBestScore != null && cachedBestScore.LevelInfo != null)
			{
                Debug.Log("cachedBestScore not null");
                Debug.Log("cachedBestScore: " + cachedBestScore.LevelInfo.Count + ";" + i);
				if (i < cachedBestScore.LevelInfo.Count)
				{
					friends[i].Id = cachedBestScore.LevelInfo[i].Uid;
					friends[i].Score = cachedBestScore.LevelInfo[i].Score;
					SocialProfile friendProfile = _socialWorker.GetFriendSocialProfile(friends[i].Id);
					if (friendProfile != null)
					{
						friends[i].Name = friendProfile.Name;
						friends[i].PictureUrl = friendProfile.PictureUrl;
					}
				}
			}
		}
		
		_miniTop.Init(player, friends);
	}

    protected override void OnEnable()
    {
        FindSocialWorker();
        base.OnEnable();

        _socialWorker.OnGetFriendsBestScore += _socialWorker_OnGetFriendsBestScore;
    }

    protected override void OnDisable()
    {
        base.OnDisable();

        _socialWorker.OnGetFriendsBestScore -= _socialWorker_OnGetFriendsBestScore;
    }
	
	private void _socialWorker_OnGetFriendsBestScore (FriendsBestScore data)
	{
		if (data != null) {
            Debug.Log(string.Format("OnGetFriendsBestScore: {0}, {1}", data.Season, data.Level));
			if (data.Season == _season && data.Level == _level) {
				RefreshMiniTop ();
			}
		}
	}

}
