/// <summary>
/// Params for the best-friends score request. They hold level and season as numbers plus ppid and
/// type strings, and are written into a new JSON object on each call.
/// </summary>
public class BestScoreMessageParams
{
    private const string LEVEL_KEY = "level";
    private const string SEASON_KEY = "season";
    private const string PPID_KEY = "ppid";
    private const string TYPE_KEY = "type";

    /// <summary>
    /// BestScoreMessage.PrepareMessage copies these two; it does not touch ppid or type.
    /// </summary>
    public int level;
    public int season;
    public string ppid;
    public string type;

    public BestScoreMessageParams() { }

    public JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON result = new JsonObject.JSON();

        result.fields.Add(LEVEL_KEY, level);
        result.fields.Add(SEASON_KEY, season);
        result.fields.Add(PPID_KEY, ppid);
        result.fields.Add(TYPE_KEY, type);

        return result;
    }
}
