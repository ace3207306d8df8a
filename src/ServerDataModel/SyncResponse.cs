/*
 * Parses a sync reply: the base success flag, then the nested sync object read into the SyncData
 * created in the constructor.
 */
using JsonObject;

namespace ServerDataModel
{
    public class SyncResponse : BaseServerResponse
    {
        public SyncData sync;
        private const string SYNC_KEY = "sync";

        public SyncResponse() : base()
        {
            sync = new SyncData();
        }

        public override void ReadFromJson(JSON jsonObject)
        {
            base.ReadFromJson(jsonObject);
            sync.ReadFromJson(jsonObject.ToJSON(SYNC_KEY));
        }
    }
}
