/*
 * Holds inspector-assigned tip groups and tip text controllers for the normal, jar and time modes.
 * The mode-selection and play hooks have empty bodies, and OnModeSelectionStart returns false.
 */
using UnityEngine;

public class BaseModeTutorialController : MonoBehaviour 
{
	public GameObject[] NormalModeGroups = null;
	public TextMeshController[] NormalModeTips = null;
	public GameObject[] JarModeGroups = null;
	public TextMeshController[] JarModeTips = null;
	public GameObject[] TimeModeGroups = null;
	public TextMeshController[] TimeModeTips = null;

	/// <summary>
	/// needTip is never set to true, so callers are always told that no tip is needed.
	/// </summary>
	public bool OnModeSelectionStart()
	{
		bool needTip = false;

		return needTip;
	}

	public void OnNormalModeSelected()
	{

	}

	public void OnJarModeSelected()
	{

	}

	public void OnTimeModeSelected()
	{

	}

	public void OnPlayButtonPressed()
	{

	}
}
