/*
 * Drives the main menu scene: on start it fills the coin and diamond counters and the sound button
 * icons from values stored with EncryptedPlayerPrefs, shows the equipped bow, helmet and armor
 * sprites, decides whether the rating popup should appear, and starts a Branch session. Button
 * handlers log an Answers event and then either load another scene through
 * LoadSceneWithButtonSound or toggle one of three overlay panels. The stored ShowRatePanel value
 * is shared by RateCheck and the rating buttons: -1 turns the popup off for good, and 0 or more
 * counts how often the player chose "later". Update routes the Escape key to the close handler of
 * the open panel.
 */
using UnityEngine;
using UnityEngine.UI;
using ArabicSupport;
using System.Collections.Generic;
using Fabric.Answers;
using UnityEngine.SceneManagement;
using BranchUnity;

public class IUMainMenu : SingletonBehaviour<IUMainMenu> {

	[SerializeField]
	private GameObject ratePanel;
	public GameObject RatePanel {get {return ratePanel; }}

	[SerializeField]
	private Sprite ratePopupStarEmpty;
	[SerializeField]
	private Sprite ratePopupStarFull;

	[SerializeField]
	private GameObject iAPPanel;
	public GameObject IAPPanel { get {return iAPPanel; } }

	[SerializeField]
	private GameObject settingsPanel;
	public GameObject SettingsPanel { get {return settingsPanel; } }

	[SerializeField]
	private Text coinsText;

	[SerializeField]
	private Text diamondsText;

	[SerializeField]
	private Image musicButtonImage;

	[SerializeField]
	private Image sfxButtonImage;

	[SerializeField]
	private Dropdown languageDropDown;

	[SerializeField]
	private Sprite soundOn;

	[SerializeField]
	private Sprite soundOff;

	[SerializeField]
	private SpriteRenderer sadakSR;

	[SerializeField]
	private Sprite[] sadakSprites;

	[SerializeField]
	private SpriteRenderer helmetSR;

	[SerializeField]
	private Sprite[] helmetSprites;

	[SerializeField]
	private SpriteRenderer armorSR;

	[SerializeField]
	private Sprite[] armorSprites;

	/// <summary>
	/// Star count chosen in the rating popup. It stays 0 until a star is tapped, and
	/// ButtonRatePopupRateUs uses that 0 to mean "nothing chosen".
	/// </summary>
	private int rateStarNo;
	
	// Use this for initialization
	void Start () {
		Screen.sleepTimeout = SleepTimeout.NeverSleep;

		int coinNo = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
		coinsText.text = "" + coinNo;

		int diamondNo = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);
		diamondsText.text = "" + diamondNo;

		// Only the "off" state changes the sprite, so the button images are expected to show the
		// "on" sprite by default.
		int musicOn = EncryptedPlayerPrefs.GetInt("MusicOn", 1);
		if (musicOn == 0) {
			musicButtonImage.sprite = soundOff;
		}

		int sfxOn = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
		if (sfxOn == 0) {
			sfxButtonImage.sprite = soundOff;
		}

		GetCurrentItems();

		RateCheck();

        #region !branch
        if (BranchData.Instance.simulateFreshInstalls) {
            Branch.setDebug();
        }

        // The session is started after the menu is set up, and CallbackWithBranchUniversalObject
        // receives the result.
        Branch.initSession(CallbackWithBranchUniversalObject);
        #endregion
    }

    // Primary callback from Branch SDK.  It will fire on initialization, regardless
    // of whether a link was clicked or not.  Called with BranchUniversalObject
    public void CallbackWithBranchUniversalObject(BranchUniversalObject universalObject, BranchLinkProperties linkProperties, string error) {
        // A non-null error wins: the objects are logged only when no error came back.
        if (error != null) {
            Debug.LogError("Branch Error: " + error);
        } else {
            Debug.Log("Branch initialization completed: ");
            Debug.Log("Universal Object: " + universalObject.ToJsonString());
            Debug.Log("Link Properties: " + linkProperties.ToJsonString());
        }
    }


    // Update is called once per frame
    void Update () {
		// Each Escape press closes one panel, checked in the order IAP, settings, rating. Only
		// when none is open does the app move its Android task to the background, which leaves the
		// process running.
		if (Input.GetKeyDown(KeyCode.Escape)) {
			if (iAPPanel.activeSelf) {
				ButtonIAPDone();
			} else if (settingsPanel.activeSelf) {
				ButtonSettingsDone();
			} else if (ratePanel.activeSelf) {
				ButtonRatePopupLater();
			} else {
				// From: http://stackoverflow.com/questions/2811111/android-exit-application-code
				AndroidJavaClass jc = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
				AndroidJavaObject jo = jc.GetStatic<AndroidJavaObject>("currentActivity");
				jo.Call<bool>("moveTaskToBack", true);
				jo.Dispose();
				jc.Dispose();
			}
		}
	}

	#region Rate panel

	/// <summary>
	/// The popup starts hidden and is only shown when a threshold on HoursPlayed is reached. With
	/// nextShow 0 it shows once HoursPlayed is at least 1800. With nextShow 2 it needs HoursPlayed
	/// - 1800 &gt;= 7200, so at least 9000. Each "later" therefore raises the bar by 3600, and -1
	/// skips the check entirely.
	/// </summary>
	void RateCheck() {
		ratePanel.SetActive(false);
		int nextShow = EncryptedPlayerPrefs.GetInt("ShowRatePanel", 0); 
		int hoursPlayed = EncryptedPlayerPrefs.GetInt("HoursPlayed", 0);
		if (nextShow != -1) {
			if ((nextShow == 0 && hoursPlayed >= 0.5f*3600) || (nextShow > 0 && hoursPlayed - 0.5f*3600 >= 3600*nextShow)) {
				ratePanel.SetActive(true);
			}
		}
	}

	#endregion

	#region Items

	/// <summary>
	/// The enum values are cast to int and used directly as array indexes, so each sprite array
	/// needs an entry for every bow, helmet and armor value.
	/// </summary>
	void GetCurrentItems() {
		int i = (int) InventoryController.instance.CurrentBow;
		sadakSR.sprite = sadakSprites[i];

		i = (int) InventoryController.instance.CurrentHelmet;
		helmetSR.sprite = helmetSprites[i];

		i = (int) InventoryController.instance.CurrentArmor;
		armorSR.sprite = armorSprites[i];
	}

	#endregion

	#region Main menu buttons

	public void ButtonSingleGame() {
		Answers.LogCustom("Main Menu", new Dictionary<string, object>() {
			{"Button", "SinglePlayer"}
		});
		// Cleared before the scene load so that the next scene, which reads InventoryController,
		// sees a non-campaign game.
		InventoryController.instance.CampaignMode = false;
		LoadSceneWithButtonSound("SingleMain");
	}

	public void ButtonTraining() {
		Answers.LogCustom("Main Menu", new Dictionary<string, object>() {
			{"Button", "Training"}
		});
		LoadSceneWithButtonSound("Training");
	}

	public void ButtonMultiGame() {
		Answers.LogCustom("Main Menu", new Dictionary<string, object>() {
			{"Button", "Multiplayer"}
		});
		LoadSceneWithButtonSound("Lobby");

	}
	
	public void ButtonCampaign() {
		Answers.LogCustom("Main Menu", new Dictionary<string, object>() {
			{"Button", "Campaign"}
		});
		LoadSceneWithButtonSound("CampaignMap");
	}

	public void ButtonShop() {
		Answers.LogCustom("Main sag ust menu", new Dictionary<string, object>() {
			{"Button", "Shop"}
		});
		// Tells the shop scene which category to open on, here the first one.
		InventoryController.instance.ShopReturnCategory = 0;
		LoadSceneWithButtonSound("Shop");		
	}

	public void ButtonInventory() {
		Answers.LogCustom("Main sag ust menu", new Dictionary<string, object>() {
			{"Button", "Profile"}
		});
		LoadSceneWithButtonSound("Profile");
	}

	public void ButtonLeaderboard() {
		Answers.LogCustom("Main sag ust menu", new Dictionary<string, object>() {
			{"Button", "Leaderboard"}
		});
		GPGSController.instance.ShowLeaderboard();
	}

    public void ButtonInviteWithBranch() {
        // Use this device's ID as the user identifier
        Debug.Log("Button invite");
        // The device's unique identifier becomes the Branch identity before the link is built, so
        // shares are tied to this device.
        Branch.setIdentity(SystemInfo.deviceUniqueIdentifier);

        try {
            BranchUniversalObject buo = new BranchUniversalObject();
            buo.canonicalIdentifier = "id12345";
            buo.title = "id12345 title";
            buo.contentDescription = "My awesome piece of content!";
            buo.imageUrl = "https://s3-us-west-1.amazonaws.com/branchhost/mosaic_og.png";
            buo.metadata.Add("foo", "bar");

            BranchLinkProperties lp = new BranchLinkProperties();
            lp.tags.Add("tag1");
            lp.tags.Add("tag2");

            lp.feature = "invite";
            lp.channel = "Twitter";
            lp.stage = "2";
            lp.controlParams.Add("$desktop_url", "http://example.com");

            // The share runs asynchronously. The callback logs the shared link and channel on
            // success. Exceptions thrown while building or starting the share are caught and
            // logged rather than propagated to the UI event.
            Branch.shareLink(buo, lp, "hello there with short url", (parameters, error) => {
                if (error != null) {
                    Debug.LogError("Branch.shareLink failed: " + error);
                }
                else if (parameters != null) {
                    Debug.Log("Branch.shareLink: " + parameters["sharedLink"].ToString() + " " + parameters["sharedChannel"].ToString());
                }
            });
        }
        catch (System.Exception e) {
            Debug.Log(e);
        }
    }

	#endregion

	#region Share

	/// <summary>
	/// Builds an Android ACTION_SEND intent with plain-text type, a fixed subject and the text
	/// "Link: " plus s, then starts it from the current Unity activity so the system share chooser
	/// handles it.
	/// </summary>
	void Share (string s) {
		Debug.Log ("Share message: " + s);
		AndroidJavaClass intentClass = new AndroidJavaClass("android.content.Intent");
		AndroidJavaObject intentObject = new AndroidJavaObject("android.content.Intent");
		intentObject.Call<AndroidJavaObject>("setAction", intentClass.GetStatic<string>("ACTION_SEND"));
		intentObject.Call<AndroidJavaObject>("setType", "text/plain");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_SUBJECT"), "SUBJECT");
		intentObject.Call<AndroidJavaObject>("putExtra", intentClass.GetStatic<string>("EXTRA_TEXT"), "Link: " + s);
		
		AndroidJavaClass unity = new AndroidJavaClass("com.unity3d.player.UnityPlayer");
		AndroidJavaObject currentActivity = unity.GetStatic<AndroidJavaObject>("currentActivity");
		currentActivity.Call("startActivity", intentObject);
	}

	#endregion

	void LoadSceneWithButtonSound(string sceneName) {
		// The click sound is requested before the scene change so every scene-loading button gives
		// the same feedback.
		SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();
		SceneManager.LoadScene(sceneName);
	}

	#region IAP panel

	public void ButtonIAP() {
		Answers.LogCustom("IAP", new Dictionary<string, object>() {
			{"Button", "MainMenu IAP button"}
		});		
		SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();
		iAPPanel.SetActive(true);		
	}

	public void ButtonIAPDone() {
		SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();
		iAPPanel.SetActive(false);
	}

	#endregion

	#region Settings panel

	public void ButtonSettings() {
		Answers.LogCustom("Main sag ust menu", new Dictionary<string, object>() {
			{"Button", "Settings"}
		});
		SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();
		settingsPanel.SetActive(true);
		// Syncs the dropdown with the stored language index before relabelling, so the check below
		// sees the saved choice.
		int currentLangID = EncryptedPlayerPrefs.GetInt("CurrentLanguageID", 0);
		languageDropDown.value = currentLangID;
		List<Dropdown.OptionData> list = languageDropDown.GetComponent<Dropdown>().options;
		// Option index 1 gets its label passed through ArabicFixer so the Arabic script displays
		// correctly, which requires at least two options. The caption is rewritten separately
		// because it still holds the text it showed before the option changed.
		list[1].text = ArabicFixer.Fix("عربى",true,true);
		if (languageDropDown.value == 1) {
			languageDropDown.captionText.text = ArabicFixer.Fix("عربى",true,true);
		}
	}

	public void ButtonSettingsDone() {
		SingletonBehaviour<SoundController>.instance.PlayButtonClickSound();
		settingsPanel.SetActive(false);
	}

	/// <summary>
	/// Flips the stored flag and keeps the icon and the background music volume in step with it. A
	/// missing value counts as on, so the first press turns music off.
	/// </summary>
	public void MusicButtonPressed() {
		int musicOn = EncryptedPlayerPrefs.GetInt("MusicOn", 1);
		if (musicOn == 0) {
			EncryptedPlayerPrefs.SetInt("MusicOn", 1);
			musicButtonImage.sprite = soundOn;
			SingletonBehaviour<BGMusicController>.instance.VolumeOn();
		} else {
			EncryptedPlayerPrefs.SetInt("MusicOn", 0);
			musicButtonImage.sprite = soundOff;
			SingletonBehaviour<BGMusicController>.instance.VolumeOff();
		}
	}

	/// <summary>
	/// Unlike music, only the stored flag and the icon change here. No sound controller is called.
	/// </summary>
	public void SFXButtonPressed() {
		int sfxOn = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
		if (sfxOn == 0) {
			EncryptedPlayerPrefs.SetInt("SFXOn", 1);
			sfxButtonImage.sprite = soundOn;
		} else {
			EncryptedPlayerPrefs.SetInt("SFXOn", 0);
			sfxButtonImage.sprite = soundOff;
		}
	}

	public void OnLanguageDropdownValueChange() {

		Debug.Log("Lang value: " + languageDropDown.value);

		// The dropdown index is passed directly as the language id, so the option order must match
		// LocalizationManager's language numbering.
		LocalizationManager.Instance.SetCurrentLanguage(languageDropDown.value);

		// FindObjectsOfType returns only active objects, so UI text in inactive objects is not
		// refreshed here.
		LocalizationUIText[] lines = FindObjectsOfType(typeof(LocalizationUIText))as LocalizationUIText[];
		foreach(LocalizationUIText line in lines)
		{
			line.ResetLanguage();
		}
	}

	#endregion

	#region #rate panel

	/// <summary>
	/// Children named ButtonStar1 to ButtonStar5 must exist under the panel. With star = 3, stars 1
	/// to 3 get the full sprite and stars 4 and 5 get the empty one.
	/// </summary>
	public void ButtonRate12345stars(int star) {

		for (int i = 1; i <= 5; i++) {
			if (i <= star) {
				ratePanel.transform.Find("ButtonStar" + i).GetComponent<Image>().sprite = ratePopupStarFull;
			} else {
				ratePanel.transform.Find("ButtonStar" + i).GetComponent<Image>().sprite = ratePopupStarEmpty;
			}
		}
		rateStarNo = star;
	}

	/// <summary>
	/// Five stars opens the store page and 1 to 4 stars opens the mail app. Both set -1 so the
	/// popup never shows again. With no star chosen the panel just closes and ShowRatePanel is
	/// unchanged, so RateCheck can show it again on the next menu start.
	/// </summary>
	public void ButtonRatePopupRateUs() {
		if (rateStarNo > 4) {
			EncryptedPlayerPrefs.SetInt("ShowRatePanel", -1);
			Application.OpenURL("market://details?id=com.zalrozo.okcular");
		} else if (rateStarNo > 0 && rateStarNo < 5) {
			EncryptedPlayerPrefs.SetInt("ShowRatePanel", -1);
			SendMail.OpenMailApp();
		}
		ratePanel.SetActive(false);
	}

	public void ButtonRatePopupLater() {
		int nextShow = EncryptedPlayerPrefs.GetInt("ShowRatePanel", 0);
		// Raising the counter by one pushes the next RateCheck threshold up by 3600.
		EncryptedPlayerPrefs.SetInt("ShowRatePanel", nextShow + 1);
		ratePanel.SetActive(false);
	}


	/// <summary>
	/// Declining is final: -1 disables RateCheck from now on.
	/// </summary>
	public void ButtonRatePopupNo() {
		ratePanel.SetActive(false);
		EncryptedPlayerPrefs.SetInt("ShowRatePanel", -1);
	}

	#endregion
}
