/*
 * Runs a four-slot friend strip with left and right paging, plus a rotating random-friend avatar.
 * Start fills the data list up to four blank entries so that LoadNodes can always index four
 * items. _viewIndex is the first entry shown; paging moves it by one and recolours the arrows to
 * show whether more entries lie either way. OnEnable subscribes to the buttons, the app unpause
 * event and the avatar loader, and starts a coroutine that requests a random friend's avatar every
 * three seconds; OnDisable undoes all of these. Pressing any slot or the random friend button runs
 * the same connection and login check.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class FriendPanel : MonoBehaviour 
{
	public FriendNode[] Nodes = null; //controls for nodes

	public tk2dUIItem ButtonRight = null;
	public tk2dUIItem ButtonLeft = null;

	private List<FriendNodeData> _currentData = null;
	/// <summary>
	/// Index in _currentData of the entry shown in the first node; it stays between 0 and Count -
	/// 4.
	/// </summary>
	private int _viewIndex = 0;

	public Renderer RandomPersonAvatar;
	public GameObject DefaultAvatar;

	public tk2dUIItem RandomFriendButton;

	public tk2dSprite ButtonRightGraphics;
	public tk2dSprite ButtonLeftGraphics;

	public Color DisabledColor;

	private string _uid;

	private void Start()
	{
		_currentData = new List<FriendNodeData>();

		// The list is empty here, so four blank entries are added. Blank entries have no URL and
		// level 0, so the nodes show the plus avatar and no level.
		if(_currentData.Count < 4)
		{
			int count = 4 - _currentData.Count;
			for(int i = 0; i < count; i++)
			{
				FriendNodeData data = new FriendNodeData();
				_currentData.Add(data);
			}
		}
		
		LoadNodes();
	}

	private void LoadNodes()
	{
		// Right is enabled only while an entry lies past the last one shown. With 6 entries and
		// _viewIndex 2, 2 + 4 < 6 is false, so the right arrow is greyed.
		if(_viewIndex + 4 < _currentData.Count)
		{
			ButtonRightGraphics.color = Color.white;
		}
		else
		{
			ButtonRightGraphics.color = DisabledColor;
		}
		if(_viewIndex > 0)
		{
			ButtonLeftGraphics.color = Color.white;
		}
		else
		{
			ButtonLeftGraphics.color = DisabledColor;
		}

		// Needs at least four Nodes and Count >= _viewIndex + 4; Start and the paging checks keep
		// the second condition.
		for(int i=0; i<4; i++)
		{
			int index = i+_viewIndex;
			Nodes[i].Load(_currentData[index]);
		}
	}

	private void RefreshNodeCoins()
	{
		for(int i=0; i<4; i++)
		{
			Nodes[i].RefreshCoin();
		}
	}

	private void OnEnable()
	{
		ButtonRight.OnClickUIItem += OnButtonRightPressed;
		ButtonLeft.OnClickUIItem += OnButtonLeftPressed;

		foreach(var node in Nodes)
		{
			node.Button.OnClickUIItem += OnFriendButtonPressed;
		}
		// Node coins are refreshed each time the app resumes.
		AppController.GetInstance().OnApplicationUnpause += RefreshNodeCoins;
		AppController.GetInstance().AvatarLoader.OnAvatarLoaded += OnAvatarLoaded;
		RandomFriendButton.OnClickUIItem += OnRandomFriendButtonPressed;
		// Stopped in OnDisable (deactivation stops it too), so it starts again on every enable.
		StartCoroutine(ChangeRandomAvatar());
	}

	private void OnDisable()
	{
		ButtonRight.OnClickUIItem -= OnButtonRightPressed;
		ButtonLeft.OnClickUIItem -= OnButtonLeftPressed;
		
		foreach(var node in Nodes)
		{
			node.Button.OnClickUIItem -= OnFriendButtonPressed;
		}
		AppController.GetInstance().OnApplicationUnpause -= RefreshNodeCoins;
		AppController.GetInstance().AvatarLoader.OnAvatarLoaded -= OnAvatarLoaded;
		RandomFriendButton.OnClickUIItem -= OnRandomFriendButtonPressed;
		StopAllCoroutines();
	}
	

	
	private void OnFriendButtonPressed(tk2dUIItem obj)
	{
		EmptyAvatarAction();
	}

	private void OnButtonRightPressed(tk2dUIItem obj)
	{
		ListRight();
	}

	private void OnButtonLeftPressed(tk2dUIItem obj)
	{
		ListLeft ();
	}

	private void ListRight()
	{
		if(_viewIndex + 4 < _currentData.Count)
		{
			_viewIndex++;
			LoadNodes();
		}
	}

	private void ListLeft()
	{
		if(_viewIndex > 0)
		{
			_viewIndex--;
			LoadNodes();
		}
	}

	/// <summary>
	/// Each pass records the Uid that OnAvatarLoaded will accept, so a late texture for an earlier
	/// pick is ignored.
	/// </summary>
	private IEnumerator ChangeRandomAvatar()
	{
		while(true)
		{
			SocialProfile profile = AppController.GetInstance().SocialWorker.GetRandomizedFriend();

			if(profile != null)
			{
				AppController.GetInstance().AvatarLoader.LoadAvatar(profile.PictureUrl, profile.Uid, false);
				_uid = profile.Uid;
			}
			else
			{
				// With no friend available, the random slot falls back to the default picture.
				RandomPersonAvatar.enabled = false;
				DefaultAvatar.SetActive(true);
			}

			yield return new WaitForSeconds(3);
		}
	}

	private void OnAvatarLoaded(LoadedAvatarData data)
	{
		// Matching _uid filters out avatars that other listeners of the shared loader event
		// requested.
		if(_uid == data.Id &&data.Texture != null)
		{
			RandomPersonAvatar.enabled = true;
			RandomPersonAvatar.material.mainTexture = data.Texture;
			DefaultAvatar.SetActive(false);
		}
	}

	private void EmptyAvatarAction()
	{
		
		// When offline, only an info window is shown.
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			InfoWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.Info) as InfoWindow;
			window.Init(LangElement.NoConnectionWindowTitle, LangElement.NoConnectionWindowText);
			return;
		}
		
		
		SocialWorker social = AppController.GetInstance().SocialWorker;
		// If not logged in, a login starts. If logged in to Facebook, the invite window opens. Any
		// other network does nothing.
		if(!social.IsLogined())
		{
			social.LoginAnyPlace();
		}
		else if (social.GetCurrentType () == SocialNetworkType.Facebook)
		{
			AppController.GetInstance().WindowsController.ShowWindow(WindowType.InviteFriends);
		}
	}

	private void OnRandomFriendButtonPressed(tk2dUIItem obj)
	{
		EmptyAvatarAction();
	}
}
