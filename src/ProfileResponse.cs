/*
 * Result of a profile query: the base status plus the parsed profile on success.
 */
using UnityEngine;

public class ProfileResponse : BaseResponse
{
    public SocialProfile Profile;
}
