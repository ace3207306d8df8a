// Stand-in for the Unity engine's Application (+ RuntimePlatform, NetworkReachability, SystemLanguage): scene loads
// go through StandIn's frame loop; platform, reachability and data path come from StandIn. Only the members the game calls.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum RuntimePlatform { OSXEditor = 0, OSXPlayer = 1, WindowsPlayer = 2, WindowsEditor = 7, IPhonePlayer = 8, Android = 11 }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum SystemLanguage { English = 10, German = 15, Russian = 30, Spanish = 34, Unknown = 42 }

    public static class Application
    {
        /// <summary>The build's scenes, in build order (the index goes to OnLevelWasLoaded).</summary>
        internal static readonly List<string> Scenes = new List<string> { "preloader", "menu", "map", "game", "seafriends", "cheat", "windows_tester" };

        public static string loadedLevelName { get; internal set; } = "preloader";
        public static RuntimePlatform platform { get { return StandIn.Platform; } }
        public static bool isEditor { get { return StandIn.Platform == RuntimePlatform.WindowsEditor || StandIn.Platform == RuntimePlatform.OSXEditor; } }
        public static NetworkReachability internetReachability { get { return StandIn.Reachability; } }
        public static SystemLanguage systemLanguage { get { return SystemLanguage.English; } }
        public static string persistentDataPath { get { System.IO.Directory.CreateDirectory(StandIn.DataPath); return StandIn.DataPath; } }
        public static int targetFrameRate { get; set; } = -1;

        /// <summary>Deferred to the end of the frame (at once outside a frame).</summary>
        public static void LoadLevel(string name) { StandIn.RequestLoad(name); }

        /// <summary>Done once the load happened (at the end of the frame).</summary>
        public static AsyncOperation LoadLevelAsync(string name) { return StandIn.RequestLoad(name); }

        /// <summary>Nothing opens here; the line is logged.</summary>
        public static void OpenURL(string url) { StandIn.AddLog("Application.OpenURL: " + url); }

        /// <summary>Sends OnApplicationQuit to every behaviour, writes PlayerPrefs as Unity does on quit,
        /// and sets StandIn.QuitRequested.</summary>
        public static void Quit()
        {
            StandIn.SendMessageToAll("OnApplicationQuit");
            PlayerPrefs.Save();
            StandIn.QuitRequested = true;
        }
    }
}
