/// <summary>
/// Special kind of a fish. None is 0 and is the value of an unset cell; the level reader sets
/// Simple for every plain tile.
/// </summary>
public enum FigureType
{
	None,
	Simple,
	LongHorizontal,
	LongVertical,
	Cross,
	DoubleCross,
	LongCross,
	SuperLong,
	BirdToy
}
