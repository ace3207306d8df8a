/*
 * Fetches a cross-promotion banner feed, picks one banner at random by weight, then reads its
 * image from a disk cache or downloads it and keeps it as a hidden sprite, ready to show in a
 * window. Start loads today's list of shown banners from PlayerPrefs, prunes old cache files and
 * starts the first preload. ShowCachedBanner shows the ready banner and records it as shown; once
 * the player responds, the cache is cleared and the next preload begins. cachedBanner,
 * cachedClientInfo and cachedSprite are shared by these coroutines, and isPreloading keeps a
 * second preload from starting while one runs.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using JsonObject;
using UnityEngine;
using ru.brileren.RenviTro;

public class CrossPromo : MonoBehaviour
{

	const int clientId = 140;
	const string promoUrl = "http://crosspromo.obviren.ru/v1";

	/// <summary>
	/// The cross-promo feed's address, a setting that defaults to promoUrl.
	/// </summary>
	public static string FeedUrl = promoUrl;
	/// <summary>
	/// bannerCode is sent in the feed query and checked again in FilterBanners, so only banners in
	/// this format are kept.
	/// </summary>
	const string bannerCode = "mobile-popup-portrait-960";
	const string CROSSPROMO_VERSION = "U.1.0";

	/// <summary>
	/// With this const false, DebugLog writes nothing.
	/// </summary>
	const bool _isDebug = false;

	//------------------------------

	private JSON cachedBanner = null;
	private JSON cachedClientInfo = null;
	private tk2dSprite cachedSprite = null;
	private bool isPreloading = false;
	/// <summary>
	/// Only set to true in this class, so once the day's feed is used up, PreloadNext keeps
	/// returning false for the life of this object.
	/// </summary>
	private bool isNoMoreToday = false;

	//------------------------------

	private string _crosspromoLastDay;
	/// <summary>
	/// Together with _crosspromoLastDay this is stored in PlayerPrefs, so banners shown today are
	/// skipped after a restart too.
	/// </summary>
	private List<int> _showedBannersToday = new List<int>();

	//------------------------------

	private void Start ()
	{
		// The object survives scene loads, so its cached banner and coroutines outlive the scene
		// that created them. LoadPrefs runs before the preload so that FilterBanners sees today's
		// list.
		DontDestroyOnLoad(gameObject);
		LoadPrefs();
		CheckOldCachedFiles();
		StartCoroutine(PreloadWithDelay());
	}

	private IEnumerator PreloadWithDelay()
	{
		// Waits one second before the first feed request.
		yield return new WaitForSeconds(1.0f);
		PreloadNext();
	}

	//------------------------------

	public bool ShowCachedBanner(Action<bool,string> callback)
	{
		// With nothing ready, the method starts a preload and returns false, so the caller must
		// try again later.
		if (cachedSprite == null || cachedBanner == null)
		{
			DebugLog("[CrossPromo]: No cached banners, preload it instead show");
			PreloadNext();
			return false;
		}

		CrossPromoWindow window = AppController.GetInstance().WindowsController.ShowWindow(WindowType.CrossPromo) as CrossPromoWindow;
		cachedSprite.transform.localScale = new Vector2(90,90);
		// Moves the hidden sprite under the window and makes it visible.
		cachedSprite.transform.parent = window.transform;
		cachedSprite.transform.localPosition = new Vector3(0,0,0);
		cachedSprite.GetComponent<MeshRenderer>().enabled = true;

		window.GooglePlayURL = cachedBanner.ToString("Url");
		window.AppStoreURL = cachedBanner.ToString("Url");

		window.SetPromoPicture(cachedSprite.Collection);
		// The callback reads cachedBanner before BannerClick runs, because the CleanCache call
		// inside BannerClick sets cachedBanner to null.
		window.SetCallback((bool isClicked) => { if (callback != null) callback(isClicked, cachedBanner.ToString("ProjectSlug")); BannerClick(isClicked); });
		// The ID is recorded and saved at once, so FilterBanners leaves this banner out of later
		// fetches today.
		_showedBannersToday.Add(cachedBanner.ToInt("ID"));
		SavePrefs();
		// A show event is sent only when the banner's StatsSendShow flag is set.
		if(cachedBanner.ToBoolean("StatsSendShow"))
		{
			SendShowEvent();
		}

		return true;
	}

    public bool PreloadNext()
    {
        // The checks come in order: the day's feed is used up, or a preload is already running.
        // Otherwise the old sprite is destroyed and the flag is set before the coroutine starts,
        // so a second call in the same frame is refused.
        if (isNoMoreToday)
        {
            return false;
        }

        if (isPreloading)
        {
            DebugLog("[CrossPromo Error]: currently loading banners");
            return false;
        }

        CleanCache();

        isPreloading = true;

        StartCoroutine(StartPreloading());
        return true;
    }

	private IEnumerator StartPreloading()
	{
		// Example: a profile with Age 25 and Sex 1 makes the query end in
		// &targetAge=25&targetGender=f; Sex 2 gives m and any other value gives z.
		string url = FeedUrl + "?clientId=" + clientId + "&acceptedFormats=" + bannerCode + "&targetLocale=" + LangManager.GetCurrentLanguageISO();
		SocialProfile user = AppController.GetInstance().SocialWorker.GetCurrentSocialProfile();
		if (user != null)
		{
			url += "&targetAge=" + user.Age;
			string gender = "z";
			if (user.Sex == 2) gender = "m";
			if (user.Sex == 1) gender = "f";
			url += "&targetGender=" + gender;
		}

		WWW www = new WWW(url);
		yield return www;
		// On a network error CleanCache clears isPreloading, so a later PreloadNext can try again;
		// isNoMoreToday stays false.
		if (www.error != null)
		{
			DebugLog("[CrossPromo Error]: URL Loading error: " + url);
			DebugLog("Error: " + www.error);
			CleanCache();
			yield break;
		}

		JSON json = new JSON(www.text);
		JSON[] rawBanners = json.ToArray<JSON>("Banners");
		List<JSON> banners = FilterBanners(rawBanners);
		// cachedClientInfo is kept for the CDN base in TryLoadBanner and for the event fields in
		// GetEventJson.
		cachedClientInfo = json.ToJSON("ClientInfo");

		// Keeps making weighted picks until one image loads, dropping each banner that fails, so
		// one broken image does not end the preload while other banners remain.
		while (cachedSprite == null && banners.Count != 0)
		{
			cachedBanner = ChooseBanner(banners);
			yield return StartCoroutine(TryLoadBanner());
			if (cachedSprite == null)
			{
				// A failed load cleans the cache, which also clears isPreloading; this preload goes on.
				isPreloading = true;
				banners.Remove(cachedBanner);
			}
		}

		// The list is empty only when every banner failed or none passed the filter; a successful
		// load leaves its banner in the list.
		if (banners.Count == 0)
		{
			DebugLog("[CrossPromo]: No more crosspromo today");
			isNoMoreToday = true;
			CleanCache();
		}
	}

	private IEnumerator TryLoadBanner(Action<JSON> AfterLoadCallback = null)
	{
		// The download URL joins the scheme, the CDN base and the original path. The path is
		// flattened only afterwards, for the local file name; for example, /a/b.jpg becomes the
		// file -a-b.jpg in the crosspromo folder.
		string cdnPath = cachedClientInfo.ToString("CDNBaseUrl");
		string bannerPath = cachedBanner.ToJSON("DisplayInfo").ToString("path");
		string bannerUrl = "http:" + cdnPath + bannerPath;
		bannerPath = bannerPath.Replace('/', '-');
		string bannerFullPath = Application.persistentDataPath + "/crosspromo" + "/" + bannerPath;
    
		Texture2D texture = null;

		if (!System.IO.Directory.Exists(Application.persistentDataPath + "/crosspromo"))
		{
			System.IO.Directory.CreateDirectory(Application.persistentDataPath + "/crosspromo");
		}

		// A cached file is read whole and decoded into a texture that starts at the width and
		// height from the banner's Format.
		if (System.IO.File.Exists(bannerFullPath))
		{
			byte[] result;
			using (var file = new System.IO.FileStream(bannerFullPath, System.IO.FileMode.Open))
			{
				result = new byte[file.Length];
				file.Read(result, 0, (int)file.Length);
			}
			texture = new Texture2D(cachedBanner.ToJSON("Format").ToInt("Width"), cachedBanner.ToJSON("Format").ToInt("Height"), TextureFormat.RGB24, false);
			texture.LoadImage(result);
		}
		else
		{
			// A new download is re-encoded as JPG at quality 85 before it is written, so the
			// cached copy is that re-encoded image and not the bytes that were downloaded.
			WWW www = new WWW(bannerUrl);
			yield return www;
			if (www.error != null)
			{
				// Leaves cachedSprite null and clears isPreloading; StartPreloading treats this as
				// a failed banner.
				CleanCache();
				DebugLog("[CrossPromo Error]: Error loading crosspromo image");
				yield break;
			}

			texture = www.texture;
			byte[] bytes = texture.EncodeToJPG(85);
			using (var file = new System.IO.FileStream(bannerFullPath, System.IO.FileMode.Create))
			{
				file.Write(bytes, 0, bytes.Length);
			}
		}

		DebugLog("[CrossPromo]: Preloading complete");

		// Builds a sprite and its own sprite collection from the texture, with the pivot at its
		// centre, and hides it until ShowCachedBanner turns the renderer on.
		cachedSprite = tk2dSprite.CreateFromTexture(texture, new tk2dSpriteCollectionSize() { }, new Rect(0, 0, texture.width, texture.height), new Vector2(texture.width / 2, texture.height / 2)).GetComponent<tk2dSprite>();
		cachedSprite.GetComponent<MeshRenderer>().enabled = false;

		// Both the sprite and its collection are kept across scene loads; CleanCache destroys
		// them.
		DontDestroyOnLoad(cachedSprite.gameObject);
		DontDestroyOnLoad(cachedSprite.Collection.gameObject);

		isPreloading = false;

		if (AfterLoadCallback != null)
		{
			AfterLoadCallback(cachedBanner);
		}
	}

	private void CheckOldCachedFiles()
	{
		string path = Application.persistentDataPath + "/crosspromo" + "/";
		if (!System.IO.Directory.Exists(path))
		{
			System.IO.Directory.CreateDirectory(path);
		}

		string[] filePaths = System.IO.Directory.GetFiles(path);
		for (int i = 0; i < filePaths.Length; i++)
		{
			System.IO.FileInfo file = new System.IO.FileInfo(filePaths[i]);
			// Deletes files whose last access was more than 30 days ago.
			if ((DateTime.Now - file.LastAccessTime).TotalDays > 30)
			{
				System.IO.File.Delete(filePaths[i]);
			}
		}
	}

	private void CleanCache()
	{
		// cachedBanner is set to null only together with the sprite. When there is no sprite it
		// keeps its value, and StartPreloading relies on that to remove the failed banner from its
		// list.
		if (cachedSprite != null)
		{
			GameObject.Destroy(cachedSprite.Collection.gameObject);
			GameObject.Destroy(cachedSprite.gameObject);
			cachedSprite = null;
			cachedBanner = null;
		}
		isPreloading = false;
	}

	/// <summary>
	/// Sends a click event only when the banner was clicked, then drops the shown banner and starts
	/// loading the next one.
	/// </summary>
	private void BannerClick(bool isClicked)
	{
		if(isClicked)
		{
			SendClickEvent();
		}
		CleanCache();
		PreloadNext();
	}

	private JSON ChooseBanner(List<JSON> banners)
	{
		float[] weights = new float[banners.Count];
		float sum = 0;
		for (int i = 0; i < banners.Count; i++)
		{
			weights[i] = banners[i].ToFloat("Weight");
			sum += weights[i];
		}
		// Weighted pick: with weights 1 and 3 the sum is 4, and a roll of 2.5 leaves 1.5 after the
		// first and -1.5 after the second, so the second is chosen. The final return covers
		// rounding that leaves rnd just above zero.
		float rnd = UnityEngine.Random.Range(0, sum);
		for (int i = 0; i < weights.Length; i++)
		{
			rnd -= weights[i];
			if (rnd <= 0)
			{
				return banners[i];
			}
		}

		return banners[banners.Count - 1];
	}

	private List<JSON> FilterBanners(JSON[] banners)
	{
		List<JSON> resultBanners = new List<JSON>();

		for (int i = 0; i < banners.Length; i++)
		{
			// Keeps banners in the requested format that have not been shown today.
			if (banners[i].ToJSON("Format").ToString("Code") == bannerCode && !_showedBannersToday.Contains(banners[i].ToInt("ID")))
			{
				resultBanners.Add(banners[i]);
			}
		}

		return resultBanners;
	}

    //------------------------------

    private string GetEventJson(string event_name)
    {
        // Reads cachedClientInfo and cachedBanner, so it must run while a banner is cached;
        // BannerClick sends the click event before CleanCache for this reason.
        Dictionary<string, object> dic = new Dictionary<string, object>();

        dic.Add("app","crosspromo");
        dic.Add("client_ads_version",CROSSPROMO_VERSION);

        dic.Add("event",event_name);
        dic.Add("client_space_id",cachedClientInfo.ToString("Id"));
        dic.Add("client_project",cachedClientInfo.ToString("ProjectSlug"));
        dic.Add("client_project_id",cachedClientInfo.ToString("ProjectId"));
        dic.Add("client_platform",cachedClientInfo.ToString("PlatformCode"));
        dic.Add("space_type",cachedClientInfo.ToString("SpaceTypeCode"));
        dic.Add("campaign_id",cachedClientInfo.ToString("CampaignId"));
        dic.Add("campaign",cachedClientInfo.ToString("CampaignSlug"));
        dic.Add("ad_project",cachedBanner.ToString("ProjectSlug"));
        dic.Add("ad_project_id",cachedBanner.ToString("ProjectId"));
        dic.Add("ad_platform",cachedBanner.ToString("ApplicationPlatform"));
        dic.Add("banner_id",cachedBanner.ToString("ID"));
        dic.Add("format_code",cachedBanner.ToJSON("Format").ToString("Code"));

        SocialProfile userProfile = Integration.GetUserProfile();
        if(userProfile != null)
        {
            dic.Add("user_country_app",userProfile.Country);
            dic.Add("user_city_app",userProfile.City);
            dic.Add("user_age_app",userProfile.Age);
            // Unlike the feed query, a Sex value outside 0 to 2 adds no gender field.
            switch (userProfile.Sex)
            {
                case 2:
                dic.Add("user_gender_app","m");
                break;
                case 1:
                dic.Add("user_gender_app","f");
                break;
                case 0:
                dic.Add("user_gender_app","z");
                break;
            }
        }

        JSON jsonObj = new JSON(){ fields = dic };

        return jsonObj.serialized;
    }

	private void SendClickEvent()
	{
        SendEvent(GetEventJson("click"));
	}

	private void SendShowEvent()
	{
        SendEvent(GetEventJson("show"));
	}

    private void SendEvent(string jsonString)
    {

        EventTracker.Instance.Send(jsonString);
    }

	//------------------------------

	private void LoadPrefs()
	{
		// The day is stored as DateTime.Today in the current culture's short date format and
		// parsed back the same way. A missing key counts as today, and a value that fails to parse
		// or names another day resets the list.
		_crosspromoLastDay = PlayerPrefs.GetString("CrossPromoLastDay", DateTime.Today.ToString("d"));

		DateTime lastDay;
		if (DateTime.TryParse(_crosspromoLastDay, out lastDay) && lastDay.Equals(DateTime.Today))
		{
			// The default is the same empty-list JSON that ResetPrefs writes.
			string savedBannersStr = PlayerPrefs.GetString("ShowedBannersToday", "{\"list\": []}");

			JSON savedBanners = new JSON(savedBannersStr);
			_showedBannersToday = new List<int>(savedBanners.ToArray<int>("list"));
			DebugLog("[CrossPromo]: Loaded banners today: " + savedBanners.serialized);
		}
		else
		{
			_showedBannersToday = new List<int>();
			DebugLog("[CrossPromo]: Refresh days");
		}
	}

	private void SavePrefs()
	{
		// Stamps today's date with the whole list, so the next LoadPrefs keeps the list only when
		// it runs on the same day.
		PlayerPrefs.SetString("CrossPromoLastDay", DateTime.Today.ToString("d"));

		Dictionary<string, object> dic = new Dictionary<string, object>();

		dic.Add("list", _showedBannersToday);
		JSON savedBanners = new JSON();
		savedBanners.fields = dic;
		PlayerPrefs.SetString("ShowedBannersToday", savedBanners.serialized);
	}

	private void ResetPrefs()
	{
		PlayerPrefs.SetString("CrossPromoLastDay", DateTime.Today.ToString("d"));
		// Writes an empty list under today's date, the same state LoadPrefs starts from on a new
		// day.
		PlayerPrefs.SetString("ShowedBannersToday", "{\"list\": []}");
	}

	private void DebugLog(object msg)
	{
		if (_isDebug)
		{
			Debug.Log("[CrossPromo]: " + msg);
		}
	}
}
