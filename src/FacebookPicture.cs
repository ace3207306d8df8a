/// <summary>
/// The "picture" object of a Graph API user; data is created up front.
/// </summary>
public class FacebookPicture
{
	public FacebookPictureData data;

	public FacebookPicture()
	{
		data = new FacebookPictureData();
	}

	public void ReadFromJson(JsonObject.JSON jsonObject)
	{
		var parsedData = jsonObject.ToJSON("data");
		if(parsedData != null)
		{
			data.ReadFromJson(parsedData);
		}
	}
}
