using System;

/// <summary>
/// Static front of the social network adapters. For now it has no adapter: nobody is logged in,
/// the auth data names no network and the callbacks are not called.
/// </summary>
public static class Integration
{
	public static void Init()
	{
	}

	public static void Login(LoginOptions options, Action<LoginResponse> callback)
	{
	}

	public static void Logout(Action<BaseResponse> callback, SocialNetworkType type)
	{
	}

	public static bool IsLogined()
	{
		return false;
	}

	/// <summary>
	/// The Type of the result prefixes the avatar cache file names.
	/// </summary>
	public static LoginResponse GetAuthData()
	{
		LoginResponse response = new LoginResponse();
		response.Type = SocialNetworkType.None;
		return response;
	}

	public static SocialProfile GetUserProfile()
	{
		return null;
	}

	public static void GetUserProfile(GetProfileOptions options, Action<ProfileResponse> callback)
	{
	}

	public static void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback)
	{
	}

	public static void InviteFriends(InviteData invite, Action<BaseResponse> callback)
	{
	}

	public static void SendAppRequest(InviteData data, Action<BaseResponse> callback)
	{
	}

	public static void WallPost(PostWallData post, Action<BaseResponse> callback)
	{
	}
}
