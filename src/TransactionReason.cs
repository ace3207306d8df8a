/// <summary>
/// Six transaction reasons, implicitly numbered from Simple (0) to Action (5).
/// </summary>
public enum TransactionReason
{
	Simple,
	Item,
	Moves,
	Lives,
	Season,
	Action
}
