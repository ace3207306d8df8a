/// <summary>
/// A Graph API user as FacebookMobileAdapter asks for it. SocialProfile converts it implicitly;
/// picture and its data are created up front, so the conversion can read the url even when the
/// JSON has no "picture" object.
/// </summary>
public class FacebookSocialProfile
{
	public string id;
	public string name;
	public string first_name;
	public string last_name;
	public string gender;
	public string birthday;
	public string country;
	public string city;
	public bool installed;

	public FacebookPicture picture;

	public FacebookSocialProfile()
	{
		picture = new FacebookPicture();
	}

	public void ReadFromJson(JsonObject.JSON jsonObject)
	{
		id = jsonObject.ToString("id");
		name = jsonObject.ToString("name");
		first_name = jsonObject.ToString("first_name");
		last_name = jsonObject.ToString("last_name");
		gender = jsonObject.ToString("gender");
		birthday = jsonObject.ToString("birthday");
		installed = jsonObject.ToBoolean("installed");

		var parsedPicture = jsonObject.ToJSON("picture");
		if(parsedPicture != null)
		{
			picture.ReadFromJson(parsedPicture);
		}

		// location is a page whose name reads "City, Country"; a name without a comma is taken
		// as the city.
		var parsedLocation = jsonObject.ToJSON("location");
		if(parsedLocation != null)
		{
			string locationName = parsedLocation.ToString("name");
			if(!string.IsNullOrEmpty(locationName))
			{
				int comma = locationName.LastIndexOf(',');
				if(comma >= 0)
				{
					city = locationName.Substring(0, comma).Trim();
					country = locationName.Substring(comma + 1).Trim();
				}
				else
				{
					city = locationName.Trim();
				}
			}
		}
	}
}
