/// <summary>
/// Seven purchase kinds: four coin packages (0–3), then three actions (4–6).
/// </summary>
public enum PurchaseType
{
	CoinsPackage1,
	CoinsPackage2,
	CoinsPackage3,
	CoinsPackage4,
	Action1,
	Action2,
	Action3,
}
