/// <summary>
/// Parallax directions; None is 0, then Top, Bottom, Left, Right as 1–4.
/// </summary>
public enum ParallaxDirection
{
    None = 0,
    Top,
    Bottom,
    Left,
    Right
}
