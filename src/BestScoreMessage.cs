/// <summary>
/// Authorized best-friends request. Level and season are copied in through PrepareMessage before
/// sending.
/// </summary>
public class BestScoreMessage : AuthorizedMessage
{
    public BestScoreMessageParams @params;

    public BestScoreMessage()
    {
        method = "friends/get_best_friends";
        @params = new BestScoreMessageParams();
    }

    protected override JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON result = base.ToJsonObject();
        result.fields.Add(PARAMS_KEY, @params.ToJsonObject());

        return result;
    }

    /// <summary>
    /// Copies only level and season; the ppid and type in params keep whatever they held before.
    /// </summary>
    public void PrepareMessage(BestScoreRequestData data)
    {
        @params.level = data.level;
        @params.season = data.season;
    }
}
