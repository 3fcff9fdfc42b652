// Stand-in for the Unity Ads service (UnityEngine.Advertisements): an ad is ready unless a test's own
// call to ReadyForTests says otherwise, and every ad shown is reported as watched to the end.
using System;

namespace UnityEngine.Advertisements
{
    public enum ShowResult { Failed, Skipped, Finished }

    public sealed class ShowOptions
    {
        public Action<ShowResult> resultCallback;
    }

    public static class Advertisement
    {
        static bool ready = true;

        /// <summary>For tests only: whether an ad is ready.</summary>
        public static void ReadyForTests(bool isReady) => ready = isReady;

        public static bool IsReady(string placementId) => ready;

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("[UnityAds] " + placementId + " watched");
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
