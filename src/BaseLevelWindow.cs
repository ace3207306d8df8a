/*
 * Pre-level window. On Start it fills the title with the one-based level number and reports a
 * "level choose" view. The play button records the replay reason, sends a start or replay event
 * and then asks AppController to start the battle. Both analytics methods read season, level and
 * level version from the AppController singleton and per-level stats from UserDataHolder. The play
 * handler is attached in OnEnable and removed in OnDisable, so it exists only while the window is
 * active.
 */
using UnityEngine;
using NorlaVan.Common.Anticheat;

public class BaseLevelWindow : BaseWindow
{
    public TextMeshController windowTitle;
	public tk2dUIItem playButton;

    private void Start()
    {
        RefreshTitle();
        SendLevelChooseAnalytics();
    }

	public virtual void RefreshTitle()
	{
		if (windowTitle != null)
		{
           // The level enumeration is zero-based, so for display 0 becomes "1".
           string level = (AppController.GetInstance().GetCurrentLevelEnumeration() + 1).ToString();
		   string text = string.Format(LangManager.GetText(LangElement.LevelStartWindowTitle), level);
		   windowTitle.Text = text;
		   windowTitle.Commit();
		}
	}

    protected override void OnEnable()
    {
        base.OnEnable();
        playButton.OnClickUIItem += OnPlayButtonClick;		
    }
	
	protected override void OnDisable()
    {
        base.OnDisable();
        playButton.OnClickUIItem -= OnPlayButtonClick;		
    }

    private void OnExitButtonClick(tk2dUIItem obj)
    {
        OnWindowClose();
    }
	
	protected virtual void OnPlayButtonClick(tk2dUIItem obj)
	{
        // This is set before SendPlayButtonAnalytics runs, so on this path a replay event is
        // always labelled "replay from map".
        AppController.GetInstance().AnalyticsSender.FReplayReason = FieldReplayReason.FromMap;
		SendPlayButtonAnalytics();
		AppController.GetInstance().StartBattle();
	}

    private void SendLevelChooseAnalytics()
    {
		AppController currentApp = AppController.GetInstance();
        AnalyticsEvent level_start_show = new AnalyticsEvent();
		level_start_show.event_name = "level choose";
		level_start_show.event_category = "screen view";
		level_start_show.screen = "level start";
		level_start_show.event_id = "2.1";
		// event_count carries the stored attempt count for this level version, and value2 and
		// value3 carry the best score and stars.
		level_start_show.event_count = UserDataHolder.GetLevelAttempt(currentApp.currentSeason, currentApp.currentLevel, AppController.GetInstance().currentLevelVersion);
		level_start_show.value2 = UserDataHolder.GetScoreForLevel(currentApp.currentSeason, currentApp.currentLevel);
		level_start_show.value3 = UserDataHolder.GetStarsForLevel(currentApp.currentSeason, currentApp.currentLevel);
        currentApp.AnalyticsSender.SendEvent(level_start_show);
    }
	private void SendPlayButtonAnalytics()
	{
        AppController currentApp = AppController.GetInstance();
        AnalyticsEvent click_start_game = new AnalyticsEvent();
		// A level never played in the current version yields event 2.2 with count 1; otherwise the
		// event is 2.3 with a replay label.
		if (!UserDataHolder.IsLevelPlayedBefore(currentApp.currentSeason, currentApp.currentLevel, AppController.GetInstance().currentLevelVersion))
		{
			click_start_game.event_name = "new game";
			click_start_game.event_category = "click start game";
			click_start_game.screen = "level start";
			click_start_game.event_count = 1;
			click_start_game.event_id = "2.2";
            Debug.Log("new game");
		}
		else
		{
            Debug.Log("replay game");
			click_start_game.event_name = "replay game";
			click_start_game.event_category = "click start game";
			// Any reason not listed falls back to the same label as FromMap.
			switch (currentApp.AnalyticsSender.FReplayReason)
			{
				case FieldReplayReason.FromMap:
					click_start_game.event_label = "replay from map";
					break;
				case FieldReplayReason.MovesEnd:
					click_start_game.event_label = "replay after moves end";
					break;
				case FieldReplayReason.TimeEnd:
					click_start_game.event_label = "replay after time out";
					break;
                case FieldReplayReason.LoseGame:
					click_start_game.event_label = "replay after lose game";
					break;
                case FieldReplayReason.LevelExit:
					click_start_game.event_label = "replay after level exit";
					break;
                default:
					click_start_game.event_label = "replay from map";
					break;
			}
			click_start_game.screen = "level start";
			click_start_game.event_id = "2.3";
			// This counts the attempt about to start: with two stored attempts it reports 3.
			click_start_game.event_count = UserDataHolder.GetLevelAttempt(currentApp.currentSeason, currentApp.currentLevel, AppController.GetInstance().currentLevelVersion) + 1;
			click_start_game.value2 = UserDataHolder.GetScoreForLevel(currentApp.currentSeason, currentApp.currentLevel);
			click_start_game.value3 = UserDataHolder.GetStarsForLevel(currentApp.currentSeason, currentApp.currentLevel);
		}
		// Task moves and gold are added only when a Normal task exists for the level; otherwise
		// value4 and value5 are left unset.
		TaskData taskData = AppController.GetInstance().GetTaskForLevel(currentApp.currentSeason, currentApp.currentLevel, LevelType.Normal);
		if (taskData != null)
		{
			click_start_game.value4 = taskData.Moves;
			click_start_game.value5 = taskData.Gold;
		}
		// The level number is added to both new and replay events.
		click_start_game.level = AppController.GetInstance().GetCurrentReadableLevelNubmer();
        currentApp.AnalyticsSender.SendEvent(click_start_game);
	}
}
