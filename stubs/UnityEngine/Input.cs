// Stand-in for the Unity engine's Input, KeyCode, Screen and SystemInfo: plain, only the members the game calls,
// plus the stand-in-only controls Input.PressKey / Input.SetMouse for the host and tests.
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Pause = 19, Escape = 27,
        E = 101, Q = 113, R = 114, T = 116, U = 117, W = 119, Y = 121,
        UpArrow = 273, DownArrow = 274,
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();
        static bool mouseHeld, mouseDown, mouseUp;

        public static Vector3 mousePosition { get; private set; }

        public static bool GetKeyDown(KeyCode key) { return keysDown.Contains(key); }

        // Only the left button (0) exists here.
        public static bool GetMouseButton(int button) { return button == 0 && mouseHeld; }
        public static bool GetMouseButtonDown(int button) { return button == 0 && mouseDown; }
        public static bool GetMouseButtonUp(int button) { return button == 0 && mouseUp; }

        /// <summary>Stand-in only: GetKeyDown(key) is true until the end of the next frame.</summary>
        public static void PressKey(KeyCode key) { keysDown.Add(key); }

        /// <summary>Stand-in only: moves the pointer and presses or releases the left button; a change of
        /// state makes GetMouseButtonDown/Up true until the end of the next frame.</summary>
        public static void SetMouse(Vector3 pos, bool down)
        {
            mousePosition = pos;
            if (down && !mouseHeld) mouseDown = true;
            if (!down && mouseHeld) mouseUp = true;
            mouseHeld = down;
        }

        /// <summary>Called by the frame loop at the end of each frame: clears the one-frame presses.</summary>
        internal static void EndFrame()
        {
            keysDown.Clear();
            mouseDown = false;
            mouseUp = false;
        }
    }

    public static class Screen
    {
        public static int width { get { return 720; } }
        public static int height { get { return 1280; } }
        public static int sleepTimeout { get; set; }
    }

    public static class SystemInfo
    {
        public static string deviceModel { get { return "StandIn Device"; } }
        public static string operatingSystem { get { return "Android OS 5.0 / API-21"; } }

        /// <summary>Stable per machine: a hash of the machine name.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                byte[] h = SHA1.HashData(Encoding.UTF8.GetBytes(Environment.MachineName));
                return Convert.ToHexString(h).ToLowerInvariant();
            }
        }
    }
}
