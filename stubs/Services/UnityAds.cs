// Stand-in for the Unity Ads service (UnityEngine.Advertisements): an ad is always ready and every
// ad shown is reported as watched to the end.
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
        public static bool IsReady(string placementId) => true;

        public static void Show(string placementId, ShowOptions options)
        {
            Debug.Log("[UnityAds] " + placementId + " watched");
            options?.resultCallback?.Invoke(ShowResult.Finished);
        }
    }
}
