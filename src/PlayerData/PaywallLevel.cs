/*
 * Stores whether the paywall level was won and its attempt date as text, read from and written to
 * JSON under the same capitalized keys "Win" and "AttemptDate".
 */
using JsonObject;

namespace PlayerData
{
	public class PaywallLevel
	{
		public bool Win;
		public string AttemptDate;
		
		private const string WIN_KEY = "Win";
		private const string ATTEMPTDATE_KEY = "AttemptDate";
		
		public PaywallLevel()
		{
		}
		
		public void ReadFromJson(JSON json)
		{
			Win = json.ToBoolean(WIN_KEY);
			AttemptDate = json.ToString(ATTEMPTDATE_KEY);
		}
		
		public JSON ToJsonObject()
		{
			JSON json = new JSON();
			
			json.fields.Add(WIN_KEY, Win);
			json.fields.Add(ATTEMPTDATE_KEY, AttemptDate);

			return json;
		}
	}
}
