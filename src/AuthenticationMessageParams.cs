/*
 * Collects the player's profile for the authentication request: names, ppid, sex, type, a friends
 * list, and the env and mobile flags. ToJsonObject writes them as one JSON object.
 */
using System.Collections.Generic;

public class AuthenticationMessageParams
{
    private const string FIRST_NAME_KEY = "first_name";
    private const string FRIENDS_KEY = "friends";
    private const string LAST_NAME_KEY = "last_name";
    private const string PPID_KEY = "ppid";
    private const string SEX_KEY = "sex";
    private const string TYPE_KEY = "type";
    private const string ENV_KEY = "env";
    private const string MOBILE_KEY = "mobile";

    public string first_name;
    public List<string> friends;
    public string last_name;
    public string ppid;
    /// <summary>
    /// Written as a number, not a string; it stays 0 if never assigned.
    /// </summary>
    public int sex;
    public string type;
    /// <summary>
    /// Private, with no setter, so every serialized object carries the value set in the
    /// constructor.
    /// </summary>
    private string env;
    public bool mobile;

    public AuthenticationMessageParams()
    {
        friends = new List<string>();
        // These defaults mean a freshly built params object always reports env "a" and mobile true
        // unless mobile is changed afterwards.
        env = "a";
        mobile = true;
    }

    public JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON result = new JsonObject.JSON();

        result.fields.Add(FIRST_NAME_KEY, first_name);
        // The list is copied into an array at call time; an untouched list is written as an empty
        // array.
        result.fields.Add(FRIENDS_KEY, friends.ToArray());
        result.fields.Add(LAST_NAME_KEY, last_name);
        result.fields.Add(PPID_KEY, ppid);
        result.fields.Add(SEX_KEY, sex);
        result.fields.Add(TYPE_KEY, type);
        result.fields.Add(ENV_KEY, env);
        result.fields.Add(MOBILE_KEY, mobile);

        return result;
    }
}
