/*
 * Holds references for the map's checkpoint-selection tip and scroll controller; Init returns
 * false and OnCheckpointSelected has no body.
 */
using SimpleLocalization;
using UnityEngine;


public class MapTutorialsController : BaseModeTutorialController
{
	// ############################################################

	#region Inspector Settings

	public TextMeshController SelectCheckPointTip;
	public GameObject SelectCheckpointGroup;

	public MapScrollController MapScrollController;

	#endregion

	public bool Init()
	{
		bool result = false;

		return result;
	}

	public void OnCheckpointSelected()
	{
	}
}
