/// <summary>
/// Parallax driven by mouse position (0) or object position (1).
/// </summary>
public enum ParallaxControl
{
    MousePosition,
    ObjectPosition
}
