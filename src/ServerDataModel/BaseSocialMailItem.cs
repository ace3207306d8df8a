/*
 * One social mail entry: the sender's ppid and whether it was accepted, both read from a JSON
 * object and never written back.
 */
using JsonObject;

namespace ServerDataModel
{
    public class BaseSocialMailItem
    {
		private const string ACCEPTED_KEY = "accepted";
		private const string PPID_KEY = "ppid";

        public bool accepted;
        public string ppid;

        public BaseSocialMailItem()
        {
        }

		public void ReadFromJson(JSON jsonObject)
		{
			accepted = jsonObject.ToBoolean(ACCEPTED_KEY);
			ppid = jsonObject.ToString(PPID_KEY);
		}
    }
}
