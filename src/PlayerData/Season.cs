/*
 * Holds one season's saved state: a fixed-size array of levels, a paywall level and an array of
 * opened-bag flags. The constructor fills every slot so that reading can write into existing
 * objects, and ReadFormJson and ToJsonObject map the three parts to the keys levels, PaywallLevel
 * and OpenedBags.
 */
using JsonObject;

namespace PlayerData
{
	public class Season
	{
		private const string LEVELS_KEY = "levels";
		private const string PAYWALL_LEVEL = "PaywallLevel";
		private const string OPENED_BAGS_KEY = "OpenedBags";
		
		public Level[] Levels;
		public PaywallLevel PaywallLevel;
		public bool[] OpenedBags;

		public Season()
		{
			PaywallLevel = new PaywallLevel();
			Levels = new Level[Constants.MAX_LEVEL_IN_SEASON];
			for (int i = 0; i < Levels.Length; i++)
			{
				Levels[i] = new Level();
			}
			OpenedBags = new bool[Constants.MAX_BAGS];
		}

		public void ReadFormJson(JSON inputJson)
		{
			var jsonLevels = inputJson.ToArray<JSON>(LEVELS_KEY);
			// Reads only as many levels as both arrays hold; with 20 slots and 15 stored levels,
			// slots 15 to 19 keep their defaults, and with 25 stored levels the last 5 are
			// ignored.
			int levelCount = Levels.Length < jsonLevels.Length ? Levels.Length : jsonLevels.Length; 
			for (int i = 0; i < levelCount; i++)
			{
				Levels[i].ReadFromJsonObject(jsonLevels[i]);
			}
			PaywallLevel.ReadFromJson(inputJson.ToJSON(PAYWALL_LEVEL));
			// Bag flags are replaced only when the key exists; a null or empty stored array falls
			// back to a fresh MAX_BAGS array, but a non-empty array of another length is kept as
			// it is.
			if (inputJson.fields.ContainsKey(OPENED_BAGS_KEY))
			{
				OpenedBags = inputJson.ToArray<bool>(OPENED_BAGS_KEY);

				if (OpenedBags == null || OpenedBags.Length == 0)
				{
					OpenedBags = new bool[Constants.MAX_BAGS];
				}
			}
		}

		public JSON ToJsonObject()
		{
			JSON json = new JSON();
			JSON[] jsonLevels = new JSON[Levels.Length];
			for (int i = 0; i < Levels.Length; i++)
			{
				jsonLevels[i] = Levels[i].ToJsonObject();
			}
			
			json.fields.Add(LEVELS_KEY, jsonLevels);
			json.fields.Add(PAYWALL_LEVEL, PaywallLevel.ToJsonObject());
			json.fields.Add(OPENED_BAGS_KEY, OpenedBags);
			return json;
		}
	}
}
