/*
 * Runs a 24-hour countdown before a campaign fog area opens, and keeps its start time in encrypted
 * prefs so the countdown carries over between sessions. ButtonExplore stores the current time, and
 * Update then turns that stored time into a remaining time every frame. When the time runs out,
 * Update asks UICampaignMap to open the fog.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class FogUnlockTimer : MonoBehaviour {

	[SerializeField]
	private int fogNo;

	[SerializeField]
	private GameObject exploreButtonObject;

	[SerializeField]
	private GameObject instantExploreButtonObject;


	private Text timerText;
	private double timeRemaining;
	/// <summary>
	/// 86400 seconds is 24 hours.
	/// </summary>
	private float timeInterval = 86400;


	void Start () {
	
		timerText = GetComponent<Text> ();

		string unlockTime = EncryptedPlayerPrefs.GetString ("CampaignFogUnlock" + fogNo + "StartTime", string.Empty);

		// If a start time is already stored, the countdown is running, so the explore button is
		// swapped for the instant-explore button.
		if (unlockTime != string.Empty) {
			exploreButtonObject.SetActive (false);
			instantExploreButtonObject.SetActive (true);
		} else {
			// The timer text is fully transparent until exploring begins.
			timerText.color = new Color (1f, 1f, 1f, 0f);
		}
	}


	private double GetRemainingTime() {
		string unlockStartTime = EncryptedPlayerPrefs.GetString ("CampaignFogUnlock" + fogNo + "StartTime", string.Empty);

		if (unlockStartTime != string.Empty) {

			string[] strs = unlockStartTime.Split (new string[] {","}, StringSplitOptions.None);

			// The stored string holds six comma-separated fields,
			// year,month,day,hour,minute,second, in the format written by ButtonExplore.
			DateTime unlockStartDate = new DateTime (int.Parse(strs [0]), int.Parse(strs [1]), int.Parse(strs [2]), int.Parse(strs [3]), int.Parse(strs [4]), int.Parse(strs [5]));

			TimeSpan dif = unlockStartDate.AddSeconds (timeInterval).Subtract (DateTime.Now);
			return dif.TotalSeconds;
		} else {
			// -1 means that no countdown has been started, and Update returns early on this value.
			return -1f;
		}
	}


	void Update () {

		timeRemaining = GetRemainingTime ();

		if (timeRemaining == -1) {
			return;
		}


		if (timeRemaining > 0) {
			TimeSpan t = TimeSpan.FromSeconds (timeRemaining);
			// Only hours, minutes and seconds are shown, which is enough because the countdown
			// never exceeds 24 hours.
			timerText.text = t.Hours.ToString ("00") + ":" + t.Minutes.ToString ("00") + ":" + t.Seconds.ToString ("00");
			timeRemaining -= Time.deltaTime;
		} else {
			// OpenNextPage is called every frame for as long as the expired start time stays
			// stored.
			OpenNextPage ();
		}
	}


	public void ButtonExplore() {
		
		timerText.color = new Color (1f, 1f, 1f, 1f);

		DateTime now = DateTime.Now;
		string str = now.Year + "," + now.Month + "," + now.Day + "," + now.Hour + "," + now.Minute + "," + now.Second;

		EncryptedPlayerPrefs.SetString ("CampaignFogUnlock" + fogNo + "StartTime", str);


		exploreButtonObject.SetActive (false);
		instantExploreButtonObject.SetActive (true);
	}


	private void OpenNextPage() {
		SingletonBehaviour<UICampaignMap>.instance.OpenFog (fogNo);
	}
}
