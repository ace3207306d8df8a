/*
 * Stores an access token and user id, and converts them to and from JSON; GetJson and ReadFromJson
 * use the same two keys, so their output round-trips.
 */
using JsonObject;

public class BaseAuthData
{
    private const string TOKEN = "access_token";
    private const string ID = "user_id";

    public string access_token;
    public string user_id;

    public BaseAuthData()
    {

    }
    public void ReadFromJson(JSON json)
    {
        access_token = json.ToString(TOKEN);
        user_id = json.ToString(ID);
    }

    public JSON GetJson()
    {
        JSON json = new JSON();
        json.fields.Add(TOKEN, access_token);
        json.fields.Add(ID, user_id);
        return json;
    }
}
