/// <summary>
/// The level that follows a won one, and whether the next season is missing or still locked.
/// </summary>
public class NextLevelData
{
	public int NextLevel;
	public int NextSeason;
	public bool IsLastSeason;
	public bool IsNextSeasonLocked;
}
