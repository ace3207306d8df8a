/*
 * Shows the social message count on the map's mail button and passes clicks on the button on as
 * OnButtonPressed for other code to handle.
 */
using System;
using UnityEngine;

public class MapMailButton : MonoBehaviour
{
	public tk2dUIItem MainButton;

	[SerializeField] private GameObject _counterGroup;
	[SerializeField] private TextMeshController _counterTextMesh;

	public event Action OnButtonPressed;

	public void RefreshState()
	{
		SocialWorker socialWorker = AppController.GetInstance().SocialWorker;
		int totalMessageCount = socialWorker.GetTotalMessagesCount();

		// A count of zero or less hides the badge. Otherwise the text is set and then committed so
		// the mesh shows the new number.
		if (totalMessageCount > 0)
		{
			_counterGroup.SetActive(true);
            _counterTextMesh.Text = totalMessageCount.ToString();
            _counterTextMesh.Commit();
		}
		else
		{
			_counterGroup.SetActive(false);
		}
	}

	private void EnableButton(bool enable)
	{
		MainButton.gameObject.SetActive(enable);
	}

	#region Internal

	private void OnEnable()
	{
		// Subscribing in OnEnable and unsubscribing in OnDisable keeps one handler attached, even
		// when the button is enabled and disabled several times.
		MainButton.OnClickUIItem += MainButton_OnClickUIItem;
	}

	private void OnDisable()
	{
		MainButton.OnClickUIItem -= MainButton_OnClickUIItem;
	}

	private void MainButton_OnClickUIItem(tk2dUIItem obj)
	{
		if (OnButtonPressed != null)
		{
			OnButtonPressed();

		}
	}

	#endregion
}
