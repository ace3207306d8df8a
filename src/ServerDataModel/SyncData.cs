/*
 * Sync payload type that adds nothing to BasePlayerData.
 */
using JsonObject;

namespace ServerDataModel
{
    public class SyncData : BasePlayerData
    {
        public SyncData()
        {
        }
    }
}
