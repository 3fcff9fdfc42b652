/*
 * Runs the shop screen. It shows the coin and diamond balances stored in EncryptedPlayerPrefs,
 * keeps each item row's buy button, try button and tick in step with the inventory, and handles
 * purchases, trials and tab switching. Each ButtonBuy method looks up a price, returns early if
 * the item is already owned, then charges coins or diamonds through CoinRemove or DiamondRemove.
 * On a shortfall it either opens the diamonds-for-coins popup, storing the item in the
 * diamond4Coin fields so ButtonDiamond4CoinsPopupYes can finish the purchase, or it opens the IAP
 * panel. Try buttons record the item and its tab index in InventoryController before loading the
 * training scene, and Start reopens that tab on return, while Update handles the Escape key and
 * counts down the timed Chukonu bow.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System;
using System.Collections.Generic;

public class UIShop : SingletonBehaviour<UIShop> {

	#region ınspector
	[SerializeField]
	private GameObject iAPPanel;
	[SerializeField]
	private GameObject diamonds4CoinsPopup;
	[SerializeField]
	private Text coinsText;
	[SerializeField]
	private Text diamondsText;
	/// <summary>
	/// buttonSRs, buttonSpritesPassive, buttonSpritesActive and containers are indexed by tab
	/// number and must each have at least containers.Length entries, since ButtonContainers walks
	/// all of them with one index.
	/// </summary>
	[SerializeField]
	private Image[] buttonSRs;
	[SerializeField]
	private Sprite[] buttonSpritesPassive;
	[SerializeField]
	private Sprite[] buttonSpritesActive;
	[SerializeField]
	private GameObject[] containers;
	/// <summary>
	/// Each category has three parallel arrays (buy button, try button, tick) indexed by enum value
	/// minus one, because entry 0 of each type list has no shop row; for example bow value 2 uses
	/// buyBowButtons[1].
	/// </summary>
	[SerializeField]
	private Button[] buyCharacterButtons;
	[SerializeField]
	private GameObject[] tryCharacterButtons;
	[SerializeField]
	private GameObject[] characterTicks;
	[SerializeField]
	private Button[] buyBowButtons;
	[SerializeField]
	private GameObject[] tryBowButtons;
	[SerializeField]
	private GameObject[] bowTicks;
	/// <summary>
	/// Shows the Chukonu countdown or its expiry text; Update rewrites it every frame while the bow
	/// is owned.
	/// </summary>
	[SerializeField]
	private Text chukonuText;
	[SerializeField]
	private Button[] buyHelmetButtons;
	[SerializeField]
	private GameObject[] tryHelmetButtons;
	[SerializeField]
	private GameObject[] helmetTicks;
	[SerializeField]
	private Button[] buyArmorButtons;
	[SerializeField]
	private GameObject[] tryArmorButtons;
	[SerializeField]
	private GameObject[] armorTicks;
	[SerializeField]
	private Button[] buyArrowPowerButtons;
	[SerializeField]
	private GameObject[] tryArrowButtons;
	[SerializeField]
	private GameObject[] arrowTicks;
	[SerializeField]
	private Button[] buyShieldButtons;
	[SerializeField]
	private GameObject[] tryShieldButtons;
	[SerializeField]
	private GameObject[] shieldTicks;

	/// <summary>
	/// Pending diamonds-for-coins purchase: category name, enum value and diamond cost. A failed
	/// coin purchase writes these and ButtonDiamond4CoinsPopupYes reads them, so the Yes button
	/// always acts on the last item whose purchase failed.
	/// </summary>
	private string diamond4CoinItemTypeString;
	private int diamond4CoinItemTypeInt;
	private int diamond4CoinDcnt;

	#endregion

	/// <summary>
	/// Seconds left on the Chukonu rental, refreshed from InventoryController each frame in Update.
	/// </summary>
	private double chukonuTimeRemaining;

	// Use this for initialization
	void Start()
	{
		// Balances are read from storage rather than cached, matching CoinRemove and
		// DiamondRemove, which also read the stored value on every call.
		int coin = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
		coinsText.text = "" + coin;
		int diamond = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);
		diamondsText.text = "" + diamond;
		// Rows are synced with the inventory before any tab is shown.
		CheckOwnedItems();
		// The ButtonTry methods set ShopReturnCategory before loading the training scene, so
		// coming back reopens the tab of the tried item; 0 (characters) is not reopened here, so
		// the scene's default tab state stays.
		if (InventoryController.instance.ShopReturnCategory > 0)
		{
			ButtonContainers(InventoryController.instance.ShopReturnCategory);
		}
	}

	void Update()
	{
		#region Check Back buttons
		// Escape closes the topmost layer first: the IAP panel, then the diamonds-for-coins popup.
		// It leaves for the main menu only when neither is open.
		if (Input.GetKeyDown(KeyCode.Escape))
		{
			if (iAPPanel.activeSelf)
			{
				ButtonIAPDone();
			}
			else if (diamonds4CoinsPopup.activeSelf)
			{
				ButtonDiamond4CoinsPopupCross();
			}
			else
			{
				SceneManager.LoadScene("MainMenu");
			}
		}
		#endregion

		//chukonu
		if (InventoryController.instance.OwnedBows.Contains(BowType.Chukonu))
		{
			chukonuTimeRemaining = InventoryController.instance.GetChukonuRemainingTime();
			if (chukonuTimeRemaining > 0)
			{
				// TimeSpan splits the seconds into hours, minutes and seconds, each shown with two
				// digits; for example 3725 seconds shows as 01:02:05. Days are not shown.
				TimeSpan t = TimeSpan.FromSeconds(chukonuTimeRemaining);
				chukonuText.text = LocalizationManager.Instance.GetText("CHUKONU_REMAINING_TIME") + "\n" + t.Hours.ToString("00") + ":" + t.Minutes.ToString("00") + ":" + t.Seconds.ToString("00");
				chukonuTimeRemaining -= Time.deltaTime;
			}
			else
			{
				// When the time is up the bow is handed back, and CheckOwnedItems reruns so its
				// row matches the inventory again.
				InventoryController.instance.BowReturn(BowType.Chukonu);
				CheckOwnedItems();
				chukonuText.text = LocalizationManager.Instance.GetText("CHUKONU_EXP");
			}
		}
	}

	/// <summary>
	/// Walks each category's type list from index 1, since entry 0 has no shop row, and sets the
	/// row at i - 1 from ownership. Characters and bows set both states, showing buy and try
	/// buttons again for unowned items. The other four categories only hide buttons and show ticks
	/// for owned items and leave unowned rows as they are.
	/// </summary>
	private void CheckOwnedItems()
	{
		List<CharacterType> characterTypes = InventoryController.instance.AllCharacterTypes;
		List<CharacterType> ownedCharacterTypes = InventoryController.instance.OwnedCharacters;
		for (int i = 1; i < characterTypes.Count; i++)
		{
			if (ownedCharacterTypes.Contains(characterTypes[i]))
			{
				buyCharacterButtons[i - 1].gameObject.SetActive(false);
				tryCharacterButtons[i - 1].SetActive(false);
				characterTicks[i - 1].SetActive(true);
			}
			else
			{
				buyCharacterButtons[i - 1].gameObject.SetActive(true);
				tryCharacterButtons[i - 1].SetActive(true);
				characterTicks[i - 1].SetActive(false);
			}
		}

		List<BowType> bowTypes = InventoryController.instance.AllBowTypes;
		List<BowType> ownedBowTypes = InventoryController.instance.OwnedBows;
		// Bows, helmets and armors stop three entries before the end of their type lists, so those
		// last three entries get no row here; with 10 bow types, i runs from 1 to 6.
		for (int i = 1; i < bowTypes.Count - 3; i++)
		{
			if (ownedBowTypes.Contains(bowTypes[i]))
			{
				buyBowButtons[i - 1].gameObject.SetActive(false);
				tryBowButtons[i - 1].SetActive(false);
				bowTicks[i - 1].SetActive(true);
			}
			else
			{
				buyBowButtons[i - 1].gameObject.SetActive(true);
				tryBowButtons[i - 1].SetActive(true);
				bowTicks[i - 1].SetActive(false);
			}
		}

		List<HelmetType> helmetTypes = InventoryController.instance.AllHelmetTypes;
		List<HelmetType> ownedHelmetTypes = InventoryController.instance.OwnedHelmets;
		for (int i = 1; i < helmetTypes.Count - 3; i++)
		{
			if (ownedHelmetTypes.Contains(helmetTypes[i]))
			{
				buyHelmetButtons[i - 1].gameObject.SetActive(false);
				tryHelmetButtons[i - 1].SetActive(false);
				helmetTicks[i - 1].SetActive(true);
			}
		}

		List<ArmorType> armorTypes = InventoryController.instance.AllArmorTypes;
		List<ArmorType> ownedArmorTypes = InventoryController.instance.OwnedArmors;
		for (int i = 1; i < armorTypes.Count - 3; i++)
		{
			if (ownedArmorTypes.Contains(armorTypes[i]))
			{
				buyArmorButtons[i - 1].gameObject.SetActive(false);
				tryArmorButtons[i - 1].SetActive(false);
				armorTicks[i - 1].SetActive(true);
			}
		}

		List<ArrowType> arrowTypes = InventoryController.instance.AllArrowTypes;
		List<ArrowType> ownedArrowTypes = InventoryController.instance.OwnedArrows;
		for (int i = 1; i < arrowTypes.Count; i++)
		{
			if (ownedArrowTypes.Contains(arrowTypes[i]))
			{
				buyArrowPowerButtons[i - 1].gameObject.SetActive(false);
				tryArrowButtons[i - 1].SetActive(false);
				arrowTicks[i - 1].SetActive(true);
			}
		}

		List<ShieldType> shieldTypes = InventoryController.instance.AllShieldTypes;
		List<ShieldType> ownedShieldtTypes = InventoryController.instance.OwnedShields;
		for (int i = 1; i < shieldTypes.Count; i++)
		{
			if (ownedShieldtTypes.Contains(shieldTypes[i]))
			{
				buyShieldButtons[i - 1].gameObject.SetActive(false);
				tryShieldButtons[i - 1].SetActive(false);
				shieldTicks[i - 1].SetActive(true);
			}
		}
	}

	public void ButtonHome()
	{
		SoundController.instance.PlayButtonClickSound();
		SceneManager.LoadScene("MainMenu");
	}

	/// <summary>
	/// Switches tabs by setting every tab button to its passive sprite and hiding every container,
	/// then highlighting and showing the one at activeIndex, which must be below containers.Length.
	/// Start also calls this, so the click sound plays then too.
	/// </summary>
	public void ButtonContainers(int activeIndex)
	{
		SoundController.instance.PlayButtonClickSound();
		for (int i = 0; i < containers.Length; i++)
		{
			buttonSRs[i].sprite = buttonSpritesPassive[i];
			containers[i].SetActive(false);
		}
		buttonSRs[activeIndex].sprite = buttonSpritesActive[activeIndex];
		containers[activeIndex].SetActive(true);
	}

	/// <summary>
	/// typeInt is the CharacterType value and also the row index plus one. A type that is not in
	/// the switch keeps price 0.
	/// </summary>
	public void ButtonBuyCharacter(int typeInt)
	{
		CharacterType characterType = (CharacterType)typeInt;

		int price = 0;

		switch (characterType)
		{
			case CharacterType.Janissary:
				price = 900;
				break;
			case CharacterType.Bogatyr:
				price = 900;
				break;
			case CharacterType.Templar:
				price = 250000;
				break;
		}

		// The ownership check comes after the price lookup but before any charge, so tapping an
		// owned item costs nothing.
		if (InventoryController.instance.OwnedCharacters.Contains(characterType))
		{
			return;
		}

		// Templar is paid in coins and every other character in diamonds. Short-circuit evaluation
		// means only the matching currency is checked and charged.
		if ((characterType == CharacterType.Templar && CoinRemove(price)) || (characterType != CharacterType.Templar && DiamondRemove(price)))
		{
			SoundController.instance.PlayBuyItemSound();
			InventoryController.instance.CharacterBought(characterType);
			buyCharacterButtons[typeInt - 1].gameObject.SetActive(false);
			tryCharacterButtons[typeInt - 1].SetActive(false);
			characterTicks[typeInt - 1].SetActive(true);

			//FB/A
			Dictionary<string, object> contentCustom = new Dictionary<string, object>();
			// Logs a custom analytics event under "Shop" that names the bought character.
			contentCustom.Add("Buy", "Character_" + characterType.ToString());
			Fabric.Answers.Answers.LogCustom("Shop", contentCustom);
		}
		else
		{
			// A Templar shortfall offers diamonds instead, at one diamond per 250 coins rounded
			// up: 250000 / 250 gives 1000. For the other characters, a diamond shortfall goes
			// straight to the IAP panel.
			if (characterType == CharacterType.Templar)
			{
				SoundController.instance.PlayNotHaveEnoughCoin4ItemSound();
				diamonds4CoinsPopup.SetActive(true);
				diamond4CoinDcnt = Mathf.CeilToInt(price / 250f);
				diamond4CoinItemTypeString = "Character";
				diamond4CoinItemTypeInt = typeInt;
				// The popup's price label is found by the child names Button and then Text, so the
				// popup hierarchy must keep those names.
				diamonds4CoinsPopup.transform.Find("Button").Find("Text").GetComponent<Text>().text = "" + diamond4CoinDcnt;
			}
			else
			{
				ButtonIAP();
			}
		}
	}

	/// <summary>
	/// Prices are in coins. Chukonu has no case and keeps price 0, because it is charged a flat 20
	/// diamonds below.
	/// </summary>
	public void ButtonBuyBow(int typeInt)
	{
		BowType bowType = (BowType)typeInt;

		int price = 0;

		switch (bowType)
		{
			case BowType.Bow1:
				price = 1000;
				break;
			case BowType.Bow2:
				price = 3000;
				break;
			case BowType.Bow3:
				price = 10000;
				break;
			case BowType.Bow4:
				price = 50000;
				break;
			case BowType.Bow5:
				price = 100000;
				break;
			case BowType.SorcererBow:
				price = 150000;
				break;
			case BowType.ElvisBow:
				price = 200000;
				break;
		}

		if (InventoryController.instance.OwnedBows.Contains(bowType))
		{
			return;
		}

		// Chukonu costs 20 diamonds and every other bow costs its coin price; only the matching
		// currency is touched.
		if ((bowType == BowType.Chukonu && DiamondRemove(20)) || (bowType != BowType.Chukonu && CoinRemove(price)))
		{
			SoundController.instance.PlayBuyItemSound();
			InventoryController.instance.BowBought(bowType);
			buyBowButtons[typeInt - 1].gameObject.SetActive(false);
			tryBowButtons[typeInt - 1].SetActive(false);
			bowTicks[typeInt - 1].SetActive(true);

			//FB/A
			Dictionary<string, object> contentCustom = new Dictionary<string, object>();
			contentCustom.Add("Buy", "Bow_" + typeInt);
			Fabric.Answers.Answers.LogCustom("Shop", contentCustom);

			// The rental start is stored under ChukonuStartTime as comma-separated local year,
			// month, day, hour, minute and second. The label starts at a two-hour countdown until
			// Update refreshes it.
			if (bowType == BowType.Chukonu)
			{
				System.DateTime now = System.DateTime.Now;
				string nowStr = now.Year + "," + now.Month + "," + now.Day + "," + now.Hour + "," + now.Minute + "," + now.Second;
				EncryptedPlayerPrefs.SetString("ChukonuStartTime", nowStr);
				chukonuText.text = "Remaining time" + "\n" + "02:00:00";
			}
		}
		else
		{
			// A coin shortfall opens the diamonds-for-coins popup; for example Bow2 at 3000 coins
			// costs 3000 / 250 = 12 diamonds. Running short of diamonds for Chukonu opens the IAP
			// panel instead.
			if (bowType != BowType.Chukonu)
			{
				SoundController.instance.PlayNotHaveEnoughCoin4ItemSound();
				diamonds4CoinsPopup.SetActive(true);
				diamond4CoinDcnt = Mathf.CeilToInt(price / 250f);
				diamond4CoinItemTypeString = "Bow";
				diamond4CoinItemTypeInt = typeInt;
				diamonds4CoinsPopup.transform.Find("Button").Find("Text").GetComponent<Text>().text = "" + diamond4CoinDcnt;
			}
			else
			{
				ButtonIAP();
			}
		}
	}

	/// <summary>
	/// Helmets are always paid in coins, and the flow otherwise matches ButtonBuyBow. A shortfall
	/// always offers the popup; for example TopHat at 300000 coins costs 1200 diamonds.
	/// </summary>
	public void ButtonBuyHelmet(int typeInt)
	{
		Debug.Log("buy helmetttttt");
		HelmetType helmetType = (HelmetType)typeInt;

		int price = 0;

		switch (helmetType)
		{
			case HelmetType.Helmet1:
				price = 1000;
				break;
			case HelmetType.Helmet2:
				price = 3000;
				break;
			case HelmetType.Helmet3:
				price = 10000;
				break;
			case HelmetType.Helmet4:
				price = 50000;
				break;
			case HelmetType.Helmet5:
				price = 100000;
				break;
			case HelmetType.SorcererHat:
				price = 150000;
				break;
			case HelmetType.ElvisWig:
				price = 200000;
				break;
			case HelmetType.TopHat:
				price = 300000;
				break;
			case HelmetType.Sombrero:
				price = 200000;
				break;
			case HelmetType.GreenHat:
				price = 200000;
				break;
			case HelmetType.FootballHelmet:
				price = 100000;
				break;
		}

		if (InventoryController.instance.OwnedHelmets.Contains(helmetType))
		{
			return;
		}

		// If the type has no price entry, price stays 0 and CoinRemove(0) succeeds whenever the
		// stored balance is not negative.
		if (CoinRemove(price))
		{
			SoundController.instance.PlayBuyItemSound();
			InventoryController.instance.HelmetBought(helmetType);
			buyHelmetButtons[typeInt - 1].gameObject.SetActive(false);
			tryHelmetButtons[typeInt - 1].SetActive(false);
			helmetTicks[typeInt - 1].SetActive(true);

			//FB/A
			Dictionary<string, object> contentCustom = new Dictionary<string, object>();
			contentCustom.Add("Buy", "Helmet_" + typeInt);
			Fabric.Answers.Answers.LogCustom("Shop", contentCustom);
		}
		else
		{
			SoundController.instance.PlayNotHaveEnoughCoin4ItemSound();
			diamonds4CoinsPopup.SetActive(true);
			diamond4CoinDcnt = Mathf.CeilToInt(price / 250f);
			diamond4CoinItemTypeString = "Helmet";
			diamond4CoinItemTypeInt = typeInt;
			diamonds4CoinsPopup.transform.Find("Button").Find("Text").GetComponent<Text>().text = "" + diamond4CoinDcnt;
		}
	}

	/// <summary>
	/// Same coin-only flow as ButtonBuyHelmet, using the armor arrays and the popup category
	/// "Armor".
	/// </summary>
	public void ButtonBuyArmor(int typeInt)
	{
		ArmorType armorType = (ArmorType)typeInt;

		int price = 0;

		switch (armorType)
		{
			case ArmorType.Armor1:
				price = 1000;
				break;
			case ArmorType.Armor2:
				price = 3000;
				break;
			case ArmorType.Armor3:
				price = 10000;
				break;
			case ArmorType.Armor4:
				price = 50000;
				break;
			case ArmorType.Armor5:
				price = 100000;
				break;
			case ArmorType.SorcererArmor:
				price = 150000;
				break;
			case ArmorType.ElvisArmor:
				price = 200000;
				break;
		}

		if (InventoryController.instance.OwnedArmors.Contains(armorType))
		{
			return;
		}

		if (CoinRemove(price))
		{
			SoundController.instance.PlayBuyItemSound();
			InventoryController.instance.ArmorBought(armorType);
			buyArmorButtons[typeInt - 1].gameObject.SetActive(false);
			tryArmorButtons[typeInt - 1].SetActive(false);
			armorTicks[typeInt - 1].SetActive(true);

			//FB/A
			Dictionary<string, object> contentCustom = new Dictionary<string, object>();
			contentCustom.Add("Buy", "Armor_" + typeInt);
			Fabric.Answers.Answers.LogCustom("Shop", contentCustom);
		}
		else
		{
			SoundController.instance.PlayNotHaveEnoughCoin4ItemSound();
			diamonds4CoinsPopup.SetActive(true);
			diamond4CoinDcnt = Mathf.CeilToInt(price / 250f);
			diamond4CoinItemTypeString = "Armor";
			diamond4CoinItemTypeInt = typeInt;
			diamonds4CoinsPopup.transform.Find("Button").Find("Text").GetComponent<Text>().text = "" + diamond4CoinDcnt;
		}
	}

	/// <summary>
	/// Coin-only purchase of an arrow power; Flamed at 50000 coins maps to 200 diamonds in the
	/// popup. The analytics label uses the prefix Power_.
	/// </summary>
	public void ButtonBuyArrowPower(int typeInt)
	{
		ArrowType arrowType = (ArrowType)typeInt;

		int price = 0;

		switch (arrowType)
		{
			case ArrowType.Flamed:
				price = 50000;
				break;
			case ArrowType.Strong:
				price = 100000;
				break;
		}

		if (InventoryController.instance.OwnedArrows.Contains(arrowType))
		{
			return;
		}

		if (CoinRemove(price))
		{
			SoundController.instance.PlayBuyItemSound();
			InventoryController.instance.ArrowBought(arrowType);
			buyArrowPowerButtons[typeInt - 1].gameObject.SetActive(false);
			tryArrowButtons[typeInt - 1].SetActive(false);
			arrowTicks[typeInt - 1].SetActive(true);

			//FB/A
			Dictionary<string, object> contentCustom = new Dictionary<string, object>();
			contentCustom.Add("Buy", "Power_" + typeInt);
			Fabric.Answers.Answers.LogCustom("Shop", contentCustom);
		}
		else
		{
			SoundController.instance.PlayNotHaveEnoughCoin4ItemSound();
			diamonds4CoinsPopup.SetActive(true);
			diamond4CoinDcnt = Mathf.CeilToInt(price / 250f);
			diamond4CoinItemTypeString = "Arrow";
			diamond4CoinItemTypeInt = typeInt;
			diamonds4CoinsPopup.transform.Find("Button").Find("Text").GetComponent<Text>().text = "" + diamond4CoinDcnt;
		}
	}

	/// <summary>
	/// Coin-only shield purchase with the same shortfall path; Permeable at 100000 coins maps to
	/// 400 diamonds.
	/// </summary>
	public void ButtonBuyShield(int typeInt)
	{
		ShieldType shieldType = (ShieldType)typeInt;

		int price = 0;

		switch (shieldType)
		{
			case ShieldType.Long:
				price = 50000;
				break;
			case ShieldType.Permeable:
				price = 100000;
				break;
		}

		if (InventoryController.instance.OwnedShields.Contains(shieldType))
		{
			return;
		}

		if (CoinRemove(price))
		{
			SoundController.instance.PlayBuyItemSound();
			InventoryController.instance.ShieldBought(shieldType);
			buyShieldButtons[typeInt - 1].gameObject.SetActive(false);
			tryShieldButtons[typeInt - 1].SetActive(false);
			shieldTicks[typeInt - 1].SetActive(true);

			//FB/A
			Dictionary<string, object> contentCustom = new Dictionary<string, object>();
			contentCustom.Add("Buy", "Shield_" + typeInt);
			Fabric.Answers.Answers.LogCustom("Shop", contentCustom);
		}
		else
		{
			SoundController.instance.PlayNotHaveEnoughCoin4ItemSound();
			diamonds4CoinsPopup.SetActive(true);
			diamond4CoinDcnt = Mathf.CeilToInt(price / 250f);
			diamond4CoinItemTypeString = "Shield";
			diamond4CoinItemTypeInt = typeInt;
			diamonds4CoinsPopup.transform.Find("Button").Find("Text").GetComponent<Text>().text = "" + diamond4CoinDcnt;
		}
	}

	/// <summary>
	/// Completes the pending purchase stored by the last failed coin buy. It charges
	/// diamond4CoinDcnt diamonds, then switches on the category string to record the item and
	/// update its row. The category strings must match those written in the ButtonBuy methods, or
	/// the diamonds are taken with no item granted. Ownership is not rechecked here, and no
	/// analytics event is logged.
	/// </summary>
	public void ButtonDiamond4CoinsPopupYes()
	{
		if (DiamondRemove(diamond4CoinDcnt))
		{
			SoundController.instance.PlayBuyItemSound();
			switch (diamond4CoinItemTypeString)
			{
				case "Character":
					InventoryController.instance.CharacterBought((CharacterType)diamond4CoinItemTypeInt);
					buyCharacterButtons[diamond4CoinItemTypeInt - 1].gameObject.SetActive(false);
					tryCharacterButtons[diamond4CoinItemTypeInt - 1].SetActive(false);
					characterTicks[diamond4CoinItemTypeInt - 1].SetActive(true);
					break;
				case "Bow":
					InventoryController.instance.BowBought((BowType)diamond4CoinItemTypeInt);
					buyBowButtons[diamond4CoinItemTypeInt - 1].gameObject.SetActive(false);
					tryBowButtons[diamond4CoinItemTypeInt - 1].SetActive(false);
					bowTicks[diamond4CoinItemTypeInt - 1].SetActive(true);
					break;
				case "Helmet":
					InventoryController.instance.HelmetBought((HelmetType)diamond4CoinItemTypeInt);
					buyHelmetButtons[diamond4CoinItemTypeInt - 1].gameObject.SetActive(false);
					tryHelmetButtons[diamond4CoinItemTypeInt - 1].SetActive(false);
					helmetTicks[diamond4CoinItemTypeInt - 1].SetActive(true);
					break;
				case "Armor":
					InventoryController.instance.ArmorBought((ArmorType)diamond4CoinItemTypeInt);
					buyArmorButtons[diamond4CoinItemTypeInt - 1].gameObject.SetActive(false);
					tryArmorButtons[diamond4CoinItemTypeInt - 1].SetActive(false);
					armorTicks[diamond4CoinItemTypeInt - 1].SetActive(true);
					break;
				case "Arrow":
					InventoryController.instance.ArrowBought((ArrowType)diamond4CoinItemTypeInt);
					buyArrowPowerButtons[diamond4CoinItemTypeInt - 1].gameObject.SetActive(false);
					tryArrowButtons[diamond4CoinItemTypeInt - 1].SetActive(false);
					arrowTicks[diamond4CoinItemTypeInt - 1].SetActive(true);
					break;
				case "Shield":
					InventoryController.instance.ShieldBought((ShieldType)diamond4CoinItemTypeInt);
					buyShieldButtons[diamond4CoinItemTypeInt - 1].gameObject.SetActive(false);
					tryShieldButtons[diamond4CoinItemTypeInt - 1].SetActive(false);
					shieldTicks[diamond4CoinItemTypeInt - 1].SetActive(true);
					break;
			}
			// The popup closes only when the purchase succeeds.
			ButtonDiamond4CoinsPopupCross();

		}
		else
		{
			// With too few diamonds the IAP panel opens on top of the popup, which stays open;
			// Escape then closes the panel first.
			ButtonIAP();
		}
	}

	public void ButtonDiamond4CoinsPopupCross()
	{
		diamonds4CoinsPopup.SetActive(false);
	}

	/// <summary>
	/// Each ButtonTry method first clears every trial slot, so only one item is previewed. It then
	/// stores the item and its tab index (0 to 5, matching containers) for Start to reopen on
	/// return, and loads the training scene.
	/// </summary>
	public void ButtonTryCharacter(int typeInt)
	{
		ResetAllTryItems();
		InventoryController.instance.TryCharacter = (CharacterType)typeInt;
		InventoryController.instance.ShopReturnCategory = 0;
		SceneManager.LoadScene("Training");
	}

	public void ButtonTryBow(int typeInt)
	{
		ResetAllTryItems();
		InventoryController.instance.TryBow = (BowType)typeInt;
		InventoryController.instance.ShopReturnCategory = 1;
		SceneManager.LoadScene("Training");
	}

	public void ButtonTryHelmet(int typeInt)
	{
		ResetAllTryItems();
		InventoryController.instance.TryHelmet = (HelmetType)typeInt;
		InventoryController.instance.ShopReturnCategory = 2;
		SceneManager.LoadScene("Training");
	}

	public void ButtonTryArmor(int typeInt)
	{
		ResetAllTryItems();
		InventoryController.instance.TryArmor = (ArmorType)typeInt;
		InventoryController.instance.ShopReturnCategory = 3;
		SceneManager.LoadScene("Training");
	}

	public void ButtonTryArrow(int typeInt)
	{
		ResetAllTryItems();
		InventoryController.instance.TryArrow = (ArrowType)typeInt;
		InventoryController.instance.ShopReturnCategory = 4;
		SceneManager.LoadScene("Training");
	}

	public void ButtonTryShield(int typeInt)
	{
		ResetAllTryItems();
		InventoryController.instance.TryShield = (ShieldType)typeInt;
		InventoryController.instance.ShopReturnCategory = 5;
		SceneManager.LoadScene("Training");
	}

	/// <summary>
	/// Puts all six trial slots back to their Standard values.
	/// </summary>
	private void ResetAllTryItems()
	{
		InventoryController.instance.TryCharacter = CharacterType.Standard;
		InventoryController.instance.TryBow = BowType.Standard;
		InventoryController.instance.TryHelmet = HelmetType.Standard;
		InventoryController.instance.TryArmor = ArmorType.Standard;
		InventoryController.instance.TryArrow = ArrowType.Standard;
		InventoryController.instance.TryShield = ShieldType.Standard;
	}

	/// <summary>
	/// Logs an analytics event each time the IAP panel opens, whether from a button or from a
	/// failed diamond purchase.
	/// </summary>
	public void ButtonIAP()
	{
		//FB/A
		Dictionary<string, object> contentCustom = new Dictionary<string, object>();
		contentCustom.Add("Button", "Shop IAP button");
		Fabric.Answers.Answers.LogCustom("IAP", contentCustom);

		SoundController.instance.PlayButtonClickSound();
		iAPPanel.SetActive(true);
	}

	public void ButtonIAPDone()
	{
		SoundController.instance.PlayButtonClickSound();
		iAPPanel.SetActive(false);
	}

	/// <summary>
	/// Adds n to the stored coin balance and refreshes the label. Unlike CoinRemove, it does not
	/// touch the coins-spent total.
	/// </summary>
	public void CoinAdd(int n)
	{
		int coin = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
		coin += n;
		coinsText.text = "" + coin;
		EncryptedPlayerPrefs.SetInt("CoinCount", coin);
	}

	/// <summary>
	/// Spends n coins only if the stored balance covers it. With 900 coins, CoinRemove(1000)
	/// returns false and changes nothing, while CoinRemove(900) leaves 0, saves it and adds 900 to
	/// the coins-spent total. Callers play the buy sound.
	/// </summary>
	public bool CoinRemove(int n)
	{
		int coin = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
		if (coin >= n)
		{
			coin -= n;
			coinsText.text = "" + coin;
			EncryptedPlayerPrefs.SetInt("CoinCount", coin);
			InventoryController.instance.Add2CoinsSpent(n);
			return true;
		}
		else
		{
			return false;
		}
	}

	/// <summary>
	/// Diamond counterpart of CoinRemove that also plays the diamond spend sound; it keeps no spent
	/// total.
	/// </summary>
	bool DiamondRemove(int n)
	{
		int diamond = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);
		if (diamond >= n)
		{
			diamond -= n;
			EncryptedPlayerPrefs.SetInt("DiamondCount", diamond);
			diamondsText.text = "" + diamond;
			SoundController.instance.PlayDiamondSpend();
			return true;
		}
		else
		{
			return false;
		}
	}
}
