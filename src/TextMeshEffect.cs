/// <summary>
/// Text mesh effects: None 0, Shadow 1, Outline 2.
/// </summary>
public enum TextMeshEffect
{
	None,
	Shadow,
	Outline,
}
