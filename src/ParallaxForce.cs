/// <summary>
/// Parallax force sense: Push is 0 and Pull is 1.
/// </summary>
public enum ParallaxForce
{
    Push = 0,
    Pull
}
