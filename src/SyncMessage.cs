/// <summary>
/// Authorized player/sync request. Its params object is a BaseLevelsContainer, so it sends
/// levels_complete and opened_bags keyed by integer strings.
/// </summary>
public class SyncMessage : AuthorizedMessage
{
    public SyncMessageParams @params;

    public SyncMessage()
    {
        method = "player/sync";
        @params = new SyncMessageParams();
    }

    protected override JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON result = base.ToJsonObject();
        result.fields.Add(PARAMS_KEY, @params.ToJsonObject());

        return result;
    }
}
