/// <summary>
/// The "picture.data" object of a Graph API user.
/// </summary>
public class FacebookPictureData
{
	public string url;

	public void ReadFromJson(JsonObject.JSON jsonObject)
	{
		url = jsonObject.ToString("url");
	}
}
