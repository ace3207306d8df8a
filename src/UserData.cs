/*
 * Holds the player's whole saved profile (lives, boosters, coins, social login, timers stored as
 * text, purchase flags and an array of seasons) and converts it to and from a JSON string. The
 * constructor sets first-run defaults and fills every Season slot, because ReadFormJson writes
 * into existing Season objects rather than creating them. ToJsonString builds one JSON object,
 * with each season serialized through Season.ToJsonObject. ReadFormJson parses the same set of
 * keys back, so the two methods must be kept in step whenever a field is added.
 */
using PlayerData;
using System;
using JsonObject;
using UnityEngine;
public class UserData
{
	public int Lives;
	public string Unlimited;
	public Season[] Seasons;
	public SocialNetworkType LastSocialType;
	public string LastSocialUserId;
	public string LiveTime;
	public int SingeBonus;
	public int LineBonus;
	public int Tornados;
	public int Hands;
	public int Coins;
	public int DayGift;
	public string VisitTime;
	public string SpecialActionTime;
	public bool FistActionPurchased;
	public bool GiftToken;
	public float TotalPurchased;
	public int ExtraMovesGift;
	public bool ApplicationFirstLaunch;
	public string MovesFromFriendsTime;
	public string CrossPromoTime;
	public bool CrossPromoToken;
	public string LastInActionTime;
	public int AmountBonusesUsed;
	
	
	/// <summary>
	/// Format for every time string kept here: a dot-separated date with a four-digit year and
	/// two-digit month and day, then a 24-hour time with seconds, so ten past two in the afternoon
	/// is written as 14:10:00.
	/// </summary>
	public const string TIME_PATTERN = "yyyy.MM.dd HH:mm:ss";
	
	private const string LIVES_KEY = "lives";
	private const string UNLIMITED_KEY = "unlimited";
	private const string SEASONS_KEY = "seasons";
	private const string LAST_LIVE_TIME_KEY = "live_time";
	private const string COINS_KEY = "coins";
	private const string LAST_SOCIAL_TYPE_KEY = "last_social_type";
	private const string LAST_SOCIAL_USER_ID_KEY = "last_social_user_id";
	private const string SINGLE_BONUS_KEY = "single_bonus";
	private const string LINE_BONUS_KEY = "line_bonus";
	private const string TORNADOS_KEY = "tornados";
	private const string HANDS_KEY = "hands";
	private const string VISIT_TIME_KEY = "visit_time";
	private const string DAY_GIFT_KEY = "day_gift";
	private const string GIFT_TOKEN_KEY = "gift_token";
	private const string EXTRA_MOVES_GIFT_KEY = "extra_moves_gift";
	private const string ACTION_TIME_KEY = "special_action_time";
	private const string FIRST_ACTION_PURCHASED_KEY = "frist_action_purchased";
	private const string TOTAL_PURCHASED_KEY = "total_purchased";
	private const string APPLICATION_FIRST_LAUNCH_KEY = "application_first_launch";
	private const string MOVES_FROM_FRIENDS_TIME_KEY = "moves_from_friends_time";
	private const string LAST_IN_ACTION_KEY = "last_in_action";
	private const string AMOUNT_BONUSES_USED_KEY = "amount_bonuses_used";
	private const string CROSSPROMO_TOKEN_KEY = "crosspromo_token";
	private const string CROSSPROMO_TIME_KEY = "crosspromo_time";
	private const string OPENED_GIFTS_BAGS_KEY = "opened_gifts_bags";
	
	public UserData()
	{
		// A fresh profile starts with full lives, one of each booster and the default coins;
		// ReadFormJson overwrites all of these from the save.
		Lives = Constants.MAX_LIVES;
		SingeBonus = 1;
		LineBonus = 1;
		Tornados = 1;
		Hands = 1;
		Unlimited = string.Empty;
		VisitTime = string.Empty;
		
		LastSocialType = SocialNetworkType.None;
		LastSocialUserId = string.Empty;
		
		// Timers start at the current local time, formatted as text with TIME_PATTERN.
		SpecialActionTime = DateTime.Now.ToString(TIME_PATTERN);
		ExtraMovesGift = 0;
		
		Seasons = new Season[Constants.MAX_SEASON_COUNT];
		
		LiveTime = DateTime.Now.ToString(TIME_PATTERN);
		Coins = Constants.DEFAULT_COINS;
		DayGift = 0;
		CrossPromoToken = false;
		CrossPromoTime = string.Empty;
		// Every season slot gets an object, so ReadFormJson and ToJsonString can call into each
		// one directly.
		for (int i = 0; i < Seasons.Length; i++)
		{
			Seasons[i] = new Season();
		}
		
		ApplicationFirstLaunch = true;
		MovesFromFriendsTime = string.Empty;
	}
	
	/// <summary>
	/// Parses the string once into a JSON object and assigns each field from its key. Seasons are
	/// written into the existing Season objects rather than replaced.
	/// </summary>
	public void ReadFormJson(string inputJson)
	{
		JSON jsonObject = new JSON(inputJson);
		
		Lives = jsonObject.ToInt(LIVES_KEY);
		LiveTime = jsonObject.ToString(LAST_LIVE_TIME_KEY);
		Coins = jsonObject.ToInt(COINS_KEY);
		Unlimited = jsonObject.ToString(UNLIMITED_KEY);
		VisitTime = jsonObject.ToString(VISIT_TIME_KEY);
		
		// The social type is stored as its integer value and cast back to the enum; ToJsonString
		// writes it with an int cast to match.
		LastSocialType = (SocialNetworkType)jsonObject.ToInt(LAST_SOCIAL_TYPE_KEY);
		LastSocialUserId = jsonObject.ToString(LAST_SOCIAL_USER_ID_KEY);
		
		SingeBonus = jsonObject.ToInt(SINGLE_BONUS_KEY);
		LineBonus = jsonObject.ToInt(LINE_BONUS_KEY);
		Tornados = jsonObject.ToInt(TORNADOS_KEY);
		Hands = jsonObject.ToInt(HANDS_KEY);
		DayGift = jsonObject.ToInt(DAY_GIFT_KEY);
		
		GiftToken = jsonObject.ToBoolean(GIFT_TOKEN_KEY);
		
		SpecialActionTime = jsonObject.ToString(ACTION_TIME_KEY);
		ExtraMovesGift = jsonObject.ToInt(EXTRA_MOVES_GIFT_KEY);
		
		FistActionPurchased = jsonObject.ToBoolean(FIRST_ACTION_PURCHASED_KEY);
		
		// The purchase total is stored as a float and read back with ToFloat.
		TotalPurchased = jsonObject.ToFloat(TOTAL_PURCHASED_KEY);
		
		AmountBonusesUsed = jsonObject.ToInt(AMOUNT_BONUSES_USED_KEY);
		
		// Season i of the stored array is read into Seasons[i]; slots past the stored count keep
		// their constructor state.
		var jsonSeasons = jsonObject.ToArray<JSON>(SEASONS_KEY);
		for (int i = 0; i < jsonSeasons.Length; i++)
		{
			Seasons[i].ReadFormJson(jsonSeasons[i]);
		}
		
		// Only this key and moves_from_friends_time are checked with ContainsKey, so saves without
		// them keep the constructor defaults of true and an empty string.
		if (jsonObject.fields.ContainsKey(APPLICATION_FIRST_LAUNCH_KEY))
		{
			ApplicationFirstLaunch = jsonObject.ToBoolean(APPLICATION_FIRST_LAUNCH_KEY);
		}
		if (jsonObject.fields.ContainsKey(MOVES_FROM_FRIENDS_TIME_KEY))
		{
			MovesFromFriendsTime = jsonObject.ToString(MOVES_FROM_FRIENDS_TIME_KEY);
		}
		
		LastInActionTime = jsonObject.ToString(LAST_IN_ACTION_KEY);
		
		CrossPromoToken = jsonObject.ToBoolean(CROSSPROMO_TOKEN_KEY);
		CrossPromoTime = jsonObject.ToString(CROSSPROMO_TIME_KEY);
	}
	
	/// <summary>
	/// Builds the seasons array first, then adds each field under its key and returns the
	/// serialized text in the form that ReadFormJson accepts.
	/// </summary>
	public string ToJsonString()
	{
		JSON result = new JSON();
		
		JSON[] jsonSeasons = new JSON[Seasons.Length];
		for (int i = 0; i < Seasons.Length; i++)
		{
			jsonSeasons[i] = Seasons[i].ToJsonObject();
		}
		
		result.fields.Add(LIVES_KEY, Lives);
		result.fields.Add(SEASONS_KEY, jsonSeasons);
		result.fields.Add(LAST_LIVE_TIME_KEY, LiveTime);
		result.fields.Add(COINS_KEY, Coins);
		result.fields.Add(UNLIMITED_KEY, Unlimited);
		result.fields.Add(LAST_SOCIAL_TYPE_KEY, (int)LastSocialType);
		result.fields.Add(LAST_SOCIAL_USER_ID_KEY, LastSocialUserId);
		
		result.fields.Add(SINGLE_BONUS_KEY, SingeBonus);
		result.fields.Add(LINE_BONUS_KEY, LineBonus);
		result.fields.Add(TORNADOS_KEY, Tornados);
		result.fields.Add(HANDS_KEY, Hands);
		result.fields.Add(VISIT_TIME_KEY, VisitTime);
		result.fields.Add(DAY_GIFT_KEY, DayGift);
		result.fields.Add(GIFT_TOKEN_KEY, GiftToken);
		result.fields.Add(EXTRA_MOVES_GIFT_KEY, ExtraMovesGift);
		result.fields.Add(ACTION_TIME_KEY, SpecialActionTime);
		result.fields.Add(FIRST_ACTION_PURCHASED_KEY, FistActionPurchased);
		result.fields.Add(TOTAL_PURCHASED_KEY, TotalPurchased);
		
		result.fields.Add(APPLICATION_FIRST_LAUNCH_KEY, ApplicationFirstLaunch);
		
		result.fields.Add(MOVES_FROM_FRIENDS_TIME_KEY, MovesFromFriendsTime);
		
		result.fields.Add(LAST_IN_ACTION_KEY, LastInActionTime);
		
		result.fields.Add(AMOUNT_BONUSES_USED_KEY, AmountBonusesUsed);
		
		result.fields.Add(CROSSPROMO_TOKEN_KEY, CrossPromoToken);
		result.fields.Add(CROSSPROMO_TIME_KEY, CrossPromoTime);
		
		return result.serialized;
	}
}
