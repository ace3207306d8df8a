/*
 * A list button that shows a window name and raises OnButtonPressed with the WindowType given in
 * Initalize.
 */
using System;
using UnityEngine;

public class WindowsTestButton : MonoBehaviour
{
	public event Action<WindowType> OnButtonPressed;

	[SerializeField] private tk2dUIItem _mainButton;
	[SerializeField] private TextMeshController _buttonTextMesh;

	private WindowType _type;

	public void Initalize(WindowType type, string windowName)
	{
		_type = type;
		_buttonTextMesh.Text = windowName;
		_buttonTextMesh.Commit();
	}

	private void OnEnable()
	{
		// Subscribing on enable and unsubscribing on disable keeps exactly one click handler while
		// active.
		_mainButton.OnClickUIItem += OnButtonClick;
	}

	private void OnDisable()
	{
		_mainButton.OnClickUIItem -= OnButtonClick;
	}

	private void OnButtonClick(tk2dUIItem obj)
	{
		if (OnButtonPressed != null) OnButtonPressed(_type);
	}
}
