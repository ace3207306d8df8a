// The "cheat" scene, made in code because scenes are not written: the objects and the editor-wired
// fields that the scene file would hold. Art, audio and UI parts are blank placeholders.
using System;
using UnityEngine;
using UnityEngine.UI;

public static class CheatScene
{
    /// <summary>
    /// Makes the cheat scene's uGUI canvas: the season and level fields, the status texts, the
    /// "opened" label (hidden until levels are opened) and the buttons, each wired in the editor
    /// to its CheatSceneController handler.
    /// </summary>
    public static void Build()
    {
        new GameObject("Main Camera").AddComponent<Camera>();

        GameObject root = new GameObject("Canvas");
        root.SetActive(false);
        CheatSceneController cheat = root.AddComponent<CheatSceneController>();
        cheat.SeasonTextBox = Preloader.Part<InputField>(root, "SeasonTextBox");
        cheat.LevelTextBox = Preloader.Part<InputField>(root, "LevelTextBox");
        cheat.StatusText = Preloader.Part<Text>(root, "StatusText");
        Preloader.Set(cheat, "analyticsStatusText", Preloader.Part<Text>(root, "AnalyticsStatusText"));
        cheat.OpenedText = Preloader.Part<Text>(root, "OpenedText").gameObject;
        cheat.OpenedText.SetActive(false);
        cheat.RefreshButton = WiredButton(root, "RefreshButton", cheat.OnRefreshButtonPressed);
        WiredButton(root, "OpenButton", cheat.OnOpenButtonPressed);
        WiredButton(root, "CloseAllButton", cheat.OnCloseAllButtonPressed);
        WiredButton(root, "ExitButton", cheat.OnExitButtonPressed);
        root.SetActive(true);
    }

    private static Button WiredButton(GameObject root, string name, Action onClick)
    {
        Button button = Preloader.Part<Button>(root, name);
        button.onClick.AddListener(onClick);
        return button;
    }
}
