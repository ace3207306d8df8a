/*
 * Social mail lists for keys and lives, read from the get_keys and get_life arrays. ReadFromJson
 * delegates to the virtual ReadMailFromArray, so a subclass can change how every list is parsed.
 */
using System.Collections.Generic;
using JsonObject;

namespace ServerDataModel
{
    public class SocialMailData
    {
        public List<BaseSocialMailItem> get_keys;
        public List<BaseSocialMailItem> get_life;

        private const string GET_KEYS = "get_keys";
        private const string GET_LIFE = "get_life";

        public SocialMailData()
        {
            get_keys = new List<BaseSocialMailItem>();
            get_life = new List<BaseSocialMailItem>();
        }

        public virtual void ReadFromJson(JSON jsonObject)
        {
			ReadMailFromArray(jsonObject, GET_KEYS, get_keys);
			ReadMailFromArray(jsonObject, GET_LIFE, get_life);
        }

		/// <summary>
		/// Here each array entry is a plain string taken as the sender's ppid and stored as an
		/// unaccepted item; results are appended to the given list.
		/// </summary>
		protected virtual void ReadMailFromArray(JSON root, string key, List<BaseSocialMailItem> result)
		{
			var mails = root.ToArray<string>(key);

			foreach (var mail in mails)
			{
				var item = new BaseSocialMailItem();
				item.accepted = false;
				item.ppid = mail;

				result.Add(item);
			}
		}
    }
}
