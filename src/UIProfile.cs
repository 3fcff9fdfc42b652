using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

/// <summary>
/// Drives the profile screen. At Start it shows the equipped items from InventoryController, fills
/// statistics from EncryptedPlayerPrefs and restores the sound toggles. Sprite arrays are indexed
/// by each item type's enum value. Tab buttons show one container and dim items the player does not
/// own. Equip buttons store the choice in InventoryController and update the preview sprites.
/// Escape or the home button returns to MainMenu.
/// </summary>
public class UIProfile : SingletonBehaviour<UIProfile>
{
	[SerializeField] private GameObject menuMusic;
	[SerializeField] private Toggle musicToggle;
	[SerializeField] private Toggle sfxToggle;

	[SerializeField] private Text CoinsSpentText;
	[SerializeField] private Text HoursPlayedText;

	[SerializeField] private Text SingleMaxKillText;
	[SerializeField] private Text SingleTotalKillText;
	[SerializeField] private Text SingleTotalDeathsText;
	[SerializeField] private Text SingleKillDeathRatioText;

	[SerializeField] private Text MultiTotalKillText;
	[SerializeField] private Text MultiTotalDeathsText;
	[SerializeField] private Text MultiKillDeathRatioText;

	/// <summary>
	/// These four arrays go together by tab index; the others must be at least as long as
	/// containers.
	/// </summary>
	[SerializeField] private Image[] buttonImages;
	[SerializeField] private Sprite[] normalSprites;
	[SerializeField] private Sprite[] pressedSprites;
	[SerializeField] private GameObject[] containers;

	[SerializeField] private GameObject arrowFireAnim;
	[SerializeField] private GameObject arrowStrongAnim;
	[SerializeField] private SpriteRenderer arrowSR;
	/// <summary>
	/// Indexed by bow type, not arrow type, alongside bowSprites and sadakSprites.
	/// </summary>
	[SerializeField] private Sprite[] arrowSprites;
	public Sprite[] ArrowSprites {
		get { return arrowSprites; }
	}

	[SerializeField] private SpriteRenderer bowSR;
	[SerializeField] private Sprite[] bowSprites;

	[SerializeField] private SpriteRenderer sadakSR;
	[SerializeField] private Sprite[] sadakSprites;

	[SerializeField] private SpriteRenderer helmetSR;
	[SerializeField] private Sprite[] helmetSprites;

	[SerializeField] private SpriteRenderer armorSR;
	[SerializeField] private Sprite[] armorSprites;

	[SerializeField] private SpriteRenderer shieldSR;
	[SerializeField] private Sprite[] shieldSprites;

	private void Start()
	{
		GetCurrentItems();
		SetStatistics();

		// A missing entry counts as on; only a stored 0 turns a toggle off, and assigning isOn
		// fires its onValueChanged listeners.
		int mOn = EncryptedPlayerPrefs.GetInt("MusicOn", 1);
		if (mOn == 0) {
			musicToggle.isOn = false;
		}

		int sOn = EncryptedPlayerPrefs.GetInt("SFXOn", 1);
		if (sOn == 0) {
			sfxToggle.isOn = false;
		}
	}

	private void Update()
	{
		if (Input.GetKeyDown(KeyCode.Escape)) {
			SceneManager.LoadScene("MainMenu");
		}
	}

	private void GetCurrentItems()
	{
		// The bow choice sets three sprites together, so every BowType value needs an entry in all
		// three arrays.
		int index = (int)InventoryController.instance.CurrentBow;
		bowSR.sprite = bowSprites[index];
		arrowSR.sprite = arrowSprites[index];
		sadakSR.sprite = sadakSprites[index];
		
		index = (int)InventoryController.instance.CurrentHelmet;
		helmetSR.sprite = helmetSprites[index];
		
		index = (int)InventoryController.instance.CurrentArmor;
		armorSR.sprite = armorSprites[index];
		
		index = (int)InventoryController.instance.CurrentShield;
		shieldSR.sprite = shieldSprites[index];

		ArrowType at = InventoryController.instance.CurrentArrow;
		// Only Flamed and Strong turn an animation on, and Start never turns either off.
		if (at == ArrowType.Flamed) {
			arrowFireAnim.SetActive(true);
		}else if (at == ArrowType.Strong) {
			arrowStrongAnim.SetActive(true);
		}
	}

	private void SetStatistics()
	{
		int cSpent = EncryptedPlayerPrefs.GetInt("CoinsSpent", 0);
		CoinsSpentText.text = LocalizationManager.Instance.GetText("COINS_SPENT") + cSpent;

		// The stored value is seconds, shown as total hours, so 90061 seconds shows as 25:01:01.
		int hPlayed = EncryptedPlayerPrefs.GetInt("HoursPlayed", 0);
		Debug.Log("hp: " + hPlayed);
		TimeSpan tsp = TimeSpan.FromSeconds(hPlayed);
		string hps = string.Format("{0:D2}:{1:D2}:{2:D2}", (int)tsp.TotalHours, tsp.Minutes, tsp.Seconds);
		HoursPlayedText.text = LocalizationManager.Instance.GetText("HOURS_PLAYED") + hps;

		int killStreak = EncryptedPlayerPrefs.GetInt("SingleMaxKillStreak", 0);
		SingleMaxKillText.text = LocalizationManager.Instance.GetText("MAX_KILL_STREAK") + killStreak;

		int kills = EncryptedPlayerPrefs.GetInt("SingleTotalKills", 0);
		SingleTotalKillText.text = LocalizationManager.Instance.GetText("TOTAL_KILLS") + kills;

		int deaths = EncryptedPlayerPrefs.GetInt("SingleTotalDeaths", 0);
		SingleTotalDeathsText.text = LocalizationManager.Instance.GetText("TOTAL_DEATHS") + deaths;

		// Integer division truncates: 2 kills and 1 death give 200 / 3 = 66%. With no kills and no
		// deaths the rate stays 0%.
		int ratio = 0;
		if (kills+deaths != 0) {
			ratio = (100*kills) / (kills+deaths);
		}
		SingleKillDeathRatioText.text = LocalizationManager.Instance.GetText("SUCCESS_RATE") + ratio+"%";

		int mKills = EncryptedPlayerPrefs.GetInt("MultiTotalKills", 0);
		MultiTotalKillText.text = LocalizationManager.Instance.GetText("TOTAL_KILLS") + mKills;

		int mDeaths = EncryptedPlayerPrefs.GetInt("MultiTotalDeaths", 0);
		MultiTotalDeathsText.text = LocalizationManager.Instance.GetText("TOTAL_DEATHS") + mDeaths;

		int mRatio = 0;
		if (mKills+mDeaths != 0) {
			mRatio = (100*mKills) / (mKills+mDeaths);
		}
		MultiKillDeathRatioText.text = LocalizationManager.Instance.GetText("SUCCESS_RATE") + mRatio+"%";
	}

	public void ButtonHome()
	{
		// LoadScene takes effect in the next frame, so the click sound is still requested from
		// this scene.
		SceneManager.LoadScene("MainMenu");
		SoundController.instance.PlayButtonClickSound();
	}

	public void ButtonContainers(int activeIndex)
	{
		// Every tab is hidden and its button reset before the chosen one is shown.
		for (int i = 0; i < containers.Length; i++) {
			containers[i].SetActive(false);
			buttonImages[i].sprite = normalSprites[i];
		}

		GameObject container = containers[activeIndex];
		container.SetActive(true);
		buttonImages[activeIndex].sprite = pressedSprites[activeIndex];

		// Child i is taken as enum value i of that tab's item type. The child order must therefore
		// follow the enum order.
		for (int i = 0; i < container.transform.childCount; i++) {
			GameObject go = container.transform.GetChild(i).gameObject;
			bool itemLocked = false;
			// Tabs 0 to 5 are characters, bows, helmets, armors, arrows and shields; any other
			// index locks nothing.
			switch (activeIndex) {
			case 0:
				CharacterType ct = (CharacterType)i;
				if (!InventoryController.instance.OwnedCharacters.Contains(ct)) {
					itemLocked = true;
				}
				break;
			case 1:
				BowType bowt = (BowType)i;
				if (!InventoryController.instance.OwnedBows.Contains(bowt)) {
					itemLocked = true;
				}
				break;
			case 2:
				HelmetType ht = (HelmetType)i;
				if (!InventoryController.instance.OwnedHelmets.Contains(ht)) {
					itemLocked = true;
				}
				break;
			case 3:
				ArmorType at = (ArmorType)i;
				if (!InventoryController.instance.OwnedArmors.Contains(at)) {
					itemLocked = true;
				}
				break;
			case 4:
				ArrowType art = (ArrowType)i;
				if (!InventoryController.instance.OwnedArrows.Contains(art)) {
					itemLocked = true;
				}
				break;
			case 5:
				ShieldType rt = (ShieldType)i;
				if (!InventoryController.instance.OwnedShields.Contains(rt)) {
					itemLocked = true;
				}
				break;
			}
			// Only locking is done here: the Button is disabled and the Image set to 20% alpha.
			if (itemLocked) {
				go.GetComponent<Button>().enabled = false;
				go.GetComponent<Image>().color = new Color(1f, 1f, 1f, .2f);
			}
		}
		SoundController.instance.PlayButtonClickSound();
	}

	public void ButtonCharacters(int index)
	{
		// Character 0 uses the first sprite of each array. Other characters read fixed offsets:
		// character 1 shows bow, arrow and sadak 9, armor 8 and helmet 12. The shield is left as
		// it is.
		if (index == 0) {	// Robin
			bowSR.sprite = bowSprites[0];
			arrowSR.sprite = arrowSprites[0];
			sadakSR.sprite = sadakSprites[0];
			armorSR.sprite = armorSprites[0];
			helmetSR.sprite = helmetSprites[0];
		} else {
			bowSR.sprite = bowSprites[index+8];
			arrowSR.sprite = arrowSprites[index+8];
			sadakSR.sprite = sadakSprites[index+8];
			armorSR.sprite = armorSprites[index+7];
			helmetSR.sprite = helmetSprites[index+11];
		}
		// Only the character is stored; the bow, helmet and armor stored in InventoryController do
		// not change.
		InventoryController.instance.SetCurrentCharacter((CharacterType)index);
		SoundController.instance.PlayButtonClickSound();
	}

	public void ButtonBows(int index)
	{
		// Any bow but 8 first resets a non-Standard character to character 0, then overwrites the
		// bow, arrow and sadak sprites that reset set.
		if (index != 8) {
			if (InventoryController.instance.CurrentCharacter != CharacterType.Standard) {
				ButtonCharacters(0);
			}
		}
		bowSR.sprite = bowSprites[index];
		arrowSR.sprite = arrowSprites[index];
		sadakSR.sprite = sadakSprites[index];
		InventoryController.instance.SetCurrentBow((BowType)index);
		SoundController.instance.PlayButtonClickSound();
	}

	public void ButtonHelmets(int index)
	{
		// The character reset runs first, so the chosen helmet sprite replaces the one
		// ButtonCharacters(0) set.
		if (InventoryController.instance.CurrentCharacter != CharacterType.Standard) {
			ButtonCharacters(0);
		}
		helmetSR.sprite = helmetSprites[index];
		InventoryController.instance.SetCurrentHelmet((HelmetType)index);
		SoundController.instance.PlayButtonClickSound();
	}

	public void ButtonArmors(int index)
	{
		// The character reset runs first, so the chosen armor sprite replaces the one
		// ButtonCharacters(0) set.
		if (InventoryController.instance.CurrentCharacter != CharacterType.Standard) {
			ButtonCharacters(0);
		}
		armorSR.sprite = armorSprites[index];
		InventoryController.instance.SetCurrentArmor((ArmorType)index);
		SoundController.instance.PlayButtonClickSound();
	}

	public void ButtonArrowPowers(int index)
	{
		InventoryController.instance.SetCurrentArrow((ArrowType)index);
		SoundController.instance.PlayButtonClickSound();

		// Index 1 shows the fire animation and index 2 the strong one. Any other index hides both,
		// so at most one is active.
		if (index == 1) {
			arrowFireAnim.SetActive(true);
		}else {
			arrowFireAnim.SetActive(false);
		}

		if (index == 2) {
			arrowStrongAnim.SetActive(true);
		}else {
			arrowStrongAnim.SetActive(false);
		}
	}

	public void ButtonShields(int index)
	{
		// Unlike helmets and armors, a shield choice leaves the current character as it is.
		shieldSR.sprite = shieldSprites[index];
		InventoryController.instance.SetCurrentShield((ShieldType)index);
		SoundController.instance.PlayButtonClickSound();
	}
}
