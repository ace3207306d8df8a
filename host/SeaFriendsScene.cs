// The "seafriends" scene, made in code because scenes are not written: the objects and the editor-wired
// fields that the scene file would hold (jobs.md §2.15). Art, audio and UI parts are blank placeholders.
using UnityEngine;

public static class SeaFriendsScene
{
    public static void Build()
    {
    }
}
