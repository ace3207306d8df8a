/// <summary>
/// The network to log in to.
/// </summary>
public class LoginOptions
{
    public SocialNetworkType SocialNetwork;
}
