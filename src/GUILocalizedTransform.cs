using UnityEngine;

/// <summary>
/// Moves and scales its object for the current language, since Russian and English labels differ in
/// length: RU uses the Ru values, every other language the En ones. Offsets are added to the local
/// position the object had in the scene, scales multiply its local scale; left unset they change
/// nothing.
/// </summary>
public class GUILocalizedTransform : MonoBehaviour
{
	public Vector3 RuOffset;
	public Vector3 EnOffset;
	public float RuScale = 1f;
	public float EnScale = 1f;

	private Vector3 _startPosition;
	private Vector3 _startScale;

	private void Awake()
	{
		_startPosition = transform.localPosition;
		_startScale = transform.localScale;
	}

	private void Start()
	{
		UpdateTransform();
	}

	public void UpdateTransform()
	{
		if (LangManager.CurrentLanguage == LangType.RU)
		{
			transform.localPosition = _startPosition + RuOffset;
			transform.localScale = _startScale * RuScale;
		}
		else
		{
			transform.localPosition = _startPosition + EnOffset;
			transform.localScale = _startScale * EnScale;
		}
	}
}
