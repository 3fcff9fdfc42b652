using UnityEngine;
using UnityEngine.UI;

namespace Example
{
    /// <summary>The Lobby scene: the player's name field, Play and Back, and the lobby's script,
    /// which finds the match.</summary>
    public static class LobbyScene
    {
        public static void Build()
        {
            Transform canvas = Kit.CameraAndCanvas().transform;
            LobbyPhoton lobby = Kit.Obj("Lobby").AddComponent<LobbyPhoton>();
            Kit.Set(lobby, "nameInputField", Kit.UI<InputField>("NameInputField", canvas));
            Kit.UI<Button>("ButtonPlay", canvas);
            Kit.UI<Button>("ButtonBack", canvas);
        }
    }
}
