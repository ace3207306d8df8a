/*
 * Holds per-season completion data and opened bags, each keyed by an integer. It reads both from
 * JSON objects whose keys are integer strings and writes them back the same way. BasePlayerData
 * extends the reading, and SyncMessageParams reuses the class as the sync request body.
 */
using System.Collections.Generic;

namespace ServerDataModel
{
    public class BaseLevelsContainer
    {
        private const string LEVELS_COMPLETE_KEY = "levels_complete";
        private const string OPENED_BAGS_KEY = "opened_bags";


		public Dictionary<int, Season> levels_complete;
        public Dictionary<int, OpenedBag> opened_bags;

        public BaseLevelsContainer()
        {
            levels_complete = new Dictionary<int, Season>();
            opened_bags = new Dictionary<int, OpenedBag>();
        }

        public virtual void ReadFromJson(JsonObject.JSON jsonObject)
        {
            JsonObject.JSON completes = jsonObject.ToJSON(LEVELS_COMPLETE_KEY);
            // Keys that do not parse as integers are skipped; for example, "3" becomes 3 and "x"
            // is ignored.
            foreach (var item in completes.fields)
            {
                int key = 0;
                if (int.TryParse(item.Key, out key))
                {
                    Season season = new Season();
                    // The value must be a JSON object; any other value makes the cast throw.
                    season.ReadFromJson((JsonObject.JSON)item.Value);

                    // Add throws on a repeated key; keys "1" and "01" both parse to 1. The
                    // dictionaries are not cleared, so a second read into the same instance also
                    // throws.
                    levels_complete.Add(key, season);
                }
            }

            JsonObject.JSON bags = jsonObject.ToJSON(OPENED_BAGS_KEY);
            foreach (var item in bags.fields)
            {
                int key = 0;
                if (int.TryParse(item.Key, out key))
                {
                    OpenedBag bag = new OpenedBag();
                    bag.ReadFromJson((JsonObject.JSON)item.Value);

                    opened_bags.Add(key, bag);
                }
            }
        }

        public virtual JsonObject.JSON ToJsonObject()
        {
            JsonObject.JSON result = new JsonObject.JSON();

            JsonObject.JSON completes = new JsonObject.JSON();
            foreach (var item in levels_complete)
            {
                // Integer keys are written back as strings, matching the form ReadFromJson
                // expects.
                completes.fields.Add(item.Key.ToString(), item.Value.ToJsonObject());
            }
            result.fields.Add(LEVELS_COMPLETE_KEY, completes);

            JsonObject.JSON bags = new JsonObject.JSON();
            foreach (var item in opened_bags)
            {
                bags.fields.Add(item.Key.ToString(), item.Value.ToJsonObject());
            }
            result.fields.Add(OPENED_BAGS_KEY, bags);

            return result;
        }
    }
}
