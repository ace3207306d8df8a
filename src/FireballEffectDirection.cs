/// <summary>
/// Horizontal is 0, so an unset direction reads as Horizontal.
/// </summary>
public enum FireballEffectDirection
{
	Horizontal,
	Vertical
}
