/// <summary>
/// Authorized user_events/post request with a params object nested under PARAMS_KEY. GET_LIFE and
/// GET_KEYS are named string values the class exposes; nothing here assigns them.
/// </summary>
public class PostServerMessage : AuthorizedMessage
{
    public const string GET_LIFE = "get_life";
    public const string GET_KEYS = "get_keys";


    public PostServerMessageParams @params;

    public PostServerMessage()
    {
        method = "user_events/post";
        @params = new PostServerMessageParams();
    }
    
    protected override JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON result = base.ToJsonObject();
        result.fields.Add(PARAMS_KEY, @params.ToJsonObject());

        return result;
    }
}
