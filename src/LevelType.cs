/// <summary>
/// Two level kinds; Normal is the default value 0.
/// </summary>
public enum LevelType
{
    Normal,
    PayWall,
}
