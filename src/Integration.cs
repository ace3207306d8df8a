using System;
using UnityEngine;

/// <summary>
/// Static front of the social network adapters. Facebook is the only network with an adapter, so
/// every call goes to the FacebookMobileAdapter that Init creates.
/// </summary>
public static class Integration
{
	private const string FACEBOOK_APP_ID = "YOUR_FACEBOOK_APP_ID";
	private const string FACEBOOK_PERMISSIONS = "public_profile,user_friends";
	private const float TIMEOUT = 30f;

	private static BaseSocialAdapter _adapter;

	/// <summary>
	/// The adapter runs its requests as coroutines, so it lives on its own object that survives
	/// scene loads.
	/// </summary>
	public static void Init()
	{
		GameObject go = new GameObject("FacebookMobileAdapter");
		UnityEngine.Object.DontDestroyOnLoad(go);
		_adapter = go.AddComponent<FacebookMobileAdapter>();

		SocialNetworkAppData data = new SocialNetworkAppData();
		data.AppId = FACEBOOK_APP_ID;
		data.AppKey = string.Empty;
		data.LoginPermissions = FACEBOOK_PERMISSIONS;
		_adapter.Init(data, TIMEOUT);
	}

	public static void Login(LoginOptions options, Action<LoginResponse> callback)
	{
		_adapter.Login(callback);
	}

	public static void Logout(Action<BaseResponse> callback, SocialNetworkType type)
	{
		_adapter.Logout(callback);
	}

	public static bool IsLogined()
	{
		return _adapter.IsLogined;
	}

	/// <summary>
	/// The Type of the result prefixes the avatar cache file names.
	/// </summary>
	public static LoginResponse GetAuthData()
	{
		return _adapter.GetAuthData();
	}

	public static SocialProfile GetUserProfile()
	{
		return _adapter.GetUserProfile();
	}

	public static void GetUserProfile(GetProfileOptions options, Action<ProfileResponse> callback)
	{
		_adapter.GetUserProfile(options, callback);
	}

	public static void GetFriends(GetFriendsOptions options, Action<FriendsListResponse> callback)
	{
		_adapter.GetFriends(options, callback);
	}

	public static void InviteFriends(InviteData invite, Action<BaseResponse> callback)
	{
		_adapter.Invite(invite, callback);
	}

	public static void SendAppRequest(InviteData data, Action<BaseResponse> callback)
	{
		_adapter.AppRequset(data, callback);
	}

	public static void WallPost(PostWallData post, Action<BaseResponse> callback)
	{
		_adapter.PostWall(post, callback);
	}
}
