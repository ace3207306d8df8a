/*
 * Params of a post request: ppid, type, name, and a string list that is written as an array. A
 * fresh JSON object is built each call.
 */
using System.Collections.Generic;

public class PostServerMessageParams
{
    private const string PPID_KEY = "ppid";
    private const string TYPE_KEY = "type";
    private const string NAME_KEY = "name";
    /// <summary>
    /// Its own private constant, which produces a nested "params" array inside the outer params
    /// object.
    /// </summary>
    private const string PARAMS_KEY = "params";

    public string ppid;
    public string type;
    public string name;
    public List<string> @params;

    public PostServerMessageParams()
    {
        // Starts empty, so ToArray never sees null, and an untouched list is written as an empty
        // array.
        @params = new List<string>();
    }

    public JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON result = new JsonObject.JSON();

        result.fields.Add(PPID_KEY, ppid);
        result.fields.Add(TYPE_KEY, type);
        // ToArray copies the list at call time; later changes to @params are not reflected.
        result.fields.Add(PARAMS_KEY, @params.ToArray());
        result.fields.Add(NAME_KEY, name);

        return result;
    }
}
