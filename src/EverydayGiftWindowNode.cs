/*
 * Draws one day of the daily gift calendar in two variants, a normal panel and a highlighted one,
 * and switches between them. Each variant's day and count labels are filled from
 * Constants.EVERYDAY_GIFTS for the node's day.
 */
using UnityEngine;

[System.Serializable]
public class EverydayGiftWindowNodeData
{
	public GameObject Panel;
	public TextMeshController DayLabel;
	public TextMeshController CountLabel;
}

public class EverydayGiftWindowNode : MonoBehaviour
{	
	public EverydayGiftWindowNodeData NormalNode;
	public EverydayGiftWindowNodeData CurrentNode;
	
	private int _day;
	
	public void Init(int day)
	{
		if(day>=0 && day<Constants.EVERYDAY_GIFTS.Length)
		{
			_day = day;
			
			Refresh();
		}
		else
		{
			// An out-of-range day is only logged: _day keeps its previous value, and the node is
			// still set to normal.
			Debug.LogError("No gifts for a day: "+day);
		}
		
		SetCurrent(false);
	}
	
	public void SetCurrent(bool value)
	{
		if(NormalNode.Panel!=null)
		{
			NormalNode.Panel.SetActive(!value);
		}
		
		if(CurrentNode.Panel!=null)
		{
			CurrentNode.Panel.SetActive(value);
		}
	}
	
	private void RefreshNode(EverydayGiftWindowNodeData node)
	{
		GUILocalizedText localizedText = null;
		if(node.DayLabel!=null)
		{
			localizedText = node.DayLabel.GetComponent<GUILocalizedText>();
			if(localizedText!=null)
			{
				localizedText.enabled = false;
				// The localizer's Element gives a format string whose {0} is the 1-based day, so
				// index 0 shows 1.
				node.DayLabel.Text = string.Format(LangManager.GetText(localizedText.Element), _day+1);
			}
			else
			{
				// Without a localizer the day is shown 1-based too.
				node.DayLabel.Text = (_day+1).ToString();
			}
			
			node.DayLabel.Commit();
		}
		
		if(node.CountLabel!=null)
		{
			var giftData = Constants.EVERYDAY_GIFTS[_day];
			localizedText = node.CountLabel.GetComponent<GUILocalizedText>();
			if(localizedText!=null)
			{
				localizedText.enabled = false;
				// Same pattern, with the gift's Count placed into {0}.
				node.CountLabel.Text = string.Format(LangManager.GetText(localizedText.Element), giftData.Count);
			}
			else
			{
				node.CountLabel.Text = giftData.Count.ToString();
			}
			
			node.CountLabel.Commit();
		}
	}
	
	public void Refresh()
	{
		RefreshNode(NormalNode);
		RefreshNode(CurrentNode);
	}
}
