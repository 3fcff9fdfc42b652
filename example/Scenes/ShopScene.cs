using UnityEngine;

namespace Example
{
    /// <summary>The Shop scene.</summary>
    public static class ShopScene
    {
        public static void Build()
        {
            Kit.CameraAndCanvas();
        }
    }
}
