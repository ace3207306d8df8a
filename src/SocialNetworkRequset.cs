/// <summary>
/// Three social network request kinds: Login 0, WallPost 1, InviteToApp 2.
/// </summary>
public enum SocialNetworkRequset
{
    Login,
    WallPost,
    InviteToApp,
}
