using UnityEngine;

namespace Example
{
    /// <summary>The Lobby scene: the lobby's script, which finds the match.</summary>
    public static class LobbyScene
    {
        public static void Build()
        {
            Kit.CameraAndCanvas();
            Kit.Add<LobbyPhoton>(Kit.Obj("Lobby"));
        }
    }
}
