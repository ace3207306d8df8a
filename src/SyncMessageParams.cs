/*
 * Gives the sync request a params type that reads and writes exactly the BaseLevelsContainer
 * fields, adding none of its own.
 */
using ServerDataModel;

public class SyncMessageParams : BaseLevelsContainer
{

    public SyncMessageParams() { }
}
