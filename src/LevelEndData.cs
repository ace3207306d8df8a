/// <summary>
/// Outcome of one played level, handed to UserDataHolder.EndBattle.
/// </summary>
public class LevelEndData
{
	public bool IsWin;
	public LevelType Type;
	public int Season;
	public int LevelNumber;
	public int Points;
	public int Stars;
	public int Moves;
}
