/// <summary>
/// In-level tutorials. The value indexes FieldTutorialsContoller.Tutorials, so that array follows
/// this order, with slot 0 for None.
/// </summary>
public enum FieldTutorialType
{
	None,
	ThreeInLine,
	Combos,
	Bonuses,
	ColorTilesTask,
	Bird,
	Down,
	Elf,
	Wreath,
	Back
}
