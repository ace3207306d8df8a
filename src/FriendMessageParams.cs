/// <summary>
/// Level and season params for FriendsServerMessage, serialized as two numeric fields. Both default
/// to 0 when left unset.
/// </summary>
public class FriendMessageParams
{
    private const string LEVEL_KEY = "level";
    private const string SEASON_KEY = "season";

    public int level;
    public int season;

    public FriendMessageParams() { }

    public JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON result = new JsonObject.JSON();

        result.fields.Add(LEVEL_KEY, level);
        result.fields.Add(SEASON_KEY, season);

        return result;
    }
}
