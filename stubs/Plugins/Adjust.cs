// Stand-in for the Adjust SDK (namespace com.adjust.sdk): no network; appDidLaunch keeps its values.
namespace com.adjust.sdk
{
    public class AdjustUtil
    {
        public enum AdjustEnvironment { Sandbox, Production }
        public enum LogLevel { Verbose, Debug, Info, Warn, Error, Assert }
    }

    public static class Adjust
    {
        public static string AppToken { get; private set; }
        public static AdjustUtil.AdjustEnvironment Environment { get; private set; }
        public static AdjustUtil.LogLevel LogLevel { get; private set; }
        public static bool EventBuffering { get; private set; }
        public static bool Launched { get; private set; }

        public static void appDidLaunch(string appToken, AdjustUtil.AdjustEnvironment environment,
            AdjustUtil.LogLevel logLevel, bool eventBuffering)
        {
            AppToken = appToken;
            Environment = environment;
            LogLevel = logLevel;
            EventBuffering = eventBuffering;
            Launched = true;
        }
    }
}

// The game imports com.adjust.sdk.plugin but uses nothing from it; a namespace exists for another
// assembly only when it holds a public type, hence this marker.
namespace com.adjust.sdk.plugin
{
    public static class StandInMarker { }
}
