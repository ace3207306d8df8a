/*
 * Four friend-selection window purposes, numbered 0 (SendInvite) to 3 (RequestFood).
 */
using UnityEngine;

public enum SelectFriendsWindowType
{
    SendInvite,
    SendLives,
    RequestLives,
    RequestFood
}
