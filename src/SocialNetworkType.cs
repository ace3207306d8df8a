/*
 * Social networks with None as 0, followed by Facebook, VK, OK.
 */
using UnityEngine;

public enum SocialNetworkType
{
    None,
    Facebook,
    VK,
    OK
}
