/*
 * Extends SocialMailData with invited_friends and get_boosters lists, and reads mail entries as
 * objects instead of plain id strings.
 */
using System.Collections.Generic;
using JsonObject;

namespace ServerDataModel
{
    public class ResponseSocialMailData : SocialMailData
    {
		public List<BaseSocialMailItem> invited_friends;
		public List<BaseSocialMailItem> get_boosters;

		private const string INVITED_FRIENDS = "invited_friends";
		private const string GET_BOOSTERS = "get_boosters";

		public ResponseSocialMailData() : base()
        {
			invited_friends = new List<BaseSocialMailItem>();
			get_boosters = new List<BaseSocialMailItem>();
        }

		/// <summary>
		/// Because the base ReadFromJson calls this virtual method, get_keys and get_life are also
		/// parsed as objects here. Each entry is read into a BaseSocialMailItem and kept only when
		/// accepted is false.
		/// </summary>
		protected override void ReadMailFromArray(JSON root, string key, List<BaseSocialMailItem> result)
		{
			var mails = root.ToArray<JSON>(key);

			foreach (var mail in mails)
			{
				var item = new BaseSocialMailItem();
				item.ReadFromJson(mail);

				if (!item.accepted)
				{
					result.Add(item);
				}
			}
		}

		public override void ReadFromJson(JSON jsonObject)
        {
            // The base call fills get_keys and get_life first, then the two lists of this class
            // are read.
            base.ReadFromJson(jsonObject);
			ReadMailFromArray(jsonObject, INVITED_FRIENDS, invited_friends);
			ReadMailFromArray(jsonObject, GET_BOOSTERS, get_boosters);
		}
    }
}
