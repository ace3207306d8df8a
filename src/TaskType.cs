/// <summary>
/// Task kinds with explicit values 0 (none) to 10 (down), each fixed.
/// </summary>
public enum TaskType
{
	none = 0,
	tile = 1,
	yeti_1 = 2,
	yeti_2 = 3,
	yeti = 4,
	bird = 5,
	elf = 6,
	wreath = 7,
	diamond = 8,
	back = 9,
	down = 10
}
