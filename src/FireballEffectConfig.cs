/// <summary>
/// Chooses whether a fireball splits horizontally or vertically; horizontal by default.
/// </summary>
public class FireballEffectConfig : BaseEffectConfig
{
	public FireballEffectDirection Direction = FireballEffectDirection.Horizontal;
}
