using UnityEngine;

namespace Example
{
    /// <summary>The MultiMain scene.</summary>
    public static class MultiMainScene
    {
        public static void Build()
        {
            Kit.CameraAndCanvas();
        }
    }
}
