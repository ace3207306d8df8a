/*
 * Server-side paywall state: an attempt count, a next_attempt integer and a success flag. They are
 * read and written under the same three keys, so they round-trip through JSON; the server Season
 * reads this object from its paywall_level field and writes it back there.
 */
using JsonObject;

namespace ServerDataModel
{
    public class PaywallLevel
    {
        public int attempts;
        public int next_attempt;
        public bool success;
        
        private const string ATTEMPTS_KEY = "attempts";
        private const string NEXT_ATTEMPT_KEY = "next_attempt";
        private const string SUCCESS_KEY = "success";

        public PaywallLevel()
        {
        }

        public void ReadFromJson(JSON jsonObject)
        {
            attempts = jsonObject.ToInt(ATTEMPTS_KEY);
            next_attempt = jsonObject.ToInt(NEXT_ATTEMPT_KEY);
            success = jsonObject.ToBoolean(SUCCESS_KEY);
        }

        public JSON ToJsonObject()
        {
            JSON jsonObject = new JSON();

            jsonObject.fields.Add(ATTEMPTS_KEY, attempts);
            jsonObject.fields.Add(NEXT_ATTEMPT_KEY, next_attempt);
            jsonObject.fields.Add(SUCCESS_KEY, success);

            return jsonObject;
        }
    }
}
