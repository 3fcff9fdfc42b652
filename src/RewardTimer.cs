/*
 * Tracks a town's coin reward period, which starts at 6 hours, using a start time and an interval
 * stored in encrypted prefs. While the slider is active, Update shows the time left and fills the
 * slider. When the time runs out, Check4AutoCollect either credits coins itself and restarts the
 * period, when the auto-collect level is 1, or returns false so that a popup offering 150, 250 or
 * 400 coins is shown.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class RewardTimer : MonoBehaviour {

	[SerializeField]
	private int townNo;

	[SerializeField]
	private Text townCoinText;

	[SerializeField]
	private Slider slider;


	private Text timerText;
	private double timeRemaining;
	private int autoCollectedCoins;
	/// <summary>
	/// 21600 s is 6 hours; GetRemainingTime replaces this value from prefs on every call.
	/// </summary>
	private float timeInterval = 21600;


	public int AutoCollectedCoins {
		get {
			return autoCollectedCoins;
		}
	}


	void Start () {
		timerText = GetComponent<Text> ();

		Check4AutoCollect (true);
	}


	void Update () {

		if (!slider.gameObject.activeSelf) {
			return;
		}

		int passedTime;
		timeRemaining = GetRemainingTime (out passedTime);
		if (timeRemaining > 0) {
			TimeSpan t = TimeSpan.FromSeconds (timeRemaining);
			timerText.text = t.Hours.ToString ("00") + ":" + t.Minutes.ToString ("00") + ":" + t.Seconds.ToString ("00");

			// This maps the time left to a scale of 100 down to 0; for example, 10800 s left of
			// 21600 gives 50.
			slider.value = (float) (timeRemaining * 100) / timeInterval;


			timeRemaining -= Time.deltaTime;
		} else {
			if (!Check4AutoCollect (false)) {
				CoinPopupActive (townNo);
			}
		}
	}


	// pTime - Passed Time After Start in seconds
	private double GetRemainingTime(out int pTime) {
		// A missing start time makes the method return 0, so Update treats the reward as ready at
		// once.
		string homeStartTime = EncryptedPlayerPrefs.GetString ("CampaignTown" + townNo + "StartTime", string.Empty);

		timeInterval = EncryptedPlayerPrefs.GetFloat ("CampaignTown" + townNo + "TimeInterval", 21600f);

		pTime = 0;
		if (homeStartTime != string.Empty) {

			string[] strs = homeStartTime.Split (new string[] {","}, StringSplitOptions.None);

			DateTime homeStartDate = new DateTime (int.Parse(strs [0]), int.Parse(strs [1]), int.Parse(strs [2]), int.Parse(strs [3]), int.Parse(strs [4]), int.Parse(strs [5]));

			// This counts every whole second since the stored start, so it can be much longer than
			// one interval.
			pTime = (int)DateTime.Now.Subtract (homeStartDate).TotalSeconds;

			TimeSpan dif = homeStartDate.AddSeconds (timeInterval).Subtract (DateTime.Now);
			return dif.TotalSeconds;
		} else {
			return 0f;
		}
	}


	private bool Check4AutoCollect(bool isStartCheck) {
		
		int passedTime;
		timeRemaining = GetRemainingTime (out passedTime);

		int autoCollectLevel = EncryptedPlayerPrefs.GetInt ("CampaignAutoCollectLevel" + townNo, 0);

		if (autoCollectLevel == 1) {
			// Nothing is collected until at least one full interval has passed; with no start
			// time, passedTime is 0.
			if (passedTime - timeInterval > 0f) {
				if (isStartCheck) {
					// At startup, coins are only added to AutoCollectedCoins and no animation
					// plays; the first period is always worth 250.
					autoCollectedCoins = 250;
				} else {
					int newCoin = 250;

					// There is a 10% chance of 150 coins, a 10% chance of 400, and 250 otherwise.
					float tmpR = UnityEngine.Random.value;
					if (tmpR < 0.1f) {
						newCoin = 150;
					} else if (tmpR > 0.9f) {
						newCoin = 400;
					}

					SingletonBehaviour<UICampaignMap>.instance.CoinAddAnim (newCoin, townNo);
				}

				// Extra whole periods beyond the first earn 250 each, counted with the stored
				// interval.
				passedTime -= (int)timeInterval;
				// Example with an interval of 21600 and 50000 s passed: 28400 s are left after the
				// first period, giving collectCount 1 and 6800 s left over.
				int remainingTime = passedTime % (int)timeInterval;
				int collectCount = Mathf.FloorToInt (passedTime / timeInterval);

				if (collectCount > 0) {
					if (isStartCheck) {
						autoCollectedCoins += (collectCount * 250);
					} else {
						SingletonBehaviour<UICampaignMap>.instance.CoinAddAnim (collectCount * 250, townNo);
					}

					remainingTime = passedTime % (int)timeInterval;
				}

				// The new start is set back by the leftover time (6800 s in the example), so part
				// of the next period is already counted as done.
				DateTime t = DateTime.Now.Subtract (TimeSpan.FromSeconds (remainingTime));

				string str = t.Year + "," + t.Month + "," + t.Day + "," + t.Hour + "," + t.Minute + "," + t.Second;
				EncryptedPlayerPrefs.SetString ("CampaignTown"+townNo+"StartTime", str);

				SingletonBehaviour<UICampaignMap> .instance.SetLevelPassedTime (townNo);
			}

			// With auto-collect on, the coin popup stays hidden and true is returned, so Update
			// never calls CoinPopupActive.
			townCoinText.transform.parent.gameObject.SetActive (false);

			return true;
		} else {
			// The popup is hidden only while time remains; when the time is up it is left as it is
			// so that Update can show it.
			if (timeRemaining > 0) {
				townCoinText.transform.parent.gameObject.SetActive (false);
			}
			return false;
		}
	}


	public void CoinPopupActive(int townNo) {
		townCoinText.transform.parent.gameObject.SetActive (true);
		// The amount shown here is drawn with the same 10/80/10 odds as auto-collect, but this
		// method only shows it; no coins are credited here.
		townCoinText.text = "250";

		float tmpR = UnityEngine.Random.value;
		if (tmpR < 0.1f) {
			townCoinText.text = "150";
		} else if (tmpR > 0.9f) {
			townCoinText.text = "400";
		}

		slider.gameObject.SetActive (false);
	}
}
