/// <summary>
/// Adds the numeric session to the method and ppid fields written by BaseServerMessage. Subclasses
/// call this first and then append their own params.
/// </summary>
public class AuthorizedMessage : BaseServerMessage
{
    private const string SESSION_KEY = "session";

    public long session;

    public AuthorizedMessage() { }

    protected override JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON result = base.ToJsonObject();
        result.fields.Add(SESSION_KEY, session);

        return result;
    }
}
