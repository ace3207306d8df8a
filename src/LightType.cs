/// <summary>
/// Six light patterns with implicit values 0 (Horizontal) to 5 (Eight).
/// </summary>
public enum LightType
{
    Horizontal,
    Vertical,
    Cross,
    SixHorizontal,
    SixVertical,
    Eight,
}
