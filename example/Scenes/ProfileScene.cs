using UnityEngine;

namespace Example
{
    /// <summary>The Profile scene.</summary>
    public static class ProfileScene
    {
        public static void Build()
        {
            Kit.CameraAndCanvas();
        }
    }
}
