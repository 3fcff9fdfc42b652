using UnityEngine;
using UnityEngine.Advertisements;

/// <summary>
/// Rewarded video ads through Unity Ads. Each Show* hands the reward to its own receiver only
/// when the ad was watched to the end; otherwise the match goes on as its screen does without one.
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
		Show(() => GameManager.instance.ContinueGameAfterUnityAd(), () => {
			if (GameManager.instance.CoinsEarned == 0) {
				GameManager.instance.GameOverScreenShow();
			} else {
				GameManager.instance.X2CoinsScreenShow();
			}
		});
	}

	/// <summary>Doubles the coins earned in single player after the ad.</summary>
	public void ShowRewardedAd4X2Coins()
	{
		Show(() => GameManager.instance.GiveX2CoinsAfterUnityAd(), () => GameManager.instance.GameOverScreenShow());
	}

	/// <summary>Doubles the coins of a campaign victory after the ad.</summary>
	public void ShowRewardedAdCampaignVictory()
	{
		Show(() => CampaignManager.instance.GiveX2CoinsAfterUnityAd(), () => CampaignManager.instance.LevelPassed());
	}

	private void Show(System.Action reward, System.Action noReward)
	{
		ShowOptions options = new ShowOptions();
		options.resultCallback = result => {
			if (result == ShowResult.Finished) {
				reward();
			} else {
				Debug.Log("Rewarded ad not finished: " + result);
				noReward();
			}
		};
		Advertisement.Show(rewardedPlacement, options);
	}
}
