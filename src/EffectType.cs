/// <summary>
/// Kinds of pooled effects; Fireball is 0.
/// </summary>
public enum EffectType
{
	Fireball
}
