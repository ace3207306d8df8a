using System.Collections.Generic;

/// <summary>
/// One page of a Graph API friends list; one profile per element of "data", in the same order.
/// Paging is not read.
/// </summary>
public class FacebookProfileList
{
	public List<FacebookSocialProfile> data;

	public FacebookProfileList()
	{
		data = new List<FacebookSocialProfile>();
	}

	public void ReadFromJson(JsonObject.JSON jsonObject)
	{
		JsonObject.JSON[] values = jsonObject.ToArray<JsonObject.JSON>("data");
		data = new List<FacebookSocialProfile>();
		if(values == null)
		{
			return;
		}
		for (int i = 0; i < values.Length; i++)
		{
			FacebookSocialProfile profile = new FacebookSocialProfile();
			profile.ReadFromJson(values[i]);
			data.Add(profile);
		}
	}
}
