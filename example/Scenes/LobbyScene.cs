using UnityEngine;

namespace Example
{
    /// <summary>The Lobby scene.</summary>
    public static class LobbyScene
    {
        public static void Build()
        {
            Kit.CameraAndCanvas();
        }
    }
}
