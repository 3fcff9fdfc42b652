using UnityEngine;

namespace Example
{
    /// <summary>The SingleMain scene.</summary>
    public static class SingleMainScene
    {
        public static void Build()
        {
            Kit.CameraAndCanvas();
        }
    }
}
