/*
 * Builds one analytics record as a flat set of public fields, filled partly by the constructor
 * from the player's current state and partly by the code that creates it, then flattens it under
 * fixed snake_case keys. ToDictionary is the single mapping from fields to keys, and ToJsonString
 * and ToStringDictionary both go through it, so a new field reaches either output only once it is
 * added there. The outputs read field values at call time, so a field changed after construction
 * shows its latest value, while the balances the constructor took stay as they were captured.
 */
using System.Collections.Generic;
using JsonObject;

public class AnalyticsEvent : IAnalycicsObject
{
	/// <summary>
	/// Wire names, one per field. Each must stay distinct, because ToDictionary adds them with
	/// Dictionary.Add, which throws on a repeated key.
	/// </summary>
	private const string EVENT_ID_KEY = "event_id";
	private const string EVENT_TIME_KEY = "event_time";
	private const string EVENT_NAME_KEY = "event";
	private const string EVENT_CATEGORY_KEY = "event_category";
	private const string EVENT_LABEL_KEY = "event_label";
	private const string EVENT_VALUE_KEY = "event_value";
	private const string EVENT_COUNT_KEY = "event_count";
	private const string COIN_OPERATIONS_KEY = "coin_operations";
	private const string ITEM_OPERATIONS_KEY = "item_operations";
	private const string VALUE2_KEY = "value2";
	private const string VALUE3_KEY = "value3";
	private const string VALUE4_KEY = "value4";
	private const string VALUE5_KEY = "value5";
	private const string VALUE6_KEY = "value6";

	private const string SCREEN_KEY = "screen";
	private const string SCREEN_RESOLUTION_KEY = "screen_resolution";

	private const string BALANCE_COIN_KEY = "balance_coin";
	private const string BALANCE_ITEM_KEY = "balance_item";
	private const string BALANCE_ATTEMPTS_KEY = "balance_attempts";
	private const string LOCATION_STAR_TOTAL_KEY = "location_star_total";

	private const string LEVEL_KEY = "level";
	private const string LEVEL_LABEL_KEY = "level_label";
	private const string MAX_LEVEL_KEY = "max_level";
	private const string GAME_COUNT_KEY = "game_count";

	private const string APP_VERSION_KEY = "app_version";
	private const string ENVIRONMENT_KEY = "environment";
	private const string IDFV_GADID_KEY = "idfv_gadid";
	private const string ANDROID_ID_KEY = "android_id";
	private const string DEVICE_LANGUAGE_KEY = "device_language";
	private const string DEVICE_MANUFACTURER_KEY = "device_manufacturer";
	private const string DEVICE_MODEL_KEY = "device_model";
	private const string UID_KEY = "uid";
	
	private const string USER_AGE_APP_KEY = "user_age_app";
	private const string USER_GENDER_APP_KEY = "user_gender_app";
	private const string USER_COUNTRY_APP_KEY = "user_country_app";
	private const string USER_CITY_APP_KEY = "user_city_app";
	private const string USER_FRIENDS_TOTAL_KEY = "user_friends_total";
	private const string USER_FRIENDS_APP_KEY = "user_friends_app";
	private const string USER_FRIENDS_INVITABLE_KEY = "user_friends_invitable";

	private const string INSTALL_TIME_KEY = "install_time";
	private const string APP_ID_KEY = "app_id";
	private const string OS_NAME_KEY = "os_name";
	private const string OS_VERSION_KEY = "os_version";

    /// <summary>
    /// Fields the constructor leaves alone stay null or 0 unless the creator sets them, and they
    /// are still written out under their keys.
    /// </summary>
    public string event_id;
	public string event_time;
	public string event_name;
	public string event_category;
	public string event_label;
	public int event_value;
	public int event_count;

	public int coin_operations;
	public int item_operations;
	public int value2;
	public int value3;
	public int value4;
	public int value5;
	public int value6;

	public string screen;

	public int balance_coin;
	public int balance_item;
	public int balance_attempts;
	public int location_star_total;

	public int level;
	public string level_label;
	public int max_level;
	public int game_count;

	public string app_id;
	public string app_version;
	public string environment;
	public string idfv_gadid;
	public string android_id;
	public string device_language;
	public string device_manufacturer;
	public string device_model;
	public string screen_resolution;

	public string os_name;
	public string os_version;
	public string install_time;

	public string uid;

	public int user_age_app;
	public string user_gender_app;
	public string user_country_app;
	public string user_city_app;
	public int user_friends_total;
	public int user_friends_app;
	public int user_friends_invitable;

	/// <summary>
	/// Takes a snapshot of balances and progress from UserDataHolder and AppController when the
	/// event is built, so an event created before a purchase or level change carries the old
	/// numbers.
	/// </summary>
	public AnalyticsEvent()
	{
		balance_coin = UserDataHolder.GetCoins ();
		// The item balance is the sum of the Line, Single, Mixer and Replacer bonus counts; bonus
		// types not named here are not counted.
		balance_item = UserDataHolder.GetBonus (BonusTypes.Line) + UserDataHolder.GetBonus (BonusTypes.Single) + UserDataHolder.GetBonus(BonusTypes.Mixer) + UserDataHolder.GetBonus(BonusTypes.Replacer);

		balance_attempts = UserDataHolder.GetLives ();

		event_label = string.Empty;

		level = AppController.GetInstance ().currentLevel;
		// A negative currentLevel is reported as 0 rather than passed through.
		if (level < 0)
		{
			level = 0;
		}
		// Every new event starts with this fixed label; a creator that needs another value must
		// overwrite it.
		level_label = "z";

		OpenedLevelData openedLevel = UserDataHolder.GetOpenedLevel();
		if (openedLevel != null)
		{
			// Example: OpenedSeason 2 and OpenedLevel 5 give 2 * 20 + 5 + 1 = 46 with
			// MAX_LEVEL_IN_SEASON at 20. With no opened-level data, max_level stays 0.
			max_level = openedLevel.OpenedSeason * Constants.MAX_LEVEL_IN_SEASON + openedLevel.OpenedLevel + 1;
		}
	}

	//------------------------------

	public string ToJsonString()
	{
		// Serializes by handing the key/value dictionary to the JsonObject JSON type as its
		// fields.
		JSON jsonObj = new JSON(){ fields = ToDictionary() };

		return jsonObj.serialized;
	}

	//------------------------------

	public Dictionary<string, string> ToStringDictionary()
	{
		Dictionary<string, string> result = new Dictionary<string, string>();
		Dictionary<string, object> sourceDic = ToDictionary();

		foreach (KeyValuePair<string,object> pair in sourceDic)
		{
			// Convert.ToString turns null strings into empty strings and formats the ints with the
			// current culture.
			result.Add(pair.Key, System.Convert.ToString(pair.Value));
		}

		return result;
	}

	//------------------------------

	public Dictionary<string, object> ToDictionary()
	{
		// A new dictionary is built on each call, so a caller may change the result without
		// affecting this event or later calls.
		Dictionary<string, object> dic = new Dictionary<string, object>();

		dic.Add(EVENT_ID_KEY, event_id);
		dic.Add(EVENT_TIME_KEY, event_time);
		dic.Add(EVENT_NAME_KEY, event_name);
		dic.Add(EVENT_CATEGORY_KEY, event_category);
		dic.Add(EVENT_LABEL_KEY, event_label);
		dic.Add(EVENT_VALUE_KEY, event_value);
		dic.Add(EVENT_COUNT_KEY, event_count);

		dic.Add(COIN_OPERATIONS_KEY, coin_operations);
		dic.Add(ITEM_OPERATIONS_KEY, item_operations);
		dic.Add(VALUE2_KEY, value2);
		dic.Add(VALUE3_KEY, value3);
		dic.Add(VALUE4_KEY, value4);
		dic.Add(VALUE5_KEY, value5);
		dic.Add(VALUE6_KEY, value6);

		dic.Add(SCREEN_KEY, screen);

		dic.Add(BALANCE_COIN_KEY, balance_coin);
		dic.Add(BALANCE_ITEM_KEY, balance_item);
		dic.Add(BALANCE_ATTEMPTS_KEY, balance_attempts);
		dic.Add(LOCATION_STAR_TOTAL_KEY, location_star_total);

		dic.Add(LEVEL_KEY, level);
		dic.Add(LEVEL_LABEL_KEY, level_label);
		dic.Add(MAX_LEVEL_KEY, max_level);
		dic.Add(GAME_COUNT_KEY, game_count);

		dic.Add(APP_ID_KEY, app_id);
		dic.Add(APP_VERSION_KEY, app_version);
		dic.Add(ENVIRONMENT_KEY, environment);
		dic.Add(IDFV_GADID_KEY, idfv_gadid);
		dic.Add(ANDROID_ID_KEY, android_id);
		dic.Add(DEVICE_LANGUAGE_KEY, device_language);
		dic.Add(DEVICE_MANUFACTURER_KEY, device_manufacturer);
		dic.Add(DEVICE_MODEL_KEY, device_model);
		dic.Add(SCREEN_RESOLUTION_KEY, screen_resolution);

		dic.Add(INSTALL_TIME_KEY, install_time);
		dic.Add(OS_NAME_KEY, os_name);
		dic.Add(OS_VERSION_KEY, os_version);

		dic.Add(UID_KEY, uid);
		
		dic.Add(USER_AGE_APP_KEY, user_age_app);
		dic.Add(USER_GENDER_APP_KEY, user_gender_app);
		dic.Add(USER_COUNTRY_APP_KEY, user_country_app);
		dic.Add(USER_CITY_APP_KEY, user_city_app);
		dic.Add(USER_FRIENDS_TOTAL_KEY, user_friends_total);
		dic.Add(USER_FRIENDS_APP_KEY, user_friends_app);
		dic.Add(USER_FRIENDS_INVITABLE_KEY, user_friends_invitable);


		return dic;
	}

}
