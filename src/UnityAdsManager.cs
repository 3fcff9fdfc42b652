using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded video ads through Unity Ads. Each Show* hands the reward to its own receiver only
/// when the ad was watched to the end.
/// </summary>
public class UnityAdsManager : SingletonBehaviour<UnityAdsManager>
{
	private const string rewardedPlacement = "rewardedVideo";

	public bool IsRewardedAdReady()
	{
		return Advertisement.IsReady(rewardedPlacement);
	}

	/// <summary>Revives the player after the ad.</summary>
	public void ShowRewardedAd()
	{
		Show(() => GameManager.instance.ContinueGameAfterUnityAd());
	}

	/// <summary>Doubles the coins earned in single player after the ad.</summary>
	public void ShowRewardedAd4X2Coins()
	{
		Show(() => GameManager.instance.GiveX2CoinsAfterUnityAd());
	}

	/// <summary>Doubles the coins of a campaign victory after the ad.</summary>
	public void ShowRewardedAdCampaignVictory()
	{
		Show(() => CampaignManager.instance.GiveX2CoinsAfterUnityAd());
	}

	private void Show(System.Action reward)
	{
		ShowOptions options = new ShowOptions();
		options.resultCallback = result => {
			if (result == ShowResult.Finished) {
				reward();
			} else {
				Debug.Log("Rewarded ad not finished: " + result);
			}
		};
		Advertisement.Show(rewardedPlacement, options);
	}
}
