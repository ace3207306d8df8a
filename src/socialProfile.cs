/*
 * Turns profile data from VK, Facebook and OK into one SocialProfile shape, with one conversion
 * operator per source class. The VK and OK classes fill themselves from a parsed JSON object
 * through ReadFromJson, reading nested city, country or location objects only when present.
 * VKPesonResponce and VKIdsResponce read the top-level "response" array. Sex is numeric in the
 * common shape: VK's value is copied, while Facebook and OK gender strings map to 2, 1 or 0. Age
 * is worked out from a birth date for VK and Facebook and copied from the age field for OK.
 */
using System;
using System.Globalization;

public class SocialProfile {
	public string Uid;
	public string PictureUrl;
	public string Name;
	public int Age;
	public int Sex;
	
	public string FirstName;
	public string LastName;

	public string Country;
	public string City;

	/// <summary>
	/// This operator is explicit, unlike the Facebook one, so a VK profile needs a cast such as
	/// (SocialProfile)vk.
	/// </summary>
	public static explicit operator SocialProfile(VKSocialProfile res)
	{
		SocialProfile p = new SocialProfile();
		// The numeric VK id becomes a decimal string, so all three sources share a string Uid.
		p.Uid = res.uid.ToString();
		p.Name = res.first_name + " " + res.last_name;
		p.PictureUrl = res.photo_medium;
		p.Sex = res.sex;
		p.FirstName = res.first_name;
		p.LastName = res.last_name;

		// A missing or unparsable date leaves Age at 0. VK dates are read as day.month.year
		// according to TIME_FORMAT.
		if(!string.IsNullOrEmpty(res.bdate))
		{
			DateTime dt = DateTime.Now;
			if(DateTime.TryParseExact(res.bdate,VKSocialProfile.TIME_FORMAT,CultureInfo.InvariantCulture,DateTimeStyles.None,out dt))
			{
				// Age is the whole years since the birth date: one less before this year's birthday.
				p.Age = DateTime.Now.Year - dt.Year;
				// Someone born 30 years ago whose birthday is still ahead this year first gets 30
				// and then 29.
				if(DateTime.Now < dt.AddYears(p.Age))
				{
					p.Age--;
				}
			}
		}

		p.City = res.city;
		p.Country = res.country;

		return p;
	}

	/// <summary>
	/// This operator is implicit, so a FacebookSocialProfile can be assigned straight to a
	/// SocialProfile variable.
	/// </summary>
	public static implicit operator SocialProfile(FacebookSocialProfile res)
	{
		SocialProfile p = new SocialProfile();
		p.Uid = res.id;
		p.Name = res.name;
		// picture and picture.data must both be set.
		p.PictureUrl = res.picture.data.url;
		p.FirstName = res.first_name;
		p.LastName = res.last_name;

		// An empty gender leaves Sex at its default of 0; "male" gives 2 and "female" gives 1.
		if(!string.IsNullOrEmpty(res.gender))
		{
			if(res.gender == "male")
			{
				p.Sex = 2;
			}
			else if (res.gender == "female")
			{
				p.Sex = 1;
			}
			else
			{
				p.Sex = 0; //not defined
			}
		}

		if(!string.IsNullOrEmpty(res.birthday))
		{
			DateTime dt = DateTime.Now;
			// Facebook birthdays are read as month/day/year; the age steps match the VK
			// conversion.
			if(DateTime.TryParseExact(res.birthday,"MM/dd/yyyy",CultureInfo.InvariantCulture,DateTimeStyles.None,out dt))
			{
				p.Age = DateTime.Now.Year - dt.Year;
				if(DateTime.Now < dt.AddYears(p.Age))
				{
					p.Age--;
				}
			}
		}

		p.Country = res.country;
		p.City = res.city;

		return p;
	}

	public static explicit operator SocialProfile(OKSocialProfle res)
	{
		SocialProfile p = new SocialProfile();
		p.Name = res.name;
		p.Uid = res.uid;
		p.PictureUrl = res.pic_1;
		p.FirstName = res.first_name;
		p.LastName = res.last_name;
		
		if(!string.IsNullOrEmpty(res.gender))
		{
			if(res.gender == "male")
			{
				p.Sex = 2;
			}
			else if (res.gender == "female")
			{
				p.Sex = 1;
			}
			else
			{
				p.Sex = 0; //not defined
			}
		}

		// OK supplies the age directly, so no birth date is parsed here.
		p.Age = res.age;

		// OKSocialProfle's constructor creates location, so it exists even when the JSON had none;
		// its fields then stay null.
		p.City = res.location.city;
		p.Country = res.location.country;

		return p;
	}
}

public class VKSocialProfile
{
	public const string TIME_FORMAT = "dd.MM.yyyy";

	public int uid;
	public string first_name;
	public string last_name;
	public string photo_medium;
	public int online;
	public int user_id;
	public string deactivated;
	public string bdate;
	public int sex;

	public string country;
	public string city;


	public void ReadFromJson(JsonObject.JSON jsonObject)
	{
		uid = jsonObject.ToInt("id");
		first_name = jsonObject.ToString("first_name");
		last_name = jsonObject.ToString("last_name");
		photo_medium = jsonObject.ToString("photo_medium");
		online = jsonObject.ToInt("online");
		user_id = jsonObject.ToInt("user_id");
		deactivated = jsonObject.ToString("deactivated");
		bdate = jsonObject.ToString("bdate");
		sex = jsonObject.ToInt("sex");
		
		// City and country are nested objects; only their title strings are kept, and they stay
		// null when absent.
		JsonObject.JSON jsonCity = jsonObject.ToJSON("city");
		if(jsonCity != null)
		{
			city = jsonCity.ToString("title");
		}
		JsonObject.JSON jsonCountry = jsonObject.ToJSON("country");
		if(jsonCountry != null)
		{
			country = jsonCountry.ToString("title");
		}
	}
}

public class VKPesonResponce
{
	public VKSocialProfile[] response;

	public void ReadFromJson(JsonObject.JSON json)
	{
		// Builds one VKSocialProfile for each element of the response array, in the same order.
		JsonObject.JSON[] values = json.ToArray<JsonObject.JSON>("response");
		response = new VKSocialProfile[values.Length];
		for (int i = 0; i < response.Length; i++) 
		{
			response[i] = new VKSocialProfile();
			response[i].ReadFromJson(values[i]);
		}
	}
}

public class VKIdsResponce
{
	public int[] response;
	public void ReadFormJson(JsonObject.JSON jsonObject)
	{
		// Here response is a plain array of integer ids rather than profile objects.
		response = jsonObject.ToArray<int>("response");
	}
}

public class OKSocialProfle
{
	public string uid;
	public string birthday;
	public int age;
	public string first_name;
	public string last_name;
	public string name;
	public string gender;
	public bool has_email;
	public string pic_1;
	public string pic_2;

	public OkLocation location;
	
	/// <summary>
	/// Creating location up front lets ReadFromJson and the OK conversion use it without a null
	/// check.
	/// </summary>
	public OKSocialProfle()
	{
		location = new OkLocation();
	}

	public void ReadFromJson(JsonObject.JSON jsonObject)
	{
		uid = jsonObject.ToString("uid");
		birthday = jsonObject.ToString("birthday");
		age = jsonObject.ToInt("age");
		first_name = jsonObject.ToString("first_name");
		last_name = jsonObject.ToString("last_name");
		name = jsonObject.ToString("name");
		gender = jsonObject.ToString("gender");
		has_email = jsonObject.ToBoolean("has_email");
		pic_1 = jsonObject.ToString("pic_1");
		pic_2 = jsonObject.ToString("pic_2");

		var parsedLocation = jsonObject.ToJSON("location");
		if(parsedLocation != null)
		{
			location.ReadFromJson(parsedLocation);
		}
	}
}

public class OkLocation
{
	private const string COUNTRY_KEY = "country";
	private const string CITY_KEY = "city";


	public string country;
	public string city;

	public void ReadFromJson(JsonObject.JSON jsonObject)
	{
		country = jsonObject.ToString(COUNTRY_KEY);
		city = jsonObject.ToString(CITY_KEY);
	}

}
