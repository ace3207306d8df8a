// Stand-in for the Unity engine's Debug: every line goes to StandIn.Log (and to the console when StandIn.EchoLog).
namespace UnityEngine
{
    public static class Debug
    {
        public static void Log(object message) { StandIn.AddLog(message == null ? "Null" : message.ToString()); }
        public static void LogWarning(object message) { StandIn.AddLog("Warning: " + message); }
        public static void LogError(object message) { StandIn.AddLog("Error: " + message); }
        public static void Break() { }
    }
}
