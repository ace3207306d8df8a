/// <summary>
/// One day of the daily gift. Type is Coins when not set.
/// </summary>
public class EverydayGiftData
{
	public RewardTypes Type;
	public int Count;
}
