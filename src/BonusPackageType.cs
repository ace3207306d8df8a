/// <summary>
/// Coin packages of boosters, Package1 = 0 to Package8 = 7. Odd packages hold 3 boosters and even
/// ones 9, in pairs for Single, Line, Mixer and Replacer.
/// </summary>
public enum BonusPackageType
{
	Package1,
	Package2,
	Package3,
	Package4,
	Package5,
	Package6,
	Package7,
	Package8
}
