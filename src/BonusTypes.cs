/// <summary>
/// Booster kinds: Single is the tail, Line the magic wand, Mixer the tornado, Replacer the hand.
/// The value indexes BuyBonusWindow.Bonuses, so the order is that of the window's offers.
/// </summary>
public enum BonusTypes
{
	Single,
	Line,
	Mixer,
	Replacer
}
