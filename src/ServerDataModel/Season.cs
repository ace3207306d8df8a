/*
 * Season data in the server format: a paywall level plus a dictionary of levels keyed by number.
 * In JSON the levels sit under an object whose field names are the level numbers as text, each
 * holding a Level object. ReadFromJson parses those names back into integers, and ToJsonObject
 * writes them out with ToString, so level 3 is stored under field "3".
 */
using JsonObject;
using System.Collections.Generic;
using System;

namespace ServerDataModel
{
    public class Season
    {
        public const string PAYWALL_LEVEL_KEY = "paywall_level";
        public const string LEVELS_KEY = "levels";

        public Dictionary<int, Level> levels;
        public PaywallLevel paywall_level;

        public Season()
        {
            levels = new Dictionary<int, Level>();
            paywall_level = new PaywallLevel();
        }

        public void ReadFromJson(JSON jsonObject)
        {
            paywall_level.ReadFromJson(jsonObject.ToJSON(PAYWALL_LEVEL_KEY));

            JSON levelsObject = jsonObject.ToJSON(LEVELS_KEY);

            foreach (KeyValuePair<string, object> keyValuePair in levelsObject.fields)
            {
                int levelKey = 0;
                // Non-numeric field names are skipped, and each value is cast to JSON. Levels are
                // added to the existing dictionary, and Add throws if the same number appears
                // twice.
                if (Int32.TryParse(keyValuePair.Key, out levelKey))
                {
                    Level level = new Level();
                    level.ReadFromJson((JSON) keyValuePair.Value);
                    levels.Add(levelKey, level);
                }
            }
        }

        public JSON ToJsonObject()
        {
            JSON jsonObject = new JSON();

            JSON levelsObject = new JSON();
            foreach (KeyValuePair<int, Level> keyValuePair in levels)
            {
                levelsObject.fields.Add(keyValuePair.Key.ToString(), keyValuePair.Value.ToJsonObject());
            }

            jsonObject.fields.Add(LEVELS_KEY, levelsObject);
            jsonObject.fields.Add(PAYWALL_LEVEL_KEY, paywall_level.ToJsonObject());

            return jsonObject;
        }
    }
}
