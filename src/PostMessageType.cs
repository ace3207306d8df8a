/// <summary>
/// Four post message kinds, implicitly numbered 0 (Lives) to 3.
/// </summary>
public enum PostMessageType
{
    Lives,
    Paywall,
    NewFriend,
    Boosters
}
