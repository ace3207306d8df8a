/// <summary>
/// Eight reward kinds from Coins (0) to AllBoosters (7); reordering changes values.
/// </summary>
public enum RewardTypes
{
	Coins,
	BonusTail,
	BonusMagicWand,
	BonusTornado,	
	BonusHand,
	Lives,
	Moves,
	AllBoosters
}
