// The "menu" scene, made in code because scenes are not written: the objects and the editor-wired
// fields that the scene file would hold. Art, audio and UI parts are blank placeholders.
using UnityEngine;

public static class MenuScene
{
    /// <summary>
    /// Makes the menu's objects, wired as in the editor: the camera, the menu's buttons in the
    /// logged-out layout (login buttons and Play as guest shown, Play hidden), the language switch,
    /// the settings drop-down panel and the localized button labels.
    /// </summary>
    public static void Build()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();

        GameObject root = new GameObject("Menu");
        root.SetActive(false);
        MenuGUIController menu = root.AddComponent<MenuGUIController>();
        menu.Camera = camera.AddComponent<tk2dCamera>();
        menu.LogoSprite = new tk2dSprite[] { Preloader.Part<tk2dSprite>(root, "Logo") };
        menu.SettingPanel = Preloader.Part<SettingsPanelController>(root, "SettingsPanel");
        // Every button, the window point, the language animator and icons, the indicator.
        StandIn.FillPlaceholders(menu);
        menu.PlayButton.gameObject.SetActive(false);
        menu.Indicator.SetActive(false);
        menu.LocalizedTexts = new GUILocalizedText[]
        {
            Label(menu.PlayButton, LangElement.PlayLabel),
            Label(menu.PlayAsGuestButton, LangElement.PlayAsGuest),
            Label(menu.AuthButton, LangElement.AuthorizationLabel),
            Label(menu.FBAuthButton, LangElement.ButtonLoginLabel)
        };
        root.SetActive(true);
    }

    /// <summary>
    /// A button's text as the scene holds it: TextMesh, TextMeshController and GUILocalizedText.
    /// </summary>
    private static GUILocalizedText Label(Component button, LangElement element)
    {
        GameObject go = new GameObject("Label");
        go.transform.parent = button.transform;
        go.AddComponent<TextMesh>();
        go.AddComponent<TextMeshController>();
        GUILocalizedText text = go.AddComponent<GUILocalizedText>();
        text.Element = element;
        return text;
    }
}
