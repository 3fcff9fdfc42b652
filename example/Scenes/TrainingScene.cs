using UnityEngine;

namespace Example
{
    /// <summary>The Training scene.</summary>
    public static class TrainingScene
    {
        public static void Build()
        {
            Kit.CameraAndCanvas();
        }
    }
}
