using UnityEngine;

namespace Example
{
    /// <summary>The CampaignMap scene.</summary>
    public static class CampaignMapScene
    {
        public static void Build()
        {
            Kit.CameraAndCanvas();
        }
    }
}
