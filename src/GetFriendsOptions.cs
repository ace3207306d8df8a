/*
 * InApp true picks friends who have the app installed; false picks invitable friends.
 */
using UnityEngine;

public class GetFriendsOptions
{
    public bool InApp;
}
