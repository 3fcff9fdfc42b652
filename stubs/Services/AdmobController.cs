// Stand-in for the AdMob ad service (banner and interstitial ads): it prints what it is asked.
using UnityEngine;

public class AdmobController : SingletonBehaviour<AdmobController>
{
    public void BannerShow() => Debug.Log("[Admob] banner shown");
    public void BannerHide() => Debug.Log("[Admob] banner hidden");
    public void InterstitialSetup() => Debug.Log("[Admob] interstitial loaded");
    public void InterstitialShow() => Debug.Log("[Admob] interstitial shown");
}
