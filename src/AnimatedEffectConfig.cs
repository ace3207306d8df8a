/// <summary>
/// Adds the name of the animation clip an animated effect plays.
/// </summary>
public class AnimatedEffectConfig : BaseEffectConfig
{
	public string ClipName;
}
