/// <summary>
/// The furthest level the player may play: level index (20 means the whole season is done) and
/// season index.
/// </summary>
public class OpenedLevelData
{
	public int OpenedLevel;
	public int OpenedSeason;
}
