/// <summary>
/// Seven shop entries: Coins1–Coins4 are 0–3, Action1–Action3 are 4–6.
/// </summary>
public enum ShopTypes
{
	Coins1,
	Coins2,
	Coins3,
	Coins4,
	Action1,
	Action2,
	Action3,
}
