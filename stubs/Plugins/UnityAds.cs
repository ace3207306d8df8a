// Stand-in for Unity Ads 1.x (namespace UnityEngine.Advertisements): supported, ready once initialized;
// an ad shown ends at once with the result a test's own call has put in StandInResult (skipped unless set).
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
        /// Stand-in only: how the next ads shown end; set by a test, reset by StandIn.Reset.
        public static ShowResult StandInResult = ShowResult.Skipped;

        public static bool isSupported { get { return true; } }
        public static bool isInitialized { get; internal set; }

        public static void Initialize(string appId, bool testMode = false) { isInitialized = true; }

        public static bool IsReady() { return isInitialized; }

        public static void Show(string zoneId = null, ShowOptions options = null)
        {
            if (options != null && options.resultCallback != null)
                options.resultCallback(StandInResult);
        }
    }
}
