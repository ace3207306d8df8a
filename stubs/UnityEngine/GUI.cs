// Stand-in for the Unity engine's immediate-mode GUI (GUI, GUIStyle, GUIStyleState): draws nothing, no button
// is ever pressed; only the members the game calls.
namespace UnityEngine
{
    public static class GUI
    {
        public static bool Button(Rect position, string text) { return false; }
        public static bool Button(Rect position, string text, GUIStyle style) { return false; }
        public static void Label(Rect position, string text) { }
        /// <summary>Returns the text unchanged (nobody types).</summary>
        public static string TextArea(Rect position, string text) { return text; }
    }

    public class GUIStyle
    {
        public GUIStyleState normal { get; set; }
        public GUIStyleState onNormal { get; set; }
        public GUIStyleState hover { get; set; }
        public GUIStyleState active { get; set; }
        public GUIStyleState onHover { get; set; }
        public GUIStyleState onActive { get; set; }
        public GUIStyleState onFocused { get; set; }
        public TextAnchor alignment { get; set; }
        public int fontSize { get; set; }
    }

    public class GUIStyleState
    {
        public Color textColor { get; set; }
        public Texture2D background { get; set; }
    }
}
