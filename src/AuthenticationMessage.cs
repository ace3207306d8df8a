/// <summary>
/// Request that starts authentication. It fixes the method and nests its params under PARAMS_KEY.
/// It derives from BaseServerMessage, so no session field is sent.
/// </summary>
public class AuthenticationMessage : BaseServerMessage
{

    public AuthenticationMessageParams @params;

    public AuthenticationMessage()
    {
        method = "authentication/start";
        @params = new AuthenticationMessageParams();
    }

    protected override JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON result = base.ToJsonObject();
        result.fields.Add(PARAMS_KEY, @params.ToJsonObject());

        return result;
    }


}
