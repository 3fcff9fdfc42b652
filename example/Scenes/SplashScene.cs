/*
 * Builds the first scene: a camera and canvas, one Managers object carrying nine controller
 * components, and a separate Splash object with SplashScript. All nine controllers sit on that one
 * GameObject, so they exist and are destroyed together with it.
 */
using UnityEngine;

namespace Example
{
    /// <summary>The first scene: the splash and the managers, which keep themselves across scenes.</summary>
    public static class SplashScene
    {
        public static void Build()
        {
            Kit.CameraAndCanvas();
            GameObject managers = Kit.Obj("Managers");
            Kit.Add<InventoryController>(managers);
            Kit.Add<SoundController>(managers);
            Kit.Add<BGMusicController>(managers);
            Kit.Add<FirebaseController>(managers);
            Kit.Add<GPGSController>(managers);
            Kit.Add<AdmobController>(managers);
            Kit.Add<UnityAdsManager>(managers);
            Kit.Add<Purchaser>(managers);
            Kit.Add<FlurryController>(managers);
            Kit.Add<SplashScript>(Kit.Obj("Splash"));
        }
    }
}
