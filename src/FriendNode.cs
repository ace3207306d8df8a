/*
 * Shows one friend slot with a level number and an avatar, and defines the plain data holder
 * FriendNodeData. Load resets the slot and sets the level text. It then either picks a placeholder
 * sprite or starts a coroutine that reads the avatar from a PNG cache under persistentDataPath, or
 * else downloads it, caches it and shows it. Clear and Load stop running coroutines, so a slow
 * download for an earlier friend cannot paint over this one.
 */
using UnityEngine;
using System.Collections;

public class FriendNode : MonoBehaviour 
{
	public tk2dUIItem Button = null;
	public TextMesh LevelNumber = null;
	public Renderer ImageRenderer = null;
	
	public FriendNodeData Data = null;

	public GameObject CoinIcon = null;
	public GameObject DefaultAvatar = null;

	public void Start()
	{
	}

	public void Clear()
	{
		Data = null;
		StopAllCoroutines ();
		ImageRenderer.enabled = false;
		DefaultAvatar.SetActive(true);
		CoinIcon.SetActive (false);
	}

	public void Load(FriendNodeData data)
	{
		Clear ();
		Data = data;

		StopAllCoroutines ();
		
		// Level 0 shows an empty label instead of "0".
		if(data.Level == 0)
		{
			LevelNumber.text = string.Empty;
		}
		else
		{
			LevelNumber.text = data.Level.ToString();
		}

		RefreshCoin ();

		// No URL shows the "avatarPlus" sprite, and a GIF URL shows "avatarDummy"; only other URLs
		// start a download.
		if(string.IsNullOrEmpty(data.PictureUrl))
		{
			DefaultAvatar.GetComponent<tk2dSprite>().SetSprite("avatarPlus");
		}
		else if(AvatarLoader.IsGif(data.PictureUrl))
		{
			DefaultAvatar.GetComponent<tk2dSprite>().SetSprite("avatarDummy");
		}
		else
		{		
			StartCoroutine(LoadAvatar(data.PictureUrl));
		}

	}

	public bool IsCanSend()
	{
		// Reads the coin icon's active state in the hierarchy, so an inactive parent also makes
		// this false.
		return CoinIcon.activeInHierarchy;
	}

	public void RefreshCoin()
	{
	}
	
	private IEnumerator LoadAvatar(string avatarUrl)
	{
		if (AvatarLoader.IsGif(avatarUrl)) 
		{
			yield break;
		}

		// The cache file name joins the auth type name with the profile Uid, so the same Uid under
		// different networks gets separate files.
		string prefix = Integration.GetAuthData().Type.ToString();
		string path = Application.persistentDataPath + "/avatars/" + prefix + Data.profile.Uid + ".png";
		
		if (!System.IO.Directory.Exists(Application.persistentDataPath + "/avatars"))
		{
			System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/avatars");
		}
		
		if (System.IO.File.Exists(path))
		{
			byte[] bytes;
			using (var file = new System.IO.FileStream(path, System.IO.FileMode.Open))
			{
				bytes = new byte[file.Length];
				file.Read(bytes, 0, (int)file.Length);
			}
			
			// The size is a placeholder; LoadImage resizes the texture to the PNG's own
			// dimensions.
			Texture2D cachedTexture = new Texture2D(100, 100, TextureFormat.RGBA32, false);
			cachedTexture.LoadImage(bytes);
			
			ImageRenderer.material.mainTexture = cachedTexture;
			ImageRenderer.enabled = true;
			DefaultAvatar.SetActive(false);
			
			yield break;
		}
		
		if (Application.internetReachability == NetworkReachability.NotReachable)
		{
			yield break;
		}
		
		WWW www = new WWW (avatarUrl);
		
		// Polls once a second, so timer counts checks rather than exact elapsed time; after 15
		// checks the request is dropped.
		float timer = 0;
		while (timer < 15f && !www.isDone) 
		{
			yield return new WaitForSeconds (1);
			timer++;
		}
		if(timer >= 15f)
		{
			www.Dispose();
			yield break;
		}
		
		// Each read of www.texture makes a new texture, so it is read once.
		Texture2D texture = string.IsNullOrEmpty (www.error) ? www.texture : null;
		if (texture != null) 
		{
			// Writes the cache file before showing the texture, so the next Load of this Uid takes
			// the file branch.
			byte[] pngBytes = texture.EncodeToPNG ();
			using (var file = new System.IO.FileStream(path, System.IO.FileMode.Create))
			{
				file.Write(pngBytes, 0, pngBytes.Length);
			}
			
			ImageRenderer.material.mainTexture = texture;
			ImageRenderer.enabled = true;
			DefaultAvatar.SetActive(false);
		}
		www.Dispose();
	}

	/// <summary>
	/// Waits for the whole download with no timeout and sets this object's own renderer rather than
	/// ImageRenderer.
	/// </summary>
	private IEnumerator LoadPicture(SocialProfile profile)
	{
		WWW www;
		yield return www = new WWW(profile.PictureUrl);
		Texture2D texture = www.texture;
		if (texture != null)
		{
			renderer.material.mainTexture = texture;
		}
		www.Dispose();
	}
}

/// <summary>
/// In Load, a Level of 0 leaves the label blank, and PictureUrl decides between a placeholder and a
/// download.
/// </summary>
public class FriendNodeData
{
	public string Name;
	public string PictureUrl;
	public int Level;

	public SocialProfile profile;
}
