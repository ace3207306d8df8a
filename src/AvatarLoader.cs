/*
 * Loads avatar textures by id, either from a PNG cache under the persistent data path or by
 * download. Each result is reported through OnAvatarLoaded, with a null texture on failure. The
 * coroutine checks the cache, then connectivity, then downloads with a time limit, and it saves
 * the PNG when write is set.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;

public class LoadedAvatarData
{
	public Texture2D Texture;
	public string Id;
}

public class AvatarLoader : MonoBehaviour 
{
	public event Action<LoadedAvatarData> OnAvatarLoaded;
	
	/// <summary>
	/// A URL ending in .gif ends the coroutine before any event is raised, so listeners get no
	/// result for it.
	/// </summary>
	private IEnumerator LoadAvatarIEnumerator(string avatarUrl, string id, bool write)
	{
		if(IsGif(avatarUrl))
		{
			yield break;
		}
		yield return new WaitForEndOfFrame();

		
		string prefix = Integration.GetAuthData().Type.ToString();
		// The cache file name joins the auth type and the id, so the same id under different auth
		// types maps to separate files.
		string path = Application.persistentDataPath + "/avatars/" + prefix + id + ".png";

		if(!Directory.Exists(Application.persistentDataPath + "/avatars"))
		{
			Directory.CreateDirectory(Application.persistentDataPath + "/avatars");
		}
		
		if (File.Exists(path))
		{
			byte[] bytes;
			
			using (FileStream file = new FileStream(path, FileMode.Open))
			{
				bytes = new byte[file.Length];
				file.Read(bytes, 0, (int)file.Length);
			}
			
			
			// LoadImage resizes the texture to the decoded image, so the starting 100 by 100 size
			// does not limit it.
			Texture2D cachedTexture = new Texture2D(100, 100, TextureFormat.ARGB32, false);
			cachedTexture.LoadImage(bytes);
			FireOnAvatarLoadedEvent(cachedTexture, id);
			yield break;
		}
		
		if(Application.internetReachability == NetworkReachability.NotReachable)
		{
			FireOnAvatarLoadedEvent(null, id);
			yield break;
		}
		
		WWW www = new WWW(avatarUrl);
		
		float timer = 0;
		// Polls once a second, so the limit is about 15 seconds and completion is noticed up to a
		// second late.
		while(timer < 15 && !www.isDone)
		{
			yield return new WaitForSeconds(1);
			timer ++;
		}
		
		if(timer >= 15)
		{
			www.Dispose();
			FireOnAvatarLoadedEvent(null, id);
			yield break;
		}

		// Each read of www.texture makes a new texture, so it is read once.
		Texture2D texture = string.IsNullOrEmpty(www.error) ? www.texture : null;
		if(texture != null)
		{				
			if(write)
			{
				byte[] pngBytes = texture.EncodeToPNG();	
				using (FileStream file = new FileStream(path, FileMode.Create))
				{
					file.Write(pngBytes, 0, pngBytes.Length);
				}			
								
			}
			FireOnAvatarLoadedEvent(texture, id);
		}
		else
		{
			FireOnAvatarLoadedEvent(null, id);
		}
		www.Dispose();
	}

	public void LoadAvatar(string avatarUrl, string id, bool write)
	{
		StartCoroutine(LoadAvatarIEnumerator(avatarUrl, id, write));
	}

	private void FireOnAvatarLoadedEvent(Texture2D texture, string id)
	{
		if (OnAvatarLoaded != null)
		{
			var data = new LoadedAvatarData() {Texture = texture, Id = id};
			OnAvatarLoaded(data);
		}
	}	

	public static bool IsGif(string url)
	{
		// Compares the last four characters case-sensitively, so ".GIF" is not treated as a gif.
		string ending = url.Substring(url.Length - 4, 4);
		
		if(ending == ".gif")
		{
			return true;
		}
		return false;
	}
}
