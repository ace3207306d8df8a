/// <summary>
/// What a purchase gave: Count boosters of BonusType (or lives when Lives is set) for Price coins.
/// </summary>
public class PackagePurchased
{
	public int Count;
	public int Price;
	public BonusTypes BonusType;
	public bool Lives;
}
