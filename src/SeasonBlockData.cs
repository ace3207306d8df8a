/// <summary>
/// Per-season block returned by LevelLoader.GetSeasonBlockData. No caller reads any member of it,
/// so it holds nothing.
/// </summary>
public class SeasonBlockData
{
}
