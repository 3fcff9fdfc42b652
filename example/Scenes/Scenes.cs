/*
 * Pairs nine scene names with the static Build method of the matching scene class, one
 * Engine.RegisterScene call each. Register passes each Build as a method group and does not call
 * it, so no scene is built here.
 */
using UnityEngine;

namespace Example
{
    /// <summary>Registers a builder for every scene the game loads.</summary>
    public static class Scenes
    {
        public static void Register()
        {
            Engine.RegisterScene("Splash", SplashScene.Build);
            Engine.RegisterScene("MainMenu", MainMenuScene.Build);
            Engine.RegisterScene("SingleMain", SingleMainScene.Build);
            Engine.RegisterScene("CampaignMap", CampaignMapScene.Build);
            Engine.RegisterScene("Shop", ShopScene.Build);
            Engine.RegisterScene("Training", TrainingScene.Build);
            Engine.RegisterScene("Profile", ProfileScene.Build);
            Engine.RegisterScene("Lobby", LobbyScene.Build);
            Engine.RegisterScene("MultiMain", MultiMainScene.Build);
        }
    }
}
