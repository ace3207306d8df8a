/*
 * Result of a friends query: the base status plus the list of friend profiles.
 */
using UnityEngine;
using System.Collections.Generic;

public class FriendsListResponse : BaseResponse
{
    public List<SocialProfile> FriendsList;
}
