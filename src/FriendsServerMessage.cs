/// <summary>
/// Uses the same method string as BestScoreMessage, but derives from BaseServerMessage. It
/// therefore sends no session, and its params carry only level and season.
/// </summary>
public class FriendsServerMessage : BaseServerMessage
{
    public FriendMessageParams @params;

    public FriendsServerMessage()
    {
        method = "friends/get_best_friends";
        @params = new FriendMessageParams();
    }


    protected override JsonObject.JSON ToJsonObject()
    {
        JsonObject.JSON result = base.ToJsonObject();
        result.fields.Add(PARAMS_KEY, @params.ToJsonObject());

        return result;
    }
}
