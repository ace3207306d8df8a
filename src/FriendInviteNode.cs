/*
 * Shows one invitable friend. Load fills the name labels, records the profile's Uid and asks the
 * shared avatar loader for the picture. While the node is enabled it listens for loaded avatars
 * and swaps the default picture for the texture whose Id matches its own.
 */
using UnityEngine;

public class FriendInviteNode : MonoBehaviour 
{
	public tk2dUIItem ActionButton = null;
	public GameObject PersonPicture = null;
	public GameObject DefaultPicture = null;

	public TextMeshController FirstName = null;
	public TextMeshController LastName = null;

	private string _id;

	public void Load(SocialProfile profile)
	{
	    // The picture arrives later through AvatarLoader_OnAvatarLoaded, which only hears results
	    // while this node is enabled.
	    AppController.GetInstance().AvatarLoader.LoadAvatar(profile.PictureUrl, profile.Uid, false);
		
		FirstName.Text = profile.FirstName;
		FirstName.Commit();
		LastName.Text = profile.LastName;
		LastName.Commit();
		
		_id = profile.Uid;
	}

	private void OnEnable()
	{
		AppController.GetInstance().AvatarLoader.OnAvatarLoaded += AvatarLoader_OnAvatarLoaded;
    }

	private void OnDisable()
	{
		AppController.GetInstance().AvatarLoader.OnAvatarLoaded -= AvatarLoader_OnAvatarLoaded;
	}

	private void AvatarLoader_OnAvatarLoaded (LoadedAvatarData data)
	{
		// The event reaches every subscriber, so matching the Id keeps another friend's avatar off
		// this node.
		if(data.Texture != null && _id == data.Id)
		{
			PersonPicture.SetActive(true);
			DefaultPicture.SetActive(false);
			PersonPicture.renderer.material.mainTexture = data.Texture;
		}
	}

	public string GetId()
	{
		return _id;
	}
}
