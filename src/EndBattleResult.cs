/// <summary>
/// What UserDataHolder.EndBattle found. BagOpened is the index of a bag that has just become
/// available, and -1 when there is none.
/// </summary>
public class EndBattleResult
{
	public LevelEndData levelWinData;
	public bool IsFristWin;
	public bool LastLevelInSeason;
	public int BagOpened = -1;
}
