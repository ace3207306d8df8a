// The "map" scene, made in code because scenes are not written: the objects and the editor-wired
// fields that the scene file would hold (jobs.md §1.1, §2.2). Art, audio and UI parts are blank placeholders.
using UnityEngine;

public static class MapScene
{
    public static void Build()
    {
    }
}
