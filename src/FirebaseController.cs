/*
 * Fetches two remote ad switches, one for the banner and one for the interstitial after game over,
 * and exposes them as read-only booleans. Connect2Firebase builds the root reference. GetValue
 * hooks GetOKHandler to a reference's success event and queues a GET on it. When the reply
 * arrives, the handler updates each flag whose key appears in the snapshot.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class FirebaseController : SingletonBehaviour<FirebaseController>
{
	// Firebase reference
	private SimpleFirebaseUnity.Firebase firebase;

	// Firebase url
	private string firebaseURL = "game-config.example";

	private string bannerAdKey = "banner_ad_android";
	private string interstitialAfterGameoverKey = "interstitial_after_gameover_android";

	/// <summary>
	/// Starts true and stays true until a reply carries its key, so the banner stays on if no reply
	/// comes.
	/// </summary>
	private bool bannerAdValue = true;
	public bool BannerAdValue {
		get {
			return bannerAdValue;
		}
	}

	private bool interstitialAfterGameoverValue = true;
	public bool InterstitialAfterGameoverValue {
		get {
			return interstitialAfterGameoverValue;
		}
	}

	public void Connect2Firebase()
	{
		firebase = SimpleFirebaseUnity.Firebase.CreateNew(firebaseURL, string.Empty);
	}
	
	public SimpleFirebaseUnity.Firebase GetRoot()
	{
		return firebase;
	}
	
	public void GetValue(SimpleFirebaseUnity.Firebase fbase)
	{
		// The subscription is added on every call, so calling GetValue again on the same reference
		// runs the handler once more per reply.
		fbase.OnGetSuccess += GetOKHandler;
		SimpleFirebaseUnity.FirebaseQueue queue = new SimpleFirebaseUnity.FirebaseQueue(true);
		queue.AddQueueGet(fbase, "print=pretty");
	}

	private void GetOKHandler(SimpleFirebaseUnity.Firebase sender, SimpleFirebaseUnity.DataSnapshot snapshot)
	{
		var dict = snapshot.Value<Dictionary<string, object>>();		
		List<string> keyList = snapshot.Keys;
		// With no keys the reply changes nothing and both flags keep their current values.
		if (keyList == null) {
			return;
		}

		foreach (var item in keyList) {
			if (item.Equals(bannerAdKey)) {

				// Only a value whose string form is exactly "1" turns the flag on; "0", "true" or
				// any other text turns it off.
				if (dict[bannerAdKey].ToString().Equals("1")) {
					bannerAdValue = true;
				} else {
					bannerAdValue = false;
				}
				Debug.Log("bannerAd: " + SingletonBehaviour<FirebaseController>.instance.BannerAdValue);
			}else if (item.Equals(interstitialAfterGameoverKey)) {
				if (dict[interstitialAfterGameoverKey].ToString().Equals("1")) {
					interstitialAfterGameoverValue = true;
				} else {
					interstitialAfterGameoverValue = false;
				}
				Debug.Log("interstitialAfterGameover: " + SingletonBehaviour<FirebaseController>.instance.InterstitialAfterGameoverValue);
			}
		}

	}
}
