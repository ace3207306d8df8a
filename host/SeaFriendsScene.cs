// The "seafriends" scene, made in code because scenes are not written: the objects and the editor-wired
// fields that the scene file would hold. Art, audio and UI parts are blank placeholders.
using UnityEngine;

public static class SeaFriendsScene
{
    private const string SEASON_LETTERS = "abcde";

    /// <summary>
    /// Makes the gallery: the camera, the two pages of sea friend icons (seasons a to c on the
    /// first, d and e on the second), the arrows, the exit button and the window point.
    /// </summary>
    public static void Build()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<tk2dCamera>();

        GameObject root = new GameObject("SavedFishes");
        root.SetActive(false);
        SavedFishesController fishes = root.AddComponent<SavedFishesController>();
        fishes.FirstStage = Stage(root, "FirstStage", 0, 3);
        fishes.SecondStage = Stage(root, "SecondStage", 3, 5);
        StandIn.FillPlaceholders(fishes);
        root.SetActive(true);
    }

    /// <summary>
    /// A page holding one icon per sea friend of its seasons, four a season, named by the friend's
    /// id (a1 ... e4).
    /// </summary>
    private static GameObject Stage(GameObject root, string name, int firstSeason, int endSeason)
    {
        GameObject stage = new GameObject(name);
        stage.transform.parent = root.transform;
        for (int season = firstSeason; season < endSeason; season++)
        {
            for (int number = 1; number <= 4; number++)
            {
                Preloader.Part<tk2dSprite>(stage, SEASON_LETTERS[season].ToString() + number);
            }
        }
        return stage;
    }
}
