/*
 * Holds one level's saved progress as four integers and converts it to and from a JSON object,
 * writing and reading the same four keys so a written object reads back into equal values.
 */
using JsonObject;

namespace PlayerData
{
	public class Level
	{
		public int Score;
		public int Stars;
		public int Win;
		public int NormalAttempts;
		
		private const string MOVES_KEY = "moves";
		private const string SCORE_KEY = "score";
		private const string STARS_KEY = "stars";
		private const string TIME_KEY = "time";
		private const string WIN_KEY = "win";
		private const string NORMAL_ATTEMPTS_KEY = "normal_att";
		
		public Level()
		{
		}
		
		public JSON ToJsonObject()
		{
			JSON json = new JSON();
			
			json.fields.Add(SCORE_KEY, Score);
			json.fields.Add(STARS_KEY, Stars);
			json.fields.Add(WIN_KEY, Win);
			json.fields.Add(NORMAL_ATTEMPTS_KEY, NormalAttempts);
			
			return json;

		}

		public void ReadFromJsonObject(JSON jsonObject)
		{
			Score = jsonObject.ToInt(SCORE_KEY);
			Stars = jsonObject.ToInt(STARS_KEY);
			Win = jsonObject.ToInt(WIN_KEY);
			NormalAttempts = jsonObject.ToInt(NORMAL_ATTEMPTS_KEY);
		}

		/// <summary>
		/// True when score, stars and win are all zero; NormalAttempts is not checked, so a level
		/// with attempts but no result still counts as empty.
		/// </summary>
		public bool IsEmpty()
		{
			return Score == 0 && Stars == 0 && Win == 0;
		}
	}
}
