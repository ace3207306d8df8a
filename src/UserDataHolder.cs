/*
 * Keeps the player's saved progress and wallet in one static UserData record, loaded through
 * PlayerPrefsSaver, and offers queries and changes for levels, seasons, coins, boosters, lives and
 * timed offers. Most changing methods write the record back at once through WriteUserData and
 * raise OnCoinsChanged or OnBoostersChanged so listeners can refresh. LoadUserData must run before
 * nearly everything else, because most members use _userData without a null check. Only GetLives,
 * GetCoins, GetBonus, GetOpenedLevel, GetTotalStars and IsShowInActionWindow guard against it.
 * Time-based state (life regeneration, unlimited lives, the daily gift, offers, cross-promo) is
 * recomputed from stored timestamp strings against DateTime.Now at load, after unpause and when a
 * battle starts. The sync methods merge remote progress by keeping the larger value, and build
 * outgoing messages from non-empty levels only.
 */
using System;
using UnityEngine;

public class UserDataHolder {
    /// <summary>
    /// Raised by FireOnCoinsChangedEvent after a balance change. Handlers get no arguments and read
    /// the new balance through GetCoins.
    /// </summary>
    public static event Action OnCoinsChanged;
    public static event Action OnBoostersChanged;

    /// <summary>
    /// The single in-memory copy of saved progress, null until LoadUserData. Methods that don't
    /// guard against null throw if called before loading.
    /// </summary>
    private static UserData _userData;
    public static UserOptions Options;

    /// <summary>
    /// Seconds counted toward the next life. CalculateLives sets it, IncreaseTimer adds one per
    /// call, and it sits at LIVE_RESTORE_TIME while lives are full.
    /// </summary>
    private static float _timer;
    /// <summary>
    /// Copied from Lives in StartBattle and raised by regeneration in CalculateLives, capped at
    /// MAX_LIVES. It is never stored in the saved record.
    /// </summary>
    private static int _fakeLives;
    /// <summary>
    /// Seconds since the unlimited-lives timestamp, set only while that timestamp is inside its
    /// three-day window.
    /// </summary>
    private static int _unlimitedTime;
    private static bool _isUnlimitedEnabled;

    /// <summary>
    /// Start at -1, meaning nothing set yet. No member of this class changes or reads them.
    /// </summary>
    public static int PreviousSeason = -1;
	public static int LastPlayedSeason = -1;
    public static Vector3 PreviousMapPosition = new Vector3();
    /// <summary>
    /// Offer flags computed by CalcualteTimeAction and exposed through GetFirstAction,
    /// GetSecondAction and GetVipAction.
    /// </summary>
    private static bool _firstAction;
    private static bool _secondAction;
    private static bool _vipAction;

    public static bool GetUnlimitedState() {
        return _isUnlimitedEnabled;
    }

    public static int GetUnlimitedTime() {
        return _unlimitedTime;
    }

    public static int GetLives() {
        if (_userData != null)
            return _userData.Lives;

        return 0;
    }

    public static int GetFakeLives() {
        return _fakeLives;
    }

    /// <summary>
    /// Walks the seasons in order and stops at the first season whose paywall is not won, reporting
    /// that season. If every paywall is won, it reports the last season. Example: season 0's
    /// paywall is won, season 1 has scored levels 0 to 4 and its paywall is not won, so the result
    /// is season 1, level 5. Returns null when nothing is loaded. Returns 0/0 when Seasons is
    /// empty.
    /// </summary>
    public static OpenedLevelData GetOpenedLevel() {
        if (_userData == null || _userData.Seasons == null) return null;

        int level = 0;
        int season = 0;

        var result = new OpenedLevelData();

        for (int j = 0; j < _userData.Seasons.Length; j++) {
            level = 0;
            // level becomes one past the highest-index level with a positive score, so gaps don't
            // lower it. Scores on levels 0 and 7 only give 8.
            for (int i = 0; i < _userData.Seasons[j].Levels.Length; i++) {

                if (_userData.Seasons[j].Levels[i].Score > 0) {
                    level = i + 1;
                }
            }

            season = j;

            // A season with an unwon paywall is the furthest reachable one, so the loop stops with
            // season and level already set for it.
            if (!_userData.Seasons[j].PaywallLevel.Win)
                break;
        }

        result.OpenedLevel = level;
        result.OpenedSeason = season;
        return result;
    }

    /// <summary>
    /// Integer division: numbers 0 to MAX_LEVEL_IN_SEASON−1 map to season 0, the next block to
    /// season 1, and so on.
    /// </summary>
    public static int GetSeasonNumberFromLevel(int levelNumber) {
        return levelNumber / Constants.MAX_LEVEL_IN_SEASON;
    }

    /// <summary>
    /// A season counts as open once its paywall level was won. The index is not bounds-checked.
    /// </summary>
    public static bool IsSeasonOpened(int season) {
        return _userData.Seasons[season].PaywallLevel.Win;
    }

    /// <summary>
    /// Returns true when no attempt date is stored, when the stored date can't be parsed, or when
    /// more than 86400 seconds (one day) have passed since the last paywall attempt. Otherwise it
    /// returns false. Example: an attempt 3600 s ago sets timer to 3600 and returns false. Exactly
    /// 86400 s still returns false.
    /// </summary>
    public static bool IsPaywallAttemptAvaliable(int season, ref int timer) {
        var attemptDate = _userData.Seasons[season].PaywallLevel.AttemptDate;
        if (!string.IsNullOrEmpty(attemptDate)) {

            DateTime dateTime;
            if (DateTime.TryParse(attemptDate, out dateTime)) {
                var t = DateTime.Now - dateTime;

                int t2 = (int)t.TotalSeconds;
                if (t2 >= 0) {
                    timer = t2;
                    // timer is written only on this branch and the reset branch below. On both
                    // early-true paths the caller's value is left as it was.
                    if (timer > 24 * 60 * 60) {
                        return true;
                    } else {
                        return false;
                    }
                } else {
                    // A stored date in the future is restamped to now, restarting the one-day
                    // wait. The change stays in memory until the next WriteUserData.
                    _userData.Seasons[season].PaywallLevel.AttemptDate = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
                    timer = 0;
                    return false;
                }
            } else {
                return true;
            }
        }

        return true;
    }

    /// <summary>
    /// Yields only 0 or 1: one when the level has a positive score.
    /// </summary>
    public static int GetConchesForLevel(int season, int level) {
        int conches = 0;

        if (_userData.Seasons[season].Levels[level].Score > 0) {
            conches++;
        }

        return conches;
    }

    public static int GetStarsForLevel(int season, int level) {
        return _userData.Seasons[season].Levels[level].Stars;
    }

    /// <summary>
    /// An out-of-range season gives 0 instead of throwing. The sum covers every level of that
    /// season.
    /// </summary>
    public static int GetStarsForSeason(int season) {
        if (season < 0 || season >= _userData.Seasons.Length)
            return 0;

        int count = 0;
        for (int i = 0; i < _userData.Seasons[season].Levels.Length; i++) {
            count += _userData.Seasons[season].Levels[i].Stars;
        }

        return count;
    }

    /// <summary>
    /// Sums stars over all seasons and levels. Returns 0 when nothing is loaded.
    /// </summary>
    public static int GetTotalStars() {
        if (_userData == null || _userData.Seasons == null) return 0;
        var result = 0;

        for (int j = 0; j < _userData.Seasons.Length; j++) {
            for (int i = 0; i < _userData.Seasons[j].Levels.Length; i++) {
                result += _userData.Seasons[j].Levels[i].Stars;
            }
        }

        return result;
    }

    /// <summary>
    /// Decided from NormalAttempts alone, whatever type is passed. StartBattle increments that
    /// count.
    /// </summary>
    public static bool IsLevelPlayedBefore(int season, int level, LevelType type) {
        return _userData.Seasons[season].Levels[level].NormalAttempts > 0;
    }

    /// <summary>
    /// Gives the number of the attempt about to be played. For normal levels it is NormalAttempts +
    /// 1, so a first play reports 1. Paywall and other types always report 1.
    /// </summary>
    public static int GetLevelAttempt(int season, int level, LevelType type) {
        switch (type) {
        case LevelType.Normal:
            return _userData.Seasons[season].Levels[level].NormalAttempts + 1;

        case LevelType.PayWall:
            return 1;

        default:
            return 1;
        }
    }

    public static bool IsLevelPassed(int season, int level) {
        return _userData.Seasons[season].Levels[level].Score > 0;
    }

    public static int GetScoreForLevel(int season, int level) {
        return _userData.Seasons[season].Levels[level].Score;
    }

    /// <summary>
    /// Returns false for every season and level.
    /// </summary>
    public static bool GetChestState(int season, int level) {
        return false;
    }

    /// <summary>
    /// Level 0 gives 20 and level 4 gives 100.
    /// </summary>
    public static int GetConchesForBonusLevel(int level) {
        return (level + 1) * 20;
    }

    public static int GetCoins() {
        if (_userData != null)
            return _userData.Coins;

        return 0;
    }

    /// <summary>
    /// Maps each booster type to its stored counter: Line to LineBonus, Single to SingeBonus, Mixer
    /// to Tornados, Replacer to Hands. The same mapping is repeated in UseBonus, BuyBonusPackage,
    /// AddRandomBonus, BuyMoves and CheckBonus, so a new type needs every copy updated.
    /// </summary>
    public static int GetBonus(BonusTypes type) {
        if (_userData != null) {
            switch (type) {
            case BonusTypes.Line:
                return _userData.LineBonus;

            case BonusTypes.Single:
                return _userData.SingeBonus;

            case BonusTypes.Mixer:
                return _userData.Tornados;

            case BonusTypes.Replacer:
                return _userData.Hands;

            default:
                return 0;
            }
        }

        return 0;
    }

    /// <summary>
    /// Subtracts the price as it is. CheckCoins(GetBonusPrice(type)) is the separate test of
    /// whether the balance covers it.
    /// </summary>
    public static void UseBonusWithCoins(BonusTypes type) {
        var price = GetBonusPrice(type);
        _userData.Coins -= price;

        WriteUserData();
        FireOnCoinsChangedEvent();
    }

    /// <summary>
    /// Replacer and any other type fall to the default and return 0.
    /// </summary>
    public static int GetBonusPrice(BonusTypes type) {
        switch (type) {
        case BonusTypes.Single:
            return 300;

        case BonusTypes.Line:
            return 400;

        case BonusTypes.Mixer:
            return 500;

        default:
            return 0;
        }
    }

    /// <summary>
    /// Decrements only a positive counter, so a counter never goes below zero here. This method
    /// raises the booster event before writing.
    /// </summary>
    public static void UseBonus(BonusTypes type) {
        switch (type) {
        case BonusTypes.Line:
            if (_userData.LineBonus > 0) _userData.LineBonus--;
            break;

        case BonusTypes.Single:
            if (_userData.SingeBonus > 0) _userData.SingeBonus--;
            break;

        case BonusTypes.Mixer:
            if (_userData.Tornados > 0) _userData.Tornados--;
            break;

        case BonusTypes.Replacer:
            if (_userData.Hands > 0) _userData.Hands--;
            break;
        }

        FireOnBoosterChangedEvent();
        WriteUserData();
    }

    /// <summary>
    /// The switch picks price, count and booster type per package. The default covers Package8 and
    /// any other value with 2000 coins for 9 Replacer boosters. These prices must stay equal to the
    /// figures in GetBonusPackagePrice and GetBonusTransactionPrice.
    /// </summary>
    public static PackagePurchased BuyBonusPackage(BonusPackageType type) {
        var package = new PackagePurchased();

        BonusTypes bonusType = BonusTypes.Line;

        switch (type) {
        case BonusPackageType.Package1:
            package.Price = 190;
            package.Count = 3;
            bonusType = BonusTypes.Single;
            break;

        case BonusPackageType.Package2:
            package.Price = 490;
            package.Count = 9;
            bonusType = BonusTypes.Single;
            break;

        case BonusPackageType.Package3:
            package.Price = 290;
            package.Count = 3;
            bonusType = BonusTypes.Line;
            break;

        case BonusPackageType.Package4:
            package.Price = 740;
            package.Count = 9;
            bonusType = BonusTypes.Line;
            break;

        case BonusPackageType.Package5:
            package.Price = 90;
            package.Count = 3;
            bonusType = BonusTypes.Mixer;
            break;

        case BonusPackageType.Package6:
            package.Price = 230;
            package.Count = 9;
            bonusType = BonusTypes.Mixer;
            break;

        case BonusPackageType.Package7:
            package.Price = 400;
            package.Count = 3;
            bonusType = BonusTypes.Replacer;
            break;

        default:
            package.Price = 2000;
            package.Count = 9;
            bonusType = BonusTypes.Replacer;
            break;
        }

        // Credits the package count to the counter matching the chosen booster type.
        switch (bonusType) {
        case BonusTypes.Line:
            _userData.LineBonus += package.Count;
            break;

        case BonusTypes.Single:
            _userData.SingeBonus += package.Count;
            break;

        case BonusTypes.Mixer:
            _userData.Tornados += package.Count;
            break;

        case BonusTypes.Replacer:
            _userData.Hands += package.Count;
            break;
        }

        package.BonusType = bonusType;
        // Example: Package2 takes 490 coins and adds 9 to SingeBonus. The balance is not checked
        // before subtracting.
        _userData.Coins -= package.Price;

        FireOnCoinsChangedEvent();
        FireOnBoosterChangedEvent();
        WriteUserData();

        return package;
    }

    /// <summary>
    /// Unity's float Random.Range includes both ends, so the draw lies in [0, 0.9]. At most 0.3
    /// gives Single, at most 0.6 gives Line, and anything higher gives Mixer, each about a third of
    /// the range. Replacer is never returned.
    /// </summary>
    public static BonusTypes GetRandomBonus() {
        var bonus = UnityEngine.Random.Range(0f, 0.9f);

        if (bonus <= 0.3f) {
            return BonusTypes.Single;
        }

        if (bonus <= 0.6f) {
            return BonusTypes.Line;
        }

        return BonusTypes.Mixer;
    }

    /// <summary>
    /// Adds one of the randomly drawn booster, then raises the booster event and saves.
    /// </summary>
    public static BonusTypes AddRandomBonus() {
        var bonusType = GetRandomBonus();
        Debug.Log("Add random bonus: " + bonusType);

        switch (bonusType) {
        case BonusTypes.Single:
            _userData.SingeBonus++;
            break;

        case BonusTypes.Line:
            _userData.LineBonus++;
            break;

        case BonusTypes.Mixer:
            _userData.Tornados++;
            break;

        case BonusTypes.Replacer:
            _userData.Hands++;
            break;
        }

        FireOnBoosterChangedEvent();
        WriteUserData();

        return bonusType;
    }

    /// <summary>
    /// Marks the bag opened in memory only. It is persisted by the next WriteUserData.
    /// </summary>
    public static void ReportBagOpened(int season, int bagIndex) {
        _userData.Seasons[season].OpenedBags[bagIndex] = true;
    }

    /// <summary>
    /// The same price table as BuyBonusPackage, without changing any balance.
    /// </summary>
    public static int GetBonusPackagePrice(BonusPackageType type) {
        int price = 0;

        switch (type) {
        case BonusPackageType.Package1:
            price = 190;
            break;

        case BonusPackageType.Package2:
            price = 490;
            break;

        case BonusPackageType.Package3:
            price = 290;
            break;

        case BonusPackageType.Package4:
            price = 740;
            break;

        case BonusPackageType.Package5:
            price = 90;
            break;

        case BonusPackageType.Package6:
            price = 230;
            break;

        case BonusPackageType.Package7:
            price = 400;
            break;

        default:
            price = 2000;
            break;
        }

        return price;
    }

    /// <summary>
    /// The same figures again, keyed by TransactionItem instead of BonusPackageType.
    /// </summary>
    public static int GetBonusTransactionPrice(TransactionItem item) {
        int price = 0;

        switch (item) {
        case TransactionItem.Package1:
            price = 190;
            break;

        case TransactionItem.Package2:
            price = 490;
            break;

        case TransactionItem.Package3:
            price = 290;
            break;

        case TransactionItem.Package4:
            price = 740;
            break;

        case TransactionItem.Package5:
            price = 90;
            break;

        case TransactionItem.Package6:
            price = 230;
            break;

        case TransactionItem.Package7:
            price = 400;
            break;

        default:
            price = 2000;
            break;
        }

        return price;
    }

    /// <summary>
    /// Charges MOVES_PRICE and, if asked, adds one booster of the given type. The booster event
    /// fires only when a booster is added. The coins event fires after the write.
    /// </summary>
    public static void BuyMoves(bool addBooster, BonusTypes type) {
        _userData.Coins -= Constants.MOVES_PRICE;
        if (addBooster) {
            switch (type) {
            case BonusTypes.Line:
                _userData.LineBonus++;
                break;

            case BonusTypes.Single:
                _userData.SingeBonus++;
                break;

            case BonusTypes.Mixer:
                _userData.Tornados++;
                break;

            case BonusTypes.Replacer:
                _userData.Hands++;
                break;
            }

            FireOnBoosterChangedEvent();
        }

        WriteUserData();
        FireOnCoinsChangedEvent();
    }

    /// <summary>
    /// Charges RETURN_BIRD_PRICE, saves, then notifies coin listeners.
    /// </summary>
    public static void BuyBird() {
        _userData.Coins -= Constants.RETURN_BIRD_PRICE;

        WriteUserData();
        FireOnCoinsChangedEvent();
    }

    /// <summary>
    /// Fills lives to MAX_LIVES for LIVES_PRICE coins. The returned package reports Price 0 and
    /// Count MAX_LIVES, not the coins spent.
    /// </summary>
    public static PackagePurchased RestoreLives() {
        var package = new PackagePurchased();

        package.Price = 0;
        package.Count = Constants.MAX_LIVES;
        package.Lives = true;

        _userData.Lives = package.Count;
        _userData.Coins -= Constants.LIVES_PRICE;

        // CalculateLives resets _timer to LIVE_RESTORE_TIME for full lives and ends with
        // WriteUserData, which persists the coin change made above.
        CalculateLives();

        FireOnCoinsChangedEvent();

        return package;
    }

    /// <summary>
    /// Adds friend-sent lives up to the cap. Example: Lives 3 and count 4 with MAX_LIVES 5 gives 5.
    /// The analytics event still reports the full count sent.
    /// </summary>
    public static void RestoreLivesWithFriends(int count) {
        int lives = _userData.Lives + count;
        if (lives > Constants.MAX_LIVES)
            lives = Constants.MAX_LIVES;

        _userData.Lives = lives;
        CalculateLives();

        SendTakeLivesFromFriends(count);
    }

    /// <summary>
    /// Sends nothing while a paywall level is current. value2 holds the seconds left until the next
    /// life, LIVE_RESTORE_TIME minus _timer.
    /// </summary>
    static void SendTakeLivesFromFriends(int count) {
        var appController = AppController.GetInstance();

        if (appController.currentLevelVersion == LevelType.PayWall)
            return;

        var e = new AnalyticsEvent();
        e.event_id = "5.6";
        e.event_name = "restore attempt";
        e.event_category = "friend gift";
        e.event_label = "get " + count + " attempts";
        e.screen = "mailbox";
        e.event_value = count;

        var remaining = Constants.LIVE_RESTORE_TIME - GetTimer();
        e.value2 = (int)remaining;
        e.event_count = ViralController.GetViralActionId();
        appController.AnalyticsSender.SendEvent(e);
    }

    /// <summary>
    /// An exact balance counts as enough.
    /// </summary>
    public static bool CheckCoins(int price) {
        return _userData.Coins >= price;
    }

    public static bool CheckBonus(BonusTypes type) {
        switch (type) {
        case BonusTypes.Line:
            return _userData.LineBonus > 0;

        case BonusTypes.Single:
            return _userData.SingeBonus > 0;

        case BonusTypes.Mixer:
            return _userData.Tornados > 0;

        case BonusTypes.Replacer:
            return _userData.Hands > 0;

        default:
            return false;
        }
    }

    /// <summary>
    /// Recomputes time-based state in this order: daily gift, lives, offers, cross-promo.
    /// CalculateLives ends with a write, so the gift changes made before it are saved. The
    /// cross-promo changes made after it stay in memory until the next WriteUserData.
    /// </summary>
    public static void LoadUserData() {
        _userData = PlayerPrefsSaver.ReadUserData();

        CalculateEverydayGift();
        CalculateLives();
        CalcualteTimeAction();
        CalculateCrossPromo();
    }

    public static void WriteUserData() {
        PlayerPrefsSaver.WriteUserData(_userData);
    }

    /// <summary>
    /// On a normal win it keeps the best stars and score for the level, then recounts the season's
    /// stars to find bags now reachable. A win of any type adds one life below the cap and saves.
    /// On a paywall loss it stamps the attempt time without saving. A normal loss changes nothing.
    /// </summary>
    public static EndBattleResult EndBattle(LevelEndData data) {
        Debug.Log("end battle!");
        var result = new EndBattleResult();

        if (data.IsWin) {
            result.levelWinData = data;

            switch (data.Type) {

            case LevelType.Normal:
                // A stored score of 0 means the level had never been won, so this is its first
                // win.
                if (_userData.Seasons[data.Season].Levels[data.LevelNumber].Score == 0) {
                    result.IsFristWin = true;
                }

                // Index 19 is treated as the last level of a season.
                if (data.LevelNumber == 19) {
                    result.LastLevelInSeason = true;
                }

                if (data.Stars > _userData.Seasons[data.Season].Levels[data.LevelNumber].Stars) {
                    _userData.Seasons[data.Season].Levels[data.LevelNumber].Stars = data.Stars;
                }

                if (data.Points > _userData.Seasons[data.Season].Levels[data.LevelNumber].Score) {
                    _userData.Seasons[data.Season].Levels[data.LevelNumber].Score = data.Points;
                }

                int totalStars = 0;
                for (int i = 0; i < _userData.Seasons[data.Season].Levels.Length; i++) {
                    totalStars += _userData.Seasons[data.Season].Levels[i].Stars;
                }

                // Checks every unopened bag against its threshold of (index+1)×STARS_PER_BAG.
                // BagOpened ends as the highest qualifying index. Example: totalStars equal to
                // 2×STARS_PER_BAG with bags 0 and 1 unopened gives 1. The bag is not marked here;
                // ReportBagOpened does that.
                for (int i = 0; i < _userData.Seasons[data.Season].OpenedBags.Length; i++) {
                    if (!_userData.Seasons[data.Season].OpenedBags[i]) {
                        var needStars = (i + 1) * Constants.STARS_PER_BAG;
                        if (totalStars >= needStars) {
                            result.BagOpened = i;
                        }
                    }
                }

                _userData.Seasons[data.Season].Levels[data.LevelNumber].Win++;
                break;

            case LevelType.PayWall:
                _userData.Seasons[data.Season].PaywallLevel.Win = true;
                break;
            }

            if (_userData.Lives < Constants.MAX_LIVES)
                _userData.Lives++;

            WriteUserData();
        } else {
            if (data.Type == LevelType.PayWall) {
                _userData.Seasons[data.Season].PaywallLevel.AttemptDate = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
            }
        }

        // The coins event fires only when a bag index was set.
        if (result.BagOpened >= 0) {
            FireOnCoinsChangedEvent();
        }

        return result;
    }
    
    /// <summary>
    /// First checks unlimited lives. If more than 0 and less than 259200 seconds (three days) have
    /// passed since Unlimited, lives are set to 5 and the elapsed time is kept. Otherwise, below
    /// MAX_LIVES, it regenerates one life per LIVE_RESTORE_TIME (R) since LiveTime. Always saves at
    /// the end. DateTime.Parse throws on an unreadable stored string.
    /// </summary>
    public static void CalculateLives() {
        bool isUnlimitiedEnabled = false;

        if (!string.IsNullOrEmpty(_userData.Unlimited)) {

            var unlimitedDate = DateTime.Parse(_userData.Unlimited);
            var unlimitedTimer = DateTime.Now - unlimitedDate;

            if (unlimitedTimer.TotalSeconds > 0 && unlimitedTimer.TotalSeconds < (3 * 24 * 60 * 60)) {
                isUnlimitiedEnabled = true;
                _unlimitedTime = (int)unlimitedTimer.TotalSeconds;
            }
        }

        _isUnlimitedEnabled = isUnlimitiedEnabled;

        if (isUnlimitiedEnabled) {
            _userData.Lives = 5;
        } else {
            if (_userData.Lives < Constants.MAX_LIVES) {
                var liveTime = DateTime.Parse(_userData.LiveTime);
                var timeFlying = DateTime.Now - liveTime;

                // Whole restore periods elapsed, rounded down. 2.5R gives 2.
                var livesToAdd = (int)(timeFlying.TotalSeconds / Constants.LIVE_RESTORE_TIME);

                if (timeFlying.TotalSeconds > Constants.LIVE_RESTORE_TIME) {
                    var stepsToAdvance = livesToAdd;

                    if (stepsToAdvance < 0) stepsToAdvance = 0;
                    // LiveTime moves forward only by whole periods, clamped to 0..MAX_LIVES steps,
                    // so the unfinished part of the current period is kept. Example: Lives 2 and
                    // 2.5R elapsed move LiveTime forward 2R and raise Lives to 4.
                    if (stepsToAdvance > Constants.MAX_LIVES) stepsToAdvance = Constants.MAX_LIVES;

                    var newDate = liveTime.Add(new TimeSpan(0, 0, stepsToAdvance * Constants.LIVE_RESTORE_TIME));
                    _userData.LiveTime = newDate.ToString(UserData.TIME_PATTERN);

                    if (livesToAdd > 0) {
                        var newLives = _userData.Lives + livesToAdd;
                        var newFakeLives = _fakeLives + livesToAdd;

                        if (newLives > Constants.MAX_LIVES) {
                            _userData.Lives = Constants.MAX_LIVES;
                        } else {
                            _userData.Lives = newLives;
                        }

                        if (newFakeLives > Constants.MAX_LIVES) {
                            _fakeLives = Constants.MAX_LIVES;
                        }else {
                            _fakeLives = newFakeLives;
                        }
                    }
                }

                if (_userData.Lives < Constants.MAX_LIVES) {
                    if (livesToAdd > 0) {
                        // The remainder is the progress into the current period: 2.5R mod 2R gives
                        // 0.5R.
                        _timer = (float)timeFlying.TotalSeconds % (livesToAdd * Constants.LIVE_RESTORE_TIME);
                    } else {
                        // A LiveTime in the future is reset to now and the timer restarts at 0.
                        if (timeFlying.TotalSeconds < 0) {
                            _userData.LiveTime = DateTime.Now.ToString(UserData.TIME_PATTERN);
                            _timer = 0;
                        } else {
                            _timer = (float)timeFlying.TotalSeconds;
                        }
                    }
                } else {
                    // Full lives hold the timer at R.
                    _timer = Constants.LIVE_RESTORE_TIME;
                }
            } else {
                _timer = Constants.LIVE_RESTORE_TIME;
            }
        }

        WriteUserData();
    }

    /// <summary>
    /// Measures time from midnight of the last visit date. Past GIFT_MIN_MINUTES it opens a new
    /// gift window: the claimed token and extra moves are cleared. Within GIFT_MAX_MINUTES the
    /// streak advances, wrapping to 0 after day GIFT_DAYS−1. Beyond that the streak restarts at 0.
    /// VisitTime is restamped only when a window opens, so reloads inside a window keep the older
    /// midnight as reference. The first run only stamps VisitTime.
    /// </summary>
    static void CalculateEverydayGift() {
        if (!string.IsNullOrEmpty(_userData.VisitTime)) {
            var lastVisit = DateTime.Parse(_userData.VisitTime);
            var lastVisitDate = new DateTime(lastVisit.Year, lastVisit.Month, lastVisit.Day, 0, 0, 0);

            var current = DateTime.Now;
            var elapsed = current - lastVisitDate;

            if (elapsed.TotalMinutes > Constants.GIFT_MIN_MINUTES) {
                _userData.GiftToken = false;
                _userData.ExtraMovesGift = 0;

                if (elapsed.TotalMinutes < Constants.GIFT_MAX_MINUTES) {
                    if (_userData.DayGift + 1 < Constants.GIFT_DAYS) {
                        _userData.DayGift++;
                    } else {
                        _userData.DayGift = 0;
                    }
                } else {
                    _userData.DayGift = 0;
                }

                _userData.VisitTime = DateTime.Now.ToString(UserData.TIME_PATTERN);
            }

        } else {
            _userData.VisitTime = DateTime.Now.ToString(UserData.TIME_PATTERN);
        }
    }

    /// <summary>
    /// Acts only when more than 4320 minutes (three days) have passed since SpecialActionTime.
    /// Players below 20 total purchases get the first-offer path, and others get the VIP flag.
    /// _firstAction and _vipAction are only ever set to true here, so they stay true for the rest
    /// of the session.
    /// </summary>
    static void CalcualteTimeAction() {
        if (!string.IsNullOrEmpty(_userData.SpecialActionTime)) {
            var lastAction = DateTime.Parse(_userData.SpecialActionTime);
            var t = DateTime.Now - lastAction;

            if (t.TotalMinutes > (3*24*60)) {
                if (_userData.TotalPurchased < 20) {
                    if (!_userData.FistActionPurchased) {
                        _firstAction = true;
                    } else {
                        if (t.TotalMinutes > 1580) {
                            _secondAction = false;
                        } else {
                            _firstAction = true;
                        }
                    }
                } else {
                    _vipAction = true;
                }
            }
        }
    }

    /// <summary>
    /// Once CROSSPROMO_MIN_MINUTES have passed, or when no stamp exists yet, it clears the token
    /// and restamps the time, making the promo available again through GetCrossPromoData.
    /// ConsumeCrossPromo sets the token.
    /// </summary>
    static void CalculateCrossPromo() {
        if (!string.IsNullOrEmpty(_userData.CrossPromoTime)) {
            var lastAction = DateTime.Parse(_userData.CrossPromoTime);
            var elapsed = DateTime.Now - lastAction;

            if (elapsed.TotalMinutes >= Constants.CROSSPROMO_MIN_MINUTES) {
                _userData.CrossPromoToken = false;
                _userData.CrossPromoTime = DateTime.Now.ToString(UserData.TIME_PATTERN);
            }
        } else {
            _userData.CrossPromoToken = false;
            _userData.CrossPromoTime = DateTime.Now.ToString(UserData.TIME_PATTERN);
        }
    }

    /// <summary>
    /// Repeats LoadUserData's recalculations in the same order without rereading storage.
    /// </summary>
    public static void RefreshDataAfterUnpause() {
        CalculateEverydayGift();
        CalculateLives();
        CalcualteTimeAction();
        CalculateCrossPromo();
    }

    /// <summary>
    /// Spends a life only when one is available. Either way it ends with CalculateLives, which
    /// saves.
    /// </summary>
    public static void StartBattle() {
        if (_userData.Lives > 0) {
            _fakeLives = _userData.Lives;

            // With full lives LiveTime is stale. Restamping it makes regeneration of the life
            // spent below count from now, instead of refilling it at once on the next
            // recalculation.
            if (_userData.Lives == Constants.MAX_LIVES) {
                _userData.LiveTime = DateTime.Now.ToString(UserData.TIME_PATTERN);
            }

            var appController = AppController.GetInstance();

            AppController.GetAnalyticsSender().IncreaseGamesCount();

            if (AppController.GetInstance().currentLevelVersion == LevelType.Normal)
                AppController.GetAnalyticsSender().IncreaseNormalModeTriesCount();

            switch (appController.currentLevelVersion) {
            case LevelType.Normal:
                // Counts the attempt that GetLevelAttempt and IsLevelPlayedBefore report.
                _userData.Seasons[appController.currentSeason].Levels[appController.currentLevel].NormalAttempts++;
                break;

            case LevelType.PayWall:
                _userData.Seasons[appController.currentSeason].PaywallLevel.AttemptDate = DateTime.Now.ToString("yyyy.MM.dd HH:mm:ss");
                break;  

            default:
                Debug.LogError("start unknown LevelType:" + appController.currentLevelVersion);
                break;
            }

            _userData.Lives--;
        }

        CalculateLives();
    }

    public static float GetTimer() {
        return _timer;
    }

    /// <summary>
    /// _timer counts seconds only if this is called once per second. The unlimited time advances in
    /// step while unlimited lives are on.
    /// </summary>
    public static void IncreaseTimer() {
        _timer++;

        if (_isUnlimitedEnabled)
            _unlimitedTime++;
    }


    /// <summary>
    /// Fills lives, coins and all boosters, then marks every season before `season` as played:
    /// attempt dates cleared, levels given score 1 and 3 stars. Paywalls are set won in all of
    /// those seasons except the last one. In that last one (index season−1), filling stops before
    /// index `level`. Example: season 2, level 5 wins season 0's paywall and fills all its levels,
    /// and fills only levels 0 to 4 of season 1.
    /// </summary>
    public static void Cheat(int season, int level) {
        _userData.Lives = Constants.MAX_LIVES;
        _userData.Coins = 89860;


        _userData.LineBonus = 100;
        _userData.SingeBonus = 100;
        _userData.Tornados = 100;
        _userData.Hands = 100;

        for (int season1 = 0; season1 < season; season1++) {
            if (season > 1 && season1 + 1 < season)
                _userData.Seasons[season1].PaywallLevel.Win = true;

            _userData.Seasons[season1].PaywallLevel.AttemptDate = string.Empty;

            for (int i = 0; i < _userData.Seasons[season1].Levels.Length; i++) {
                if (season1 + 1 >= season && i >= level) {
                    break;
                }

                _userData.Seasons[season1].Levels[i].Score = 1;
                _userData.Seasons[season1].Levels[i].Stars = 3;
                _userData.Seasons[season1].Levels[i].Win = 33;
                _userData.Seasons[season1].Levels[i].NormalAttempts = 33;
            }
        }

        WriteUserData();
    }

    /// <summary>
    /// Replaces all seasons with MAX_SEASON_COUNT fresh instances and sets each booster to 3. Coins
    /// and lives are kept.
    /// </summary>
    public static void CheatClear() {
        _userData.Seasons = new PlayerData.Season[Constants.MAX_SEASON_COUNT];

        for (int i = 0; i < _userData.Seasons.Length; i++) {
            _userData.Seasons[i] = new PlayerData.Season();

            for (int j = 0; j < _userData.Seasons[i].OpenedBags.Length; j++) {
                _userData.Seasons[i].OpenedBags[j] = false;
            }
        }

        _userData.LineBonus = 3;
        _userData.SingeBonus = 3;
        _userData.Tornados = 3;
        _userData.Hands = 3;

        WriteUserData();
    }

    /// <summary>
    /// Credits the coins for the purchase type. Action1 also adds one Single, one Line and one
    /// Mixer booster, without raising the booster event.
    /// </summary>
    public static void AddPurchase(PurchaseType type) {
        Debug.Log(type.ToString() + " purchased");
        int coins = GetCoinsFromPurchaseType(type);

        _userData.Coins += coins;

        if (type == PurchaseType.Action1) {
            _userData.SingeBonus++;
            _userData.LineBonus++;
            _userData.Tornados++;
        }

        WriteUserData();
        FireOnCoinsChangedEvent();
    }

    public static void AddCoinsWithFriend(int count) {
        int totalCoins = Constants.COINS_PER_FRIEND * count;

        _userData.Coins += totalCoins;

        WriteUserData();
        FireOnCoinsChangedEvent();
    }

    public static void OnSucessLoginedFirstTime() {
        _userData.Coins += Constants.AUTH_REWARD;

        WriteUserData();
        FireOnCoinsChangedEvent();
    }

    /// <summary>
    /// Any type not listed gets 100 coins, the same as CoinsPackage1.
    /// </summary>
    public static int GetCoinsFromPurchaseType(PurchaseType type) {
        switch (type) {
        case PurchaseType.CoinsPackage1:
            return 100;

        case PurchaseType.CoinsPackage2:
            return 500;

        case PurchaseType.CoinsPackage3:
            return 1000;

        case PurchaseType.CoinsPackage4:
            return 1500;

        case PurchaseType.Action1:
            return 50;

        case PurchaseType.Action2:
            return 1000;

        case PurchaseType.Action3:
            return 2000;
        }

        return 100;
    }


    public static void LoadOptions() {
        Options = PlayerPrefsSaver.ReadUserOptions();
    }

    public static void SaveOptions() {
        PlayerPrefsSaver.WriteUserOptions(Options);
    }

    static void FireOnCoinsChangedEvent() {
        if (OnCoinsChanged != null)
            OnCoinsChanged();
    }

    static void FireOnBoosterChangedEvent() {
        if (OnBoostersChanged != null)
            OnBoostersChanged();
    }

    /// <summary>
    /// Moves to the next index within the season. At the season's end it moves to level 0 of the
    /// next season only if that season exists and its paywall is won. Otherwise it stays on the
    /// current level with IsNextSeasonLocked set. Example: the final level of the final season
    /// yields IsLastSeason and IsNextSeasonLocked both true.
    /// </summary>
    public static NextLevelData GetNextLevel(int currentSeason, int currentLevel) {
        var result = new NextLevelData();

        int nextLevel = currentLevel + 1;

        if (nextLevel < _userData.Seasons[currentSeason].Levels.Length) {
            result.NextLevel = nextLevel;
            result.NextSeason = currentSeason;
        } else {
            int nextSeason = currentSeason + 1;

            result.IsLastSeason = nextSeason >= _userData.Seasons.Length;

            if (!result.IsLastSeason &&
                _userData.Seasons[nextSeason].PaywallLevel.Win) {
                result.NextLevel = 0;
                result.NextSeason = nextSeason;
            } else {
                result.NextLevel = currentLevel;
                result.NextSeason = currentSeason;

                result.IsNextSeasonLocked = true;
            }
        }

        return result;
    }

    /// <summary>
    /// Indices 0 to 5 have rewards. Any other index gives 0.
    /// </summary>
    public static int GetBonusLevelRevard(int bonusLevelIndex) {
        switch (bonusLevelIndex) {
        case 0:
            return 100;

        case 1:
            return 200;

        case 2:
            return 500;

        case 3:
            return 800;

        case 4:
            return 1100;

        case 5:
            return 1500;
        }

        return 0;
    }

    /// <summary>
    /// -1 means today's gift was already claimed. Otherwise it returns the streak day index for
    /// choosing the gift.
    /// </summary>
    public static int GetEverdayGiftData() {
        if (_userData.GiftToken)
            return -1;
        return _userData.DayGift;
    }

    /// <summary>
    /// Looks the day up in EVERYDAY_GIFTS. An index outside the table returns null without claiming
    /// anything.
    /// </summary>
    public static PackagePurchased ConsumeEveryDayGift(int giftDay) {
        if (giftDay >= 0 && giftDay < Constants.EVERYDAY_GIFTS.Length) {
            return ConsumeEveryDayGift(Constants.EVERYDAY_GIFTS[giftDay]);
        }

        return null;
    }

    /// <summary>
    /// For lives, Count is the lives actually added after the cap of 5.
    /// </summary>
    public static PackagePurchased ConsumeEveryDayGift(EverydayGiftData gift) {
        var package = new PackagePurchased();
        package.Price = 0;

        // The token is set before the reward is applied, so GetEverdayGiftData reports -1 until
        // CalculateEverydayGift opens a new window.
        _userData.GiftToken = true;

        switch (gift.Type) {
        case RewardTypes.Coins:
            _userData.Coins += gift.Count;
            package.Count += gift.Count;

            // Only the coin reward raises an event. Booster rewards don't raise the booster event.
            FireOnCoinsChangedEvent();
            break;

        case RewardTypes.Moves:
            _userData.ExtraMovesGift += gift.Count;
            package.Count += gift.Count;
            break;

        case RewardTypes.Lives:
            // Example: Lives 4 and a gift of 3 end at the cap, so the package reports 1 life
            // added.
            var oldLives = _userData.Lives;
            _userData.Lives += gift.Count;

            if (_userData.Lives > Constants.MAX_LIVES) {
                _userData.Lives = Constants.MAX_LIVES;
            }

            package.Count += _userData.Lives - oldLives;
            break;

        case RewardTypes.BonusTornado:
            _userData.Tornados += gift.Count;
            package.Count += gift.Count;
            break;

        case RewardTypes.BonusTail:
            _userData.SingeBonus += gift.Count;
            package.Count += gift.Count;
            break;

        case RewardTypes.BonusMagicWand:
            _userData.LineBonus += gift.Count;
            package.Count += gift.Count;
            break;
        }

        WriteUserData();

        return package;
    }

    /// <summary>
    /// Hands out the stored extra moves once and zeroes them. Returns 0 when none are stored.
    /// </summary>
    public static int ConsumeEverydayGiftMoves() {
        if (_userData.ExtraMovesGift > 0) {
            var moves = _userData.ExtraMovesGift;
            _userData.ExtraMovesGift = 0;

            WriteUserData();
            return moves;

        }
        return 0;
    }

    /// <summary>
    /// -1 hides the promo when it was already consumed this window, or while the player is still in
    /// the first season below CROSSPROMO_MIN_LEVEL. Otherwise it returns 1.
    /// </summary>
    public static int GetCrossPromoData() {
        var openedLevel = GetOpenedLevel();

        if (_userData.CrossPromoToken || (openedLevel.OpenedSeason <= 0 && openedLevel.OpenedLevel < Constants.CROSSPROMO_MIN_LEVEL))
            return -1;

        return 1;
    }

    public static void ConsumeCrossPromo() {
        _userData.CrossPromoToken = true;
        WriteUserData();
    }

    /// <summary>
    /// Paid opening costs 90 coins. The coins event fires even when the season is free.
    /// </summary>
    public static void OpenSeason(int season, bool free) {
        _userData.Seasons[season].PaywallLevel.Win = true;

        if (!free) {
            _userData.Coins -= 90;
        }

        FireOnCoinsChangedEvent();

        WriteUserData();
    }

    public static bool GetFirstAction() {
        return _firstAction;
    }

    public static bool GetSecondAction() {
        return _secondAction;
    }

    public static bool GetVipAction() {
        return _vipAction;
    }

    /// <summary>
    /// Adds QUEST_COINS, notifies, then saves.
    /// </summary>
    public static void OnQuestRewardCompleted() {
        _userData.Coins += Constants.QUEST_COINS;

        FireOnCoinsChangedEvent();

        WriteUserData();
    }

    /// <summary>
    /// Pays REQUEST_COINS for each request sent. count 3 gives 3×REQUEST_COINS.
    /// </summary>
    public static void OnRequestSended(int count) {
        _userData.Coins += count * Constants.REQUEST_COINS;

        FireOnCoinsChangedEvent();

        WriteUserData();
    }

    /// <summary>
    /// These setters change memory only and are saved by the next WriteUserData.
    /// </summary>
    public static void SetLastSocialType(SocialNetworkType type) {
        _userData.LastSocialType = type;
    }

    public static void SetLastSocialUserId(string uid) {
        _userData.LastSocialUserId = uid;
    }

    public static SocialNetworkType GetLastSocialType() {
        return _userData.LastSocialType;
    }

    public static string GetLastSocialUserId() {
        return _userData.LastSocialUserId;
    }


    /// <summary>
    /// Clears paywalls, bags and level results in every season. Coins, boosters and lives are kept,
    /// and nothing is saved here.
    /// </summary>
    public static void ResetUserProgress() {
        for (int i = 0; i < _userData.Seasons.Length; i++) {
            _userData.Seasons[i].PaywallLevel.Win = false;
            for (int j = 0; j < _userData.Seasons[i].OpenedBags.Length; j++) {
                _userData.Seasons[i].OpenedBags[j] = false;
            }

            for (int j = 0; j < _userData.Seasons[i].Levels.Length; j++) {
                _userData.Seasons[i].Levels[j].Score = 0;
                _userData.Seasons[i].Levels[j].NormalAttempts = 0;
                _userData.Seasons[i].Levels[j].Stars = 0;
                _userData.Seasons[i].Levels[j].Win = 0;
            }
        }
    }

    /// <summary>
    /// The stored flag is overridden to false once season 1's paywall is won or the first level
    /// shows any win, score or attempt, so restored or synced progress never counts as a first
    /// launch.
    /// </summary>
    public static bool IsApplicationFirstLaunch() {
        bool ret = _userData.ApplicationFirstLaunch;

        if (_userData.Seasons[1].PaywallLevel.Win) ret = false;
        if (_userData.Seasons[0].Levels[0].Win != 0 ||
            _userData.Seasons[0].Levels[0].Score > 0 ||
            _userData.Seasons[0].Levels[0].NormalAttempts > 0) ret = false;

        return ret;
    }

    public static void SetApplicationFirstLaunch(bool state) {
        _userData.ApplicationFirstLaunch = state;
    }

    public static void GiveAdReward() {
        _userData.Coins += Constants.AD_REWARD;
        WriteUserData();
        FireOnCoinsChangedEvent();
    }

    public static void SetMovesFromFriendsTime(string timeStamp) {
        _userData.MovesFromFriendsTime = timeStamp;
    }

    public static string GetMovesFromFriendsTime() {
        return _userData.MovesFromFriendsTime;
    }

    /// <summary>
    /// Returns true when nothing is loaded, when no stamp is stored, or when more than one day has
    /// passed since WriteInActionTime. ParseExact requires the stamp in UserData.TIME_PATTERN with
    /// invariant culture and throws otherwise.
    /// </summary>
    public static bool IsShowInActionWindow() {
        if (_userData != null) {
            if (_userData.LastInActionTime != null && _userData.LastInActionTime.Length > 0) {
                DateTime lastInActionTime = DateTime.ParseExact(_userData.LastInActionTime, UserData.TIME_PATTERN, System.Globalization.CultureInfo.InvariantCulture);
                TimeSpan timeSinceLast = DateTime.Now.Subtract(lastInActionTime);
                
                if (timeSinceLast.TotalSeconds > 24*60*60)
                    return true;
                    
                return false;
            }
        }
    
        return true;
        
    }
    
    public static void WriteInActionTime() {
        _userData.LastInActionTime = DateTime.Now.ToString(UserData.TIME_PATTERN);
        WriteUserData();
    }

    public static int GetAmountBonusesUsed() {
        return _userData.AmountBonusesUsed;
    }
    
    public static void AddAmountBonusesUsed() {
        _userData.AmountBonusesUsed++;
        WriteUserData();
    }
    
    /// <summary>
    /// Merges server progress into local data. Wins, score and stars each take the larger of the
    /// two values independently, so nothing is ever lowered. Paywalls and bags can only become
    /// true. Seasons missing from the remote maps are untouched. Nothing is saved and no event is
    /// raised here.
    /// </summary>
    public static void ChangeLocalData(ServerDataModel.SyncResponse remote) {
        for (int s = 0; s < _userData.Seasons.Length; s++) {
            if (remote.sync.levels_complete.ContainsKey(s)) {
                for (int l = 0; l < _userData.Seasons[s].Levels.Length; l++) {
                    if (remote.sync.levels_complete[s].levels.ContainsKey(l)) {
                        ChangeToBestInt(ref _userData.Seasons[s].Levels[l].Win, remote.sync.levels_complete[s].levels[l].wins);
                        ChangeToBestInt(ref _userData.Seasons[s].Levels[l].Score, remote.sync.levels_complete[s].levels[l].score);
                        ChangeToBestInt(ref _userData.Seasons[s].Levels[l].Stars, remote.sync.levels_complete[s].levels[l].stars);
                    }
                }
                
                if (remote.sync.levels_complete[s].paywall_level.success)
                    _userData.Seasons[s].PaywallLevel.Win = true;
            }

            if (remote.sync.opened_bags.ContainsKey(s)) {
                for (int i = 0; i < _userData.Seasons[s].OpenedBags.Length; i++) {
                    // Remote bag key 1 corresponds to local index 0.
                    int key = i + 1; // bags are starting from one
                    if (remote.sync.opened_bags[s].bags.ContainsKey(key) && remote.sync.opened_bags[s].bags[key]) {
                        _userData.Seasons[s].OpenedBags[i] = true;
                    }
                }
            }
        }
    }
    
    /// <summary>
    /// Keeps the larger value in place through ref. An equal or smaller remote value leaves local
    /// as it is.
    /// </summary>
    private static void ChangeToBestInt(ref int local, int remote) {
        if (local < remote)
            local = remote;
    }
    
    /// <summary>
    /// Builds the outgoing sync data. A season is added to levels_complete only if some level is
    /// non-empty by Level.IsEmpty or its paywall is won. A season is added to opened_bags only if a
    /// bag is open, using keys that start at 1.
    /// </summary>
    public static void PrepareMessage(SyncMessageParams message) {
        for (int s = 0; s < _userData.Seasons.Length; s++) {
            var season = new ServerDataModel.Season();
            bool dirtySeason = false; 
            for (int i = 0; i < _userData.Seasons[s].Levels.Length; i++) {
                if (!_userData.Seasons[s].Levels[i].IsEmpty()) {
                    dirtySeason = true;
                    var level = new ServerDataModel.Level();
                    level.score = _userData.Seasons[s].Levels[i].Score;
                    level.stars = _userData.Seasons[s].Levels[i].Stars;
                    level.wins = _userData.Seasons[s].Levels[i].Win;
                    season.levels.Add(i, level);
                }
            }
            if (_userData.Seasons[s].PaywallLevel.Win) {
                dirtySeason = true;
                season.paywall_level.success = true;
            }

            var bags = new ServerDataModel.OpenedBag();
            bool dirtyBag = false;
            for (int i = 0; i < _userData.Seasons[s].OpenedBags.Length; i++) {
                if (_userData.Seasons[s].OpenedBags[i]) {
                    dirtyBag = true;
                    int key = i + 1; // bags are starting from one
                    bags.bags.Add(key, true);
                }
            }

            if (dirtySeason) {
                message.levels_complete.Add(s, season);
            }

            if (dirtyBag) {
                message.opened_bags.Add(s, bags);
            }
        }
    }
    
    /// <summary>
    /// Opens the current season's paywall only when GetOpenedLevel reports level 20, meaning level
    /// index 19 of that season has a score. The change is not saved here.
    /// </summary>
    public static void UnlockPaywallWithFriend() {
        OpenedLevelData openedLevelData = GetOpenedLevel();
        Debug.Log(string.Format("UnlockPaywallWithFriend: {0} {1}", openedLevelData.OpenedSeason, openedLevelData.OpenedLevel));
        if (openedLevelData.OpenedLevel == 20) {
            if (openedLevelData.OpenedSeason < _userData.Seasons.Length) {
                _userData.Seasons[openedLevelData.OpenedSeason].PaywallLevel.Win = true;
            }
            else {
                Debug.Log("UnlockPaywallWithFriend: overflow!");
            }
        }
        else {
            Debug.Log("UnlockPaywallWithFriend: max level not reached!");
        }
    }
    
    /// <summary>
    /// Deducts only when the balance covers the price. The event and the write happen either way.
    /// </summary>
    public static void ReportPayPost(int price) {
        if (_userData.Coins - price >= 0)
            _userData.Coins -= price;
        FireOnCoinsChangedEvent();
        WriteUserData();
    }
    
    /// <summary>
    /// Seconds until lives are full: (MAX_LIVES − Lives)×R minus the time since LiveTime. Example:
    /// Lives 3 with MAX_LIVES 5 and 0.5R elapsed gives 1.5R.
    /// </summary>
    public static float GetLiveTimeSpan() {
        var liveTime = DateTime.Parse(_userData.LiveTime);
        var timeFlying = DateTime.Now - liveTime;
        return ((Constants.MAX_LIVES - _userData.Lives) * Constants.LIVE_RESTORE_TIME) - (float)timeFlying.TotalSeconds;
    }
}
