/*
 * Login result: the base status, or CODE_CANCEL (-13), plus the session's user id, token and
 * network.
 */
using UnityEngine;

public class LoginResponse : BaseResponse
{
    public const int CODE_CANCEL = -13;

    public string UserId;
    public string AccessToken;
    public SocialNetworkType Type;
    public bool IsTryRefreshSession;
    public bool RewardToken;
}
