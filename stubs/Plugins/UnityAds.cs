// Stand-in for Unity Ads 1.x (namespace UnityEngine.Advertisements): supported, ready once initialized,
// and every ad shown is watched to the end (the result callback gets ShowResult.Finished at once).
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Finished, Skipped, Failed }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback { get; set; }
    }

    public static class Advertisement
    {
        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; private set; }

        public static void Initialize(string appId, bool testMode = false) { isInitialized = true; }

        public static bool IsReady() { return isInitialized; }

        public static void Show(string zoneId = null, ShowOptions options = null)
        {
            if (options != null && options.resultCallback != null)
                options.resultCallback(ShowResult.Finished);
        }
    }
}
