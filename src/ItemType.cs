/// <summary>
/// Kind of a board cell or piece. None is 0, so an unset cell reads as None. The colour tiles
/// are 1 to 6 (the generator tries 1 to 5), FishBegin..FishEnd spans exactly them, and RedTile
/// through Diamond holds only plain tiles; code compares these ranges, so keep that order.
/// </summary>
public enum ItemType
{
	None = 0,
	RedTile = 1,
	GreenTile,
	BlueTile,
	YellowTile,
	PurpleTile,
	OrangeTile,
	Diamond,
	FishBegin = RedTile,
	FishEnd = OrangeTile,

	// Numbered again from past Diamond, since after the aliases the next value would be 7.
	Empty = 8,
	Hole,
	RandomFish,
	RunFish,
	Elf,
	DownItem,
	Box,
	Boss,
	Yeti,
	YetiHome,
	BackTile1,
	BackTile2,
	Stone,
	StoneRed,
	StoneGreen,
	StoneBlue,
	StoneYellow,
	StonePurple,
	StoneWhite,
	SpiritRed,
	SpiritGreen,
	SpiritBlue,
	SpiritYellow,
	SpiritPurple,
	SpiritOrange,
	SpiritColored
}
