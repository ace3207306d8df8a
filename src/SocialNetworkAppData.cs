/// <summary>
/// Application keys of one social network; LoginPermissions is the comma-separated scope.
/// </summary>
public class SocialNetworkAppData
{
    public string AppId;
    public string AppKey;
    public string LoginPermissions;
}
