// Stand-in for the ads service (UnityEngine.Advertisements): ready once initialised; Show shows no
// ad and reports at once the result the host set, Finished unless set.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult
    {
        Failed,
        Skipped,
        Finished
    }

    public class ShowOptions
    {
        public bool pause;
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>Host side: whether an ad is ready (set by Initialize), and what Show reports.</summary>
        public static bool initialized;
        public static ShowResult result = ShowResult.Finished;

        public static bool isSupported { get { return true; } }
        public static bool allowPrecache { get; set; }

        public static void Initialize(string appId, bool testMode)
        {
            initialized = true;
            Debug.Log("Advertisement initialized");
        }

        public static bool isReady() { return initialized; }

        public static void Show(string zoneId, ShowOptions options)
        {
            Debug.Log("Advertisement shown: " + result);
            if (options.resultCallback != null)
                options.resultCallback(result);
        }

        internal static void Reset()
        {
            initialized = false;
            result = ShowResult.Finished;
        }
    }
}
