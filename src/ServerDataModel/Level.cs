/*
 * Per-level statistics in the server format: attempts, not_finishing, score, stars and wins, all
 * integers. ReadFromJson and ToJsonObject use the same five keys, so writing an instance and
 * reading the result back yields the same values. BestScoreResponseItem reads one of these, and
 * the server Season keeps a dictionary of them.
 */
using JsonObject;

namespace ServerDataModel
{
    public class Level
    {
        public int attempts;
        public int not_finishing;
        public int score;
        public int stars;
        public int wins;

        private const string ATTEMPTS_KEY = "attempts";
        private const string NOT_FINISHING_KEY = "not_finishing";
        private const string SCORE_KEY = "score";
        private const string STARS_KEY = "stars";
        private const string WINS_KEY = "wins";

        public Level()
        {
        }

        public void ReadFromJson(JSON jsonObject)
        {
            attempts = jsonObject.ToInt(ATTEMPTS_KEY);
            not_finishing = jsonObject.ToInt(NOT_FINISHING_KEY);
            score = jsonObject.ToInt(SCORE_KEY);
            stars = jsonObject.ToInt(STARS_KEY);
            wins = jsonObject.ToInt(WINS_KEY);
        }

        public JSON ToJsonObject()
        {
            JSON jsonObject = new JSON();

            jsonObject.fields.Add(ATTEMPTS_KEY, attempts);
            jsonObject.fields.Add(NOT_FINISHING_KEY, not_finishing);
            jsonObject.fields.Add(SCORE_KEY, score);
            jsonObject.fields.Add(STARS_KEY, stars);
            jsonObject.fields.Add(WINS_KEY, wins);
            
            return jsonObject;
        }
    }
}
