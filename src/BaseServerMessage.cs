/// <summary>
/// Root of the outgoing request classes. It writes method and ppid into a JSON object, and
/// ToJsonString serializes whatever the most-derived ToJsonObject override builds.
/// </summary>
public class BaseServerMessage
{
    protected const string METHOD_KEY = "method";
    protected const string PARAMS_KEY = "params";

    private const string PPID_KEY = "ppid";

    public string method;
    public string ppid;

    public BaseServerMessage() { }

    protected virtual JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON result = new JsonObject.JSON();

        result.fields.Add(METHOD_KEY, method);
        result.fields.Add(PPID_KEY, ppid);

        return result;
    }

    /// <summary>
    /// Virtual dispatch means subclass fields such as session and params are included.
    /// </summary>
    public virtual string ToJsonString()
    {
        return ToJsonObject().serialized;
    }
}
