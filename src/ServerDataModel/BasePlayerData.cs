/*
 * Extends the level container with the player's social state: request and response mail, keys
 * already sent, lives on countdown, and posts. ReadFromJson fills the base dictionaries first and
 * then each part from its own field.
 */
using System.Collections.Generic;

namespace ServerDataModel
{
    public class BasePlayerData : BaseLevelsContainer
    {
        private const string REQUESTS = "requests";
        private const string RESPONSES = "responses";

        private const string ALREADY_SENT_KEYS = "already_sent_keys";
        private const string COUNTDOWN_SENT_LIVES = "countdown_sent_lives";
        private const string POSTS_KEY = "posts";


        public SocialMailData requests;
        public ResponseSocialMailData responses;

        public List<string> already_sent_keys;
        public List<string> countdown_sent_lives;

        public PostsData posts;

        public BasePlayerData()
        {
            requests = new SocialMailData();
            responses = new ResponseSocialMailData();
            already_sent_keys = new List<string>();
            countdown_sent_lives = new List<string>();

            posts = new PostsData();
        }

        public override void ReadFromJson(JsonObject.JSON jsonObject)
        {
            base.ReadFromJson(jsonObject);

            requests.ReadFromJson(jsonObject.ToJSON(REQUESTS));
            responses.ReadFromJson(jsonObject.ToJSON(RESPONSES));

            // Keys are appended, so reading into the same instance twice duplicates entries.
            string[] keys = jsonObject.ToArray<string>(ALREADY_SENT_KEYS);
            foreach(string key in keys)
            {
                already_sent_keys.Add(key);
            }



            // Only the keys of this object are kept and its values are ignored;
            // {"countdown_sent_lives":{"u1":1,"u2":2}} adds "u1" and "u2". A missing field, or one
            // that is not an object, leaves the list unchanged.
            object objectValue = null;
            if (jsonObject.fields.ContainsKey(COUNTDOWN_SENT_LIVES))
            {
                objectValue = jsonObject.fields[COUNTDOWN_SENT_LIVES];
                JsonObject.JSON jsonValue = objectValue as JsonObject.JSON;

                if (jsonValue != null)
                {
                    foreach (var item in jsonValue.fields)
                    {
                        countdown_sent_lives.Add(item.Key);
                    }
                }
            }

            

            posts.ReadFromJson(jsonObject.ToJSON(POSTS_KEY));
        }

    }
}
