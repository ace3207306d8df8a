/*
 * Player record built on BaseLevelsContainer that adds a long session value.
 */
using JsonObject;

namespace ServerDataModel
{
    public class Player : BaseLevelsContainer
    {
        public long session;

        private const string LEVELS_COMPLETE_KEY = "levels_complete";
        private const string OPENED_BAGS_KEY = "opened_bags";
        private const string SESSION_KEY = "session";

        public Player() : base()
        {
        }

        /// <summary>
        /// This override reads only the session field and does not call the base ReadFromJson.
        /// </summary>
        public override void ReadFromJson(JSON jsonObject)
        {
            session = jsonObject.ToLong(SESSION_KEY);
        }
    }
}
