/// <summary>
/// Why the lives window was opened; used only for analytics labels.
/// </summary>
public enum BuyLivesReason
{
	Map,
	Retry,
	Store
}
