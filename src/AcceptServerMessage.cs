/// <summary>
/// Authorized request that nests its params under PARAMS_KEY. The constructor sets no method, so
/// one must be assigned, such as REQUEST_ACCEPT or RESPONSE_ACCEPT, before serializing.
/// </summary>
public class AcceptServerMessage : AuthorizedMessage
{
    public const string REQUEST_ACCEPT = "user_events/request_accept";
    public const string RESPONSE_ACCEPT = "user_events/response_accept";

    public AcceptServerMessageParams @params;
    
    public AcceptServerMessage()
    {
        @params = new AcceptServerMessageParams();
    }


    /// <summary>
    /// Adds the params object after AuthorizedMessage has written method, ppid and session.
    /// </summary>
    protected override JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON result = base.ToJsonObject();
        result.fields.Add(PARAMS_KEY, @params.ToJsonObject());
        return result;
    }
}
