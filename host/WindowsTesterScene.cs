// The "windows_tester" scene, made in code because scenes are not written: the objects and the editor-wired
// fields that the scene file would hold. Art, audio and UI parts are blank placeholders.
using UnityEngine;

public static class WindowsTesterScene
{
    /// <summary>
    /// Makes the tester: its scroll area, content, window point and exit button, and the button
    /// prefab it clones once per window type (a template kept under an inactive holder).
    /// </summary>
    public static void Build()
    {
        new GameObject("Main Camera").AddComponent<Camera>();

        GameObject root = new GameObject("WindowsTester");
        root.SetActive(false);
        WindowsTester tester = root.AddComponent<WindowsTester>();
        GameObject templates = new GameObject("Templates");
        templates.transform.parent = root.transform;
        templates.SetActive(false);
        Preloader.Set(tester, "_buttonPrefab", Preloader.Part<WindowsTestButton>(templates, "WindowsTestButton").gameObject);
        StandIn.FillPlaceholders(tester);
        root.SetActive(true);
    }
}
