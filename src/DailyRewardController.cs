/*
 * Shows a daily login reward popup at most once while the inventory flag is set. Start compares
 * today's day of the year with the saved one to choose the streak day and saves the new streak at
 * once. GiveReward then fills three day columns, flies a coin and a diamond icon to their
 * counters, adds the reward to the saved totals and only then shows the close button. The streak
 * is stored under DR_LastDOY and DR_LastRewardDay, and the totals under CoinCount and
 * DiamondCount.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class DailyRewardController : SingletonBehaviour<DailyRewardController> 
{
	public GameObject DailyRewardPopup
	{
		get{ return (dailyRewardPopup); }
	}

	[SerializeField] GameObject dailyRewardPopup;
	[SerializeField] GameObject drPopupClose;

	// Canvas'da oyuncunun sahip olduğu altın ve diamond sayılarını gösteren text'ler
	[SerializeField] Text coinText;
	[SerializeField] Text diamondsText;

	// DailyRewards diye bir obje oluştur ve bu scripti ona ekle
	[SerializeField] Text[] dayTexts;
	[SerializeField] Text[] coinRewardTexts;
	[SerializeField] Text[] diamondRewardTexts;

	[SerializeField] GameObject coinPrefab;
	[SerializeField] GameObject diamondPrefab;
	[SerializeField] RectTransform startPlace;
	[SerializeField] RectTransform coinPlace;
	[SerializeField] RectTransform diamondPlace;

	// Use this for initialization
	void Start () 
	{
		if (InventoryController.instance.DailyRewardShow )
		{
			DateTime now = DateTime.Now;
			int dayOrder = now.DayOfYear; 
			Debug.Log ("dayOfYear: " + dayOrder);
			// Both keys read 0 when unset. On any day but 1 January that is a break in the streak;
			// on 1 January, dayOrder minus 0 is 1, so the streak continues from 0. Either way the
			// first reward is day 1.
			int lastDayOrder = EncryptedPlayerPrefs.GetInt ("DR_LastDOY", 0);
			int lastRewardDays = EncryptedPlayerPrefs.GetInt ("DR_LastRewardDay", 0);

			// The streak continues when the day number rose by one, or across a year end when
			// today is day 1 and the last day was 365 or 366. For example, last day 120 with
			// reward day 4 and today 121 grants day 5 and saves 121 and 5.
			if (dayOrder == lastDayOrder) 
			{
				// Same day
			} 
			else if ( (dayOrder - lastDayOrder) == 1 || ( dayOrder == 1 && (lastDayOrder == 365 || lastDayOrder == 366)) ) 
			{
				//Continuing day
				StartCoroutine(GiveReward (lastRewardDays + 1));
				EncryptedPlayerPrefs.SetInt ("DR_LastDOY", dayOrder);
				EncryptedPlayerPrefs.SetInt ("DR_LastRewardDay", ( lastRewardDays + 1 ));

			} 
			else 
			{
				// break of day.
				StartCoroutine(GiveReward (1));
				EncryptedPlayerPrefs.SetInt ("DR_LastDOY", dayOrder);
				EncryptedPlayerPrefs.SetInt ("DR_LastRewardDay", 1);
			}
			// sadece 1 kere gözüktüğü için
			InventoryController.instance.DailyRewardShow = false;
		}

		
	}

	IEnumerator GiveReward (int day)
	{
		// aynı anda açılmasını önlemek için
		dailyRewardPopup.SetActive(true);
		// The close button stays hidden until the rewards have been credited at the end of this
		// sequence.
		drPopupClose.SetActive(false);

		// The next two days are previewed, so day 5 shows columns 5, 6 and 7 with 5000, 6000 and
		// 7000 coins.
		int day2 = day + 1;
		int day3 = day + 2;

		dayTexts [0].text = LocalizationManager.Instance.GetText("DAY") + " " + day;
		dayTexts [1].text = LocalizationManager.Instance.GetText("DAY") + " " + day2;
		dayTexts [2].text = LocalizationManager.Instance.GetText ("DAY") + " " + day3;

		int coinReward = 1000 * day;
		// Diamonds are rolled once per popup, and the future days show ??? instead of a count.
		int diamondReward = SetRewardDiamondCount();

		coinRewardTexts [0].text = "" + coinReward;
		// Previews are capped at 15000, so day 14 shows 14000, 15000 and 15000.
		coinRewardTexts [1].text = "" + Mathf.Min (1000 * day2, 15000);
		coinRewardTexts [2].text = "" + Mathf.Min (1000 * day3, 15000);
		diamondRewardTexts [0].text = "" + diamondReward;
		diamondRewardTexts [1].text = "???";
		diamondRewardTexts [2].text = "???";



		// 15. günden sonra diğer gün ödüller
		if (day > 15) 
		{
			// From day 16 on, the granted amount and every preview are a flat 15000. Day 15
			// already yields 15000 from 1000 times day.
			coinReward = 15000;
			coinRewardTexts [0].text = "" + coinReward;
			coinRewardTexts [1].text = "" + coinReward;
			coinRewardTexts [2].text = "" + coinReward;
		}


		yield return new WaitForSeconds (0.5f);

		// ödüllerin üzerine gelmesi ve toplanması
		StartCoroutine(_CoinAddAnim());
		StartCoroutine(_DiamondAddAnim());
		// This wait equals the 0.7 s icon tweens, so the totals change just as the icons reach
		// their counters and are destroyed.
		yield return new WaitForSeconds (0.7f);


		// kalan altın ve diamondları topla

		CoinAdd(coinReward);
		DiamondAdd(diamondReward);
				
		yield return new WaitForSeconds (0.8f);

		// The close button appears 2 s after the popup opens (0.5 + 0.7 + 0.8).
		drPopupClose.SetActive(true);


	}

	int SetRewardDiamondCount()
	{
		// Random.value lies between 0 and 1, giving about 30% for 2, 30% for 3, 20% for 4, 15% for
		// 5 and 5% for 7 diamonds.
		float rndmDiamonds = UnityEngine.Random.value;
		int diamondRewardCount;

		if (rndmDiamonds < 0.3f) 
		{
			diamondRewardCount = 2;
		} else if (rndmDiamonds < 0.6f) 
		{
			diamondRewardCount = 3;
		} else if (rndmDiamonds < 0.8f) 
		{
			diamondRewardCount = 4;
		} else if (rndmDiamonds < 0.95f) 
		{
			diamondRewardCount = 5;
		} else {
			diamondRewardCount = 7;	
		}

		return diamondRewardCount;
	}

	public void ButtonPopupClose()
	{
		// Only hides the popup; the saved streak and totals are already written by this point.
		dailyRewardPopup.SetActive(false);
	}

	void CoinAdd(int n)
	{
		
		// Reads the saved total, adds n, shows it and writes it back. DiamondAdd does the same for
		// diamonds.
		int coinCount = EncryptedPlayerPrefs.GetInt("CoinCount", 0);

		coinCount += n;

		coinText.text = string.Empty + coinCount;
		EncryptedPlayerPrefs.SetInt("CoinCount", coinCount);

	}

	public void DiamondAdd(int n)
	{
		int diamondCount = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);

		diamondCount += n;
		diamondsText.text = string.Empty +  diamondCount;
		EncryptedPlayerPrefs.SetInt("DiamondCount", diamondCount);
	}

	IEnumerator _CoinAddAnim()
	{
		SoundController.instance.PlayMapCollectCoin(0f);

		GameObject coin;
		coin = Instantiate(coinPrefab, startPlace.position, Quaternion.identity);
		// The icon is reparented under the object tagged Canvas so it renders in the UI. It then
		// moves while fading to alpha 0.2 and is destroyed when the 0.7 s tween ends.
		coin.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);

		float coincaseanimTime = 0.7f;

		Vector3 ctp = coinPlace.position;
		LeanTween.move(coin, new Vector3 (ctp.x, ctp.y, 0f), coincaseanimTime).setEaseInBack();
		LeanTween.alpha(coin.GetComponent<RectTransform>(), 0.2f, coincaseanimTime).setEaseInBack();


		yield return new WaitForSeconds (coincaseanimTime);
		Destroy (coin);
	}

	IEnumerator _DiamondAddAnim()
	{
		SoundController.instance.PlayMapCollectCoin(0f);
		GameObject diamond;
		diamond = Instantiate(diamondPrefab, startPlace.position, Quaternion.identity);
		diamond.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);

		float coincaseanimTime = 0.7f;

		Vector3 ctp = diamondPlace.position;
		LeanTween.move(diamond, new Vector3 (ctp.x, ctp.y, 0f), coincaseanimTime).setEaseInBack();
		LeanTween.alpha(diamond.GetComponent<RectTransform>(), 0.2f, coincaseanimTime).setEaseInBack();

		yield return new WaitForSeconds (coincaseanimTime);
		Destroy (diamond);
	}

}
