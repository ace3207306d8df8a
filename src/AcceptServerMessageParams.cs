/*
 * Holds the parameters of an accept request and writes them as one JSON object with category,
 * ppid, type and a friends array. A new object is built on every ToJsonObject call.
 */
using System.Collections.Generic;
public class AcceptServerMessageParams
{
    private const string CATEGORY_KEY = "category";
    private const string PPID_KEY = "ppid";
    private const string TYPE_KEY = "type";
    private const string FRIENDS_KEY = "friends";

    /// <summary>
    /// These are named string values the class exposes; ToJsonObject does not check any field
    /// against them.
    /// </summary>
    public const string GET_COINS = "get_coins";
    public const string GET_BOOSTERS = "get_boosters";
    public const string GET_KEYS = "get_keys";
    public const string GET_LIFE = "get_life";
    public const string INVITED_FRIENDS = "invited_friends";


    public List<string> friends;
    public string category;
    public string ppid;
    public string type;

    public AcceptServerMessageParams()
    {
        // friends starts as an empty list, so ToJsonObject can call ToArray without a null check,
        // and an empty list is written as an empty array.
        friends = new List<string>();
    }

    public JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON result = new JsonObject.JSON();

        result.fields.Add(CATEGORY_KEY, category);
        result.fields.Add(PPID_KEY, ppid);
        result.fields.Add(TYPE_KEY, type);
        // ToArray copies the list, so changes to friends after this call do not alter the returned
        // object.
        result.fields.Add(FRIENDS_KEY, friends.ToArray());

        return result;
    }
}
