/// <summary>
/// Why a level is (re)started; FromMap is 0, so an unset reason reads as a start from the map.
/// </summary>
public enum FieldReplayReason
{
	FromMap,
	MovesEnd,
	TimeEnd,
	LoseGame,
	LevelExit
}
