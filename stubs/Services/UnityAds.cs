// Stand-in for the Unity Ads service (UnityEngine.Advertisements): an ad is ready unless a test's own
// call to ReadyForTests says otherwise, and an ad shown is reported as watched to the end unless
// a test's own call to SkipNextForTests makes the next one end skipped.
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

        static bool skipNext;

        /// <summary>For tests only: the next ad shown ends skipped.</summary>
        public static void SkipNextForTests() => skipNext = true;

        public static bool IsReady(string placementId) => ready;

        public static void Show(string placementId, ShowOptions options)
        {
            ShowResult result = skipNext ? ShowResult.Skipped : ShowResult.Finished;
            skipNext = false;
            Debug.Log("[UnityAds] " + placementId + " " + result);
            options?.resultCallback?.Invoke(result);
        }
    }
}
