/*
 * Holds game-wide tuning values in one static class: board and scoring numbers, prices and bundle
 * sizes, timers, daily reward tables, store and social links, and feature thresholds. Most entries
 * are const, which C# copies into each calling assembly at compile time, so changing one means
 * rebuilding the code that reads it. The card list and the two arrays are static readonly instead,
 * created once when the class is first used. Other code reads these by name; AnalyticsEvent, for
 * instance, multiplies the season number by MAX_LEVEL_IN_SEASON.
 */
using System;
using System.Collections.Generic;

public class Constants
{
    public const int CELL_SIZE = 70;
    public const int ITEM_SPEED = 750;
    public const int FIELD_SIZE = 9;
    public const int LONG_COUNT = 4;
    public const int SUPER_LONG_COUNT = 5;

    public const int BOOT_POINTS = 5000;

    public const int FISH_POINTS = 100;
    public const int FISH_TARGET_POINTS = 500;

    public const int DOWN_POINTS = 5000;

    public const int PACKAGE_POINTS = 1000;

    public const int BOOSTER_WITH_MOVES = 1;

    /// <summary>
    /// The value 6 equals the number of names in COLOR_NAMES.
    /// </summary>
    public const int COLORS_COUNT = 6;


    public const int INFECTED_POINTS = 500;

    public const int LOCKED_POINTS = 0;

    public const int TILE_POINTS = 10;
    public const int TILE_TARGET_POINTS = 300;

    public const int LONG_POINTS = 100;
    public const int CROSS_POINTS = 200;
    public const int SUPER_LONG_POINTS = 500;

    /// <summary>
    /// static readonly fixes only the array reference; any code can still overwrite an element, and
    /// the change is then seen by every reader.
    /// </summary>
    public static readonly string[] COLOR_NAMES = { "blue" , "green", "orange", "purple", "red", "yellow" };
    
    public const int BONUS_PRICE_HOOP = 300;
    public const int BONUS_PRICE_DOLPHIN = 400;
    public const int BONUS_PRICE_TORNADO = 500;

    public const int MOVES_PRICE = 70;
    public const int MOVES_RESTORED = 5;
    public const int TIME_RESTORED = 10;

    public const int DRAGON_COMBOS = 10;
    public const int HELPER_STEPS = 3;

    public const int COINS_PER_FRIEND = 30;

    public const int MAX_LIVES = 5;
    /// <summary>
    /// AnalyticsEvent derives max_level as season * 20 + level + 1 from this value.
    /// </summary>
    public const int MAX_LEVEL_IN_SEASON = 20;
    public const int MAX_SEASON_COUNT = 5;
    public const int MAX_SEASONS_IN_PAGE = 10;
    public const int MAX_SEASON_GIFTS_BAGS_COUNT = 3;
    public const int MAX_BONUS_LEVEL_COUNT = 6;

    public const int MAX_BAGS = 3;
    public const int STARS_PER_BAG = 20;
    public const int BAG_BONUSES_COUNT = 1;

    public const int YETI_CLEAR_PRICE = 70;
    public const int RETURN_BIRD_PRICE = 70;

    public const int CONCHES_TO_BOUNS = 20;
    public const int DEFAULT_COINS = 250;

    /// <summary>
    /// 1440 minutes is 24 hours and 2880 minutes is 48 hours.
    /// </summary>
    public const int GIFT_MIN_MINUTES = 1440;
    public const int GIFT_MAX_MINUTES = 2880;
    /// <summary>
    /// Seven, the same count as the entries in EVERYDAY_GIFTS.
    /// </summary>
    public const int   GIFT_DAYS = 7;

    public const int SEASON_PRICE = 90;

    /// <summary>
    /// 4320 minutes is 72 hours.
    /// </summary>
    public const int ACTION_TIME_MINUTES = 4320;
    public const int ACTION_TIME_MINUTES_MAX = 1580;

    public const int ACTION_VIP_MONEY = 20;

    public const int AUTH_REWARD = 300;

    /// <summary>
    /// Written as products so the size reads off directly: 30 * 60 = 1800 seconds (30 minutes), 24
    /// * 3600 = 86400 seconds (one day) and 3 * 24 * 3600 = 259200 seconds (three days).
    /// </summary>
    public const int LIVE_RESTORE_TIME = 30 * 60;
    public const int PAYWALL_ATTEMPT_RESTORE_TIME = 24 * 3600;
    public const int UNLIMITED_TIME = 3 * 24 * 3600;

    public const int COINS_1 = 100;
    public const int COINS_2 = 500;
    public const int COINS_3 = 1000;
    public const int COINS_4 = 1500;

    public const int ACTION_1_COINS = 50;
    public const int ACTION_2_COINS = 1000;
    public const int ACTION_3_COINS = 2000;

    public const int ACTION_3_SPLIT_1 = 1000;
    public const int ACTION_3_SPLIT_2 = 1000;

    public const int OFFER_1_COINS = 200;
    public const int OFFER_1_BOOSTERS = 1;
    public const int OFFER_2_COINS = 500;
    public const int OFFER_3_COINS = 2000;
    public const float OFFER_3_LIMIT = 39.99f;

    public const int LIVES_PRICE = 80;

    public const int PACKAGE_1 = 190;
    public const int PACKAGE_1_SIZE = 3;
    public const int PACKAGE_2 = 490;
    public const int PACKAGE_2_DISCOUNT = 570;
    public const int PACKAGE_2_SIZE = 9;
    public const int PACKAGE_3 = 290;
    public const int PACKAGE_3_SIZE = 3;
    public const int PACKAGE_4 = 740;
    public const int PACKAGE_4_DISCOUNT = 870;
    public const int PACKAGE_4_SIZE = 9;
    public const int PACKAGE_5 = 90;
    public const int PACKAGE_5_SIZE = 3;
    public const int PACKAGE_6 = 230;
    public const int PACKAGE_6_DISCOUNT = 270;
    public const int PACKAGE_6_SIZE = 9;
    public const int PACKAGE_7 = 400;
    public const int PACKAGE_7_SIZE = 3;
    public const int PACKAGE_8 = 2000;
    public const int PACKAGE_8_DISCOUNT = 2500;
    public const int PACKAGE_8_SIZE = 9;

    public const int DUMMY2_SCORE = 6000;

    /// <summary>
    /// Entries are listed in this order, not sorted by CardId, and each SpriteName embeds the same
    /// number as its CardId. Only the field is readonly; the list itself can still have items added
    /// or removed at runtime.
    /// </summary>
    public static readonly List<PostCardInfo> CARDS = new List<PostCardInfo>
    {
        new PostCardInfo { CardId = 5, Price = 0, SpriteName = "postcard (5)"},
    	new PostCardInfo { CardId = 8, Price = 30, SpriteName = "postcard (8)" },
    	new PostCardInfo { CardId = 3, Price = 0, SpriteName = "postcard (3)" },
    	new PostCardInfo { CardId = 2, Price = 30, SpriteName = "postcard (2)" },
    	new PostCardInfo { CardId = 6, Price = 60, SpriteName = "postcard (6)" },
    	new PostCardInfo { CardId = 7, Price = 90, SpriteName = "postcard (7)" },
    	new PostCardInfo { CardId = 4, Price = 60, SpriteName = "postcard (4)" },
    	new PostCardInfo { CardId = 1, Price = 90, SpriteName = "postcard (1)" },
    };

    //	Field
    public const int DEFAULT_FIELD_SIZE = 9;

    /// <summary>
    /// A single const for the quest reward, copied into every reader at compile time like the
    /// others.
    /// </summary>
    public const int QUEST_COINS = 500;

    /// <summary>
    /// 1440 minutes is 24 hours.
    /// </summary>
    public const int REQUEST_MINUTES = 1440;
    public const int MAX_REQUESTS = 20;
    public const int REQUEST_COINS = 10;

    //	Tutorials
    public const int TUTORIAL_HOOP = 5;
    public const int TUTORIAL_DOLPHIN = 8;
    public const int TUTORIAL_TORNADO = 12;

    public const int LEVEL_SPECIAL_OFFER = 38;

    /// <summary>
    /// Entries that set only Count leave Type at the default, zero value of RewardTypes. Only the
    /// array reference is fixed, so elements can still be replaced at runtime.
    /// </summary>
    public static readonly EverydayGiftData[] EVERYDAY_GIFTS = {
        new EverydayGiftData {Count = 5 },
        new EverydayGiftData { Type = RewardTypes.Moves, Count = 3 },
        new EverydayGiftData { Type = RewardTypes.BonusTornado, Count = 1 },
        new EverydayGiftData {Count = 10 },
        new EverydayGiftData { Type = RewardTypes.BonusTail, Count = 1 },
        new EverydayGiftData { Type = RewardTypes.BonusMagicWand, Count = 1 },
        new EverydayGiftData {Count = 30 },
    };

    //	Other
    public const string APP_LINK_FB        = "https://apps.facebook.com/merryxmasgame";
    /// <summary>
    /// These are fixed string constants; other code reads them by name to open a store page or an
    /// app page.
    /// </summary>
    public const string APP_LINK_VK        = "http://vk.com/app4587851";
    public const string APP_LINK_OK        = "http://ok.ru/game/goodies";
    public const string RATE_URL           = "market://details?id=com.mitaro.merrychristmas";
    public const string RATE_URL_IOS       = "itms-apps://itunes.apple.com/app/id1052222139";

    public const int FACT_PLAY_COUNTS = 5;

    //	Features
    public const string EngCollectionName = "Eng";
    public const string RusCollectionName = "Ru";

    public const float LEVEL_TASKS_WINDOW_TIME_DELAY = 3f;

    public const float REWARD_WINDOW_TIME_DELAY = 3f;

    public const int COINS_FROM_FRIEND = 10;
    public const int MAX_SOUND_TONE = 6;

    public const int MESSAGE_LIVE_TIME = 48;

    //	Field
    public const int INFECTED_STEPS = 2;

    /// <summary>
    /// A plain count of 3 read by name like the other integer settings.
    /// </summary>
    public const int LEVEL_TOP_COUNT = 3;

    public const int AD_REWARD = 10;

    public const float MAP_INACTION_TIME = 60f;

    /// <summary>
    /// 60 * 60 * 24 = 86400, folded into a single constant at compile time.
    /// </summary>
    public const float MAP_INACTION_DELAY_TIME = 60f * 60f * 24f;

    public const int CROSSPROMO_MIN_LEVEL = 5;
    /// <summary>
    /// 1440 minutes is 24 hours; this pairs with the level threshold above it.
    /// </summary>
    public const int CROSSPROMO_MIN_MINUTES = 1440;
}
