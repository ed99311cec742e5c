// Stand-in for the Unity Ads service (UnityEngine.Advertisements), which is not rebuilt: a placement
// is ready once initialized (a test may set it unready), and Show answers at once with Finished (the
// ad was watched), or with the result that a test set for the next show. Own code.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        /// <summary>Test side: false leaves every placement not ready until the next Initialize.</summary>
        public static bool initialized;

        /// <summary>Test side: the result of the next Show, once.</summary>
        public static ShowResult? nextResult;

        public static void Initialize(string gameId) { initialized = true; }

        public static bool IsReady(string placementId) { return initialized; }

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = nextResult ?? ShowResult.Finished;
            nextResult = null;
            Debug.Log("AD " + placementId + ": " + result);
            if (options != null && options.resultCallback != null)
                options.resultCallback(result);
        }
    }
}
