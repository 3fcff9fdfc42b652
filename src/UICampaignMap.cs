/*
 * Runs the campaign map screen. It shows coin and diamond balances, reveals map pages whose fog
 * has been opened, and finds each town's child objects by name so it can show the state that
 * matches the unlocked level. Start must call SetPagesAndFogs before SetVariables, because the
 * name lookups only find objects on active pages; InitializeLevels then reads the arrays
 * SetVariables fills. Popups share fields: ButtonLevel stores the chosen town for the replay and
 * auto-collect buttons, and ButtonInstantExplore stores the fog and price for
 * ButtonInstantExploreYes. Coins and diamonds are read from EncryptedPlayerPrefs and written back
 * at once, and the on-screen text is updated with them.
 */
using System;
using System.Collections.Generic;
using Fabric.Answers;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class UICampaignMap : SingletonBehaviour<UICampaignMap>
{
    /// <summary>
    /// pages is indexed by fog number, so opening fog i shows pages[i]. It therefore needs at least
    /// fogs.Length + 1 entries, while fogUnlockBoards is parallel to fogs at index i - 1.
    /// </summary>
    [SerializeField] GameObject[] pages;
    [SerializeField] RectTransform contentRT;
    [SerializeField] private GameObject[] fogs;
    [SerializeField] private GameObject[] fogUnlockBoards;
    [SerializeField] private GameObject fightAgainPopup;
    [SerializeField] private GameObject autoCollectButton;
    [SerializeField] private GameObject autoCollectTick;
    [SerializeField] private GameObject autoCollectInfoPopup;
    [SerializeField] private GameObject instantExplorePopup;
    [SerializeField] private GameObject autoColCoinsPopup;
    [SerializeField] private Text autoColCoinsPopupText;
    [SerializeField] private Text coinText;
    [SerializeField] private Text diamondsText;
    [SerializeField] private GameObject coinPrefab;
    [SerializeField] private RectTransform coinPlace;
    [SerializeField] private GameObject diamondPrefab;
    [SerializeField] private RectTransform diamondPlace;
    [SerializeField] private GameObject iAPPanel;

    /// <summary>
    /// These arrays are indexed by town number from 1 to townCount - 1; slot 0 is left null.
    /// </summary>
    private GameObject[] towns;
    private GameObject[] townFires;
    private GameObject[] townCoinPopup;
    private GameObject[] townSliders;
    private GameObject[] nextTownImage;
    private GameObject[] magnetImage;
    /// <summary>
    /// SetVariables overwrites this with the tagged town count plus one, so that town numbers can
    /// be used directly as indexes.
    /// </summary>
    private int townCount = 6;
    /// <summary>
    /// Set by ButtonLevel when a cleared town is tapped. The replay and auto-collect buttons read
    /// this value, not their own parameters.
    /// </summary>
    private int fightAgainLevel = 1;
    /// <summary>
    /// Holds the fog number and diamond price between ButtonInstantExplore and
    /// ButtonInstantExploreYes.
    /// </summary>
    private int instantExploreFogNo;
    private int dNeed2InstantExplore;
    /// <summary>
    /// Sum of offline auto-collected coins; it is credited only when the popup's OK button is
    /// pressed.
    /// </summary>
    private int totalAutoCollCoins;

    public GameObject[] TownCoinPopup
    {
        get
        {
            return townCoinPopup;
        }
    }

    void Start()
    {
        int coin = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
        coinText.text = "" + coin;

        int dia = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);
        diamondsText.text = "" + dia;

        SetPagesAndFogs();        
        SetVariables();
        InitializeLevels();

        StartCoroutine(_CheckAutoCollectTotal());
    }

    void Update ()
    {
        if (Input.GetKeyDown (KeyCode.Escape))
        {
            ButtonHome();
        }		
	}

    public void ButtonHome()
    {
        SoundController.instance.PlayButtonClickSound(0f);
        SceneManager.LoadScene("MainMenu");
    }

    private System.Collections.IEnumerator _CheckAutoCollectTotal ()
    {
        // Sums the RewardTimer values after a 1.5 second wait, so it counts whatever the timers
        // hold at that moment.
        yield return new WaitForSeconds(1.5f);

        totalAutoCollCoins = 0;
        for (int i = 0; i < townSliders.Length; i++)
        {
            // Skips null slots, including slot 0, which SetVariables never fills.
            if (townSliders[i])
            {
                // Passing true includes inactive children, so the timers of hidden sliders are
                // counted too.
                totalAutoCollCoins += townSliders[i].GetComponentInChildren<RewardTimer>(true).AutoCollectedCoins;
            }
        }

        // The popup appears only for a positive total; nothing is credited yet.
        if (totalAutoCollCoins > 0)
        {
            autoColCoinsPopup.SetActive(true);
            autoColCoinsPopupText.text = LocalizationManager.Instance.GetText("AUTO_COLLECT_MESSAGE_1") + totalAutoCollCoins + LocalizationManager.Instance.GetText("AUTO_COLLECT_MESSAGE_2");
        }
    }

    public void ButtonAutoColCoinsPopupOK ()
    {
        CoinAdd(totalAutoCollCoins);
        // The coin animation starts from the popup text's position, because no town is involved
        // here.
        StartCoroutine(_CoinAddAnim(autoColCoinsPopupText.transform.position));
        autoColCoinsPopup.SetActive(false);
    }

    private void SetPagesAndFogs()
    {
        // Fog numbers start at 1. The key "CampaignFogUnlock{i}Open" equal to 1 means the fog was
        // opened.
        for (int i = 1; i <= fogs.Length; i++)
        {
            int isFogOpen = EncryptedPlayerPrefs.GetInt("CampaignFogUnlock" + (i) + "Open", 0);

            if (isFogOpen == 1)
            {
                fogs[i-1].SetActive(false);
                fogUnlockBoards[i - 1].SetActive(false);
                pages[i].SetActive(true);
                // Each opened fog adds one 1920-wide page: fog 1 gives 3840 (two pages), fog 5
                // gives 11520 (six). The loop runs upward, so the highest opened fog sets the
                // final width and scrolls the content left by that many screen widths.
                if (i == 1)
                {
                    contentRT.sizeDelta = new Vector2(3840, 0);
                    contentRT.position = new Vector3(-Screen.width, contentRT.position.y, contentRT.position.z);
                } else if (i == 2)
                {
                    contentRT.sizeDelta = new Vector2(5760, 0);
                    contentRT.position = new Vector3(-Screen.width * 2, contentRT.position.y, contentRT.position.z);
                }
                else if (i == 3)
                {
                    contentRT.sizeDelta = new Vector2(7680, 0);
                    contentRT.position = new Vector3(-Screen.width * 3, contentRT.position.y, contentRT.position.z);
                }
                else if (i == 4)
                {
                    contentRT.sizeDelta = new Vector2(9600, 0);
                    contentRT.position = new Vector3(-Screen.width * 4, contentRT.position.y, contentRT.position.z);
                }
                else if (i == 5)
                {
                    contentRT.sizeDelta = new Vector2(11520, 0);
                    contentRT.position = new Vector3(-Screen.width * 5, contentRT.position.y, contentRT.position.z);
                }

            }
            else
            {

                // An unopened fog stays visible, and its unlock board shows only when
                // "CampaignFogUnlockScreen{i}" is 1.
                int isFogActive = EncryptedPlayerPrefs.GetInt("CampaignFogUnlockScreen" + (i), 0);

                fogs[i - 1].SetActive(true);
                if (isFogActive == 1)
                {
                    fogUnlockBoards[i - 1].SetActive(true);
                }
                
            }
        }
    }

    private void SetVariables()
    {
        // FindGameObjectsWithTag and GameObject.Find only return active objects, so towns on
        // hidden pages are not counted. OpenFog reruns this method after showing a page. Each town
        // named "Town-i" must have the children FireUIAnim{i}, Coin{i}, Slider{i},
        // NextTownImage{i} and MagnetImage{i}; a missing child makes .gameObject throw.
        townCount = GameObject.FindGameObjectsWithTag("Town").Length + 1;
        towns = new GameObject[townCount];
        townFires = new GameObject[townCount];
        townCoinPopup = new GameObject[townCount];
        townSliders = new GameObject[townCount];
        nextTownImage = new GameObject[townCount];
        magnetImage = new GameObject[townCount];
        for (int i = 1; i < townCount; i++)
        {
            // Towns
            GameObject town = GameObject.Find("Town-" + i);
            towns[i] = town;

            // Fires
            GameObject fireOnTown = town.transform.Find("FireUIAnim" + i).gameObject;
            townFires[i] = fireOnTown;

            // Coins
            GameObject coin = town.transform.Find("Coin" + i).gameObject;
            townCoinPopup[i] = coin;

            // Slider
            GameObject slider = town.transform.Find("Slider" + i).gameObject;
            townSliders[i] = slider;

            // Next town image
            GameObject nextTownImg = town.transform.Find("NextTownImage" + i).gameObject;
            nextTownImage[i] = nextTownImg;

            // magnet
            GameObject magnetImg = town.transform.Find("MagnetImage" + i).gameObject;
            magnetImage[i] = magnetImg;
        }
    }

    void InitializeLevels()
    {
        // The default of 1 keeps the first town playable on a fresh save.
        int potentialUnlockedLevel = EncryptedPlayerPrefs.GetInt("CampaignUnlockedLevel", 1);

        for (int i = 1; i < towns.Length; i++)
        {
            // Towns fall into three cases. With an unlocked level of 3, towns 1 and 2 are cleared
            // (slider shown, fire and next marker hidden), town 3 is current (fire and next marker
            // shown), and town 4 and above are locked (button disabled, fire shown).
            if (i <= potentialUnlockedLevel)
            {
                towns[i].GetComponent<Button>().enabled = true;

                if (i < potentialUnlockedLevel)
                {
                    townSliders[i].SetActive(true);
                    townFires[i].SetActive(false);
                    nextTownImage[i].SetActive(false);
                }
                else
                {
                    townFires[i].SetActive(true);
                    nextTownImage[i].SetActive(true);
                }

                // The magnet icon marks towns that bought auto-collect in ButtonAutoCollectYes.
                int autoCollectLevel = EncryptedPlayerPrefs.GetInt("CampaignAutoCollectLevel" + i, 0);
                if (autoCollectLevel == 1) {
                    magnetImage[i].SetActive(true);
                }
            }
            else
            {
                towns[i].GetComponent<Button>().enabled = false;
                townFires[i].SetActive(true);
                nextTownImage[i].SetActive(false);
            }
        }
    }

    public void OpenFog(int fogNo)
    {
        fogs[fogNo - 1].SetActive(false);
        fogUnlockBoards[fogNo - 1].SetActive(false);
        // Saving the open flag lets SetPagesAndFogs restore this state on the next visit. Unlike
        // that method, this one widens the content but does not move it.
        EncryptedPlayerPrefs.SetInt("CampaignFogUnlock" + (fogNo) + "Open", 1);
        pages[fogNo].SetActive(true);

        if (fogNo == 1)
        {
            contentRT.sizeDelta = new Vector2(3840, 0);
        }
        else if (fogNo == 2)
        {
            contentRT.sizeDelta = new Vector2(5760, 0);
        }
        else if (fogNo == 3)
        {
            contentRT.sizeDelta = new Vector2(7680, 0);
        }
        else if (fogNo == 4)
        {
            contentRT.sizeDelta = new Vector2(9600, 0);
        }
        else if (fogNo == 5)
        {
            contentRT.sizeDelta = new Vector2(11520, 0);
        }

        // The towns on the newly shown page are only found now that it is active, so the arrays
        // and level states are rebuilt.
        SetVariables();
        InitializeLevels();
    }

    public void ButtonLevel(int levelNo)
    {
        // An active coin popup means a reward is ready. Its amount is parsed from the "Text"
        // child, and Int32.Parse throws if that text is not an integer.
        if (townCoinPopup[levelNo].activeSelf)
        {
            int amount = Int32.Parse(townCoinPopup[levelNo].transform.Find("Text").GetComponent<Text>().text);
            CoinAdd(amount);
            StartCoroutine(_CoinAddAnim(levelNo));
            ResetCoinTimer(levelNo);
        }
        else
        {
            // A town below the unlocked level is a replay and opens the fight-again popup.
            // Otherwise the game starts the level; locked towns have their Button disabled, so
            // this path normally only sees the current town.
            if (levelNo < EncryptedPlayerPrefs.GetInt("CampaignUnlockedLevel", 1))
            {
                fightAgainPopup.SetActive(true);
                fightAgainLevel = levelNo;

                int autoCollectLevel = EncryptedPlayerPrefs.GetInt("CampaignAutoCollectLevel" + levelNo, 0);
                if (autoCollectLevel == 1)
                {
                    autoCollectTick.SetActive(true);
                    autoCollectButton.SetActive(false);
                } else
                {
                    autoCollectTick.SetActive(false);
                    autoCollectButton.SetActive(true);
                }
            }
            else
            {
                // The level is passed to the next scene through InventoryController before the
                // scene loads.
                InventoryController.instance.CampaignMode = true;
                InventoryController.instance.CampaignLevel = levelNo;
                SceneManager.LoadScene("SingleMain");
            }
        }
    }

    public void ButtonIAP()
    {
        Answers.LogCustom("IAP", new Dictionary<string, object> { { "Button", "CampaignMap IAP button" }});
        SoundController.instance.PlayButtonClickSound(0f);
        iAPPanel.SetActive(true);
    }

    public void ButtonIAPDone()
    {
        SoundController.instance.PlayButtonClickSound(0f);
        iAPPanel.SetActive(false);
    }

    public void ButtonInstantExplore(int fogNo)
    {
        instantExploreFogNo = fogNo;
        instantExplorePopup.SetActive(true);
        // GetRemainingTime returns -1 when no start time is stored. The cast truncates, so -1
        // becomes 0 diamonds. The price is one diamond per 900 seconds: 3600 s left costs 4, and
        // 899 s costs 0.
        double remainingTime = GetRemainingTime(fogNo);
        dNeed2InstantExplore = (int) (remainingTime / 900);
        instantExplorePopup.transform.Find("Text").GetComponent<Text>().text = LocalizationManager.Instance.GetText("INSTANT_EXPLORE_MESSAGE_1") + dNeed2InstantExplore + LocalizationManager.Instance.GetText("INSTANT_EXPLORE_MESSAGE_2");
        instantExplorePopup.transform.Find("Button").Find("Text").GetComponent<Text>().text = "" + dNeed2InstantExplore;
    }

    private double GetRemainingTime(int fogNo)
    {
        // Exploration finishes 86400 seconds (24 hours) after the stored start time.
        var finishTimeSeconds = 86400;
        string startTime = EncryptedPlayerPrefs.GetString("CampaignFogUnlock" + fogNo + "StartTime", string.Empty);
        if (startTime != string.Empty)
        {
            string[] numbers = startTime.Split(new string[] { "," }, StringSplitOptions.None);
            // The stored value must be six comma-separated integers (year, month, day, hour,
            // minute, second), the same layout SetLevelStartTime writes. It is compared with local
            // time from DateTime.Now.
            DateTime time = new DateTime(Int32.Parse(numbers[0]), Int32.Parse(numbers[1]), Int32.Parse(numbers[2]), Int32.Parse(numbers[3]), Int32.Parse(numbers[4]), Int32.Parse(numbers[5]));
            TimeSpan remained = time.AddSeconds(finishTimeSeconds).Subtract(DateTime.Now);
            return remained.TotalSeconds;
        }
        return -1;
    }

    public void ButtonInstantExploreCross()
    {
        instantExplorePopup.SetActive(false);
    }

    public void ButtonInstantExploreYes()
    {
        // If the player lacks diamonds, the IAP panel opens on top and the explore popup stays
        // open.
        if (DiamondRemove(dNeed2InstantExplore))
        {
            instantExplorePopup.SetActive(false);
            OpenFog(instantExploreFogNo);
        }
        else
        {
            iAPPanel.SetActive(true);
        }
    }

    public void ButtonFightAgainYes(int levelNo)
    {
        fightAgainPopup.SetActive(false);
        InventoryController.instance.CampaignMode = true;
        // Uses the town stored by ButtonLevel.
        InventoryController.instance.CampaignLevel = fightAgainLevel;
        SceneManager.LoadScene("SingleMain");
    }

    public void ButtonFightAgainNo(int levelNo)
    {
        fightAgainPopup.SetActive(false);
    }

    public void ButtonAutoCollectYes()
    {
        // Auto-collect costs 25 diamonds. The flag is saved per town under fightAgainLevel, and
        // InitializeLevels reads it to show the magnet on later visits.
        if (DiamondRemove(25))
        {
            EncryptedPlayerPrefs.SetInt("CampaignAutoCollectLevel" + fightAgainLevel, 1);
            autoCollectTick.SetActive(true);
            autoCollectButton.SetActive(false);
            magnetImage[fightAgainLevel].SetActive(true);
        } else
        {
            // ButtonIAP also logs the Answers event and plays the click sound.
            ButtonIAP();
        }
    }

    public void ButtonAutoCollectInfo ()
    {
        autoCollectInfoPopup.SetActive(true);
    }

    public void ButtonAutoCollectInfoCross()
    {
        autoCollectInfoPopup.SetActive(false);
    }

    public void ResetCoinTimer(int townNo)
    {
        townCoinPopup[townNo].SetActive(false);
        // The start time is written before the interval, and the slider is shown last so the town
        // shows a running timer instead of the coin popup.
        SetLevelStartTime(townNo);
        SetLevelPassedTime(townNo);
        townSliders[townNo].SetActive(true);
    }

    public void SetLevelPassedTime (int townNo)
    {
        // The interval defaults to 21600 s (6 hours). Random.value below 0.1 gives 14400 s (4
        // hours) and above 0.9 gives 28800 s (8 hours), so there is about a 10% chance for each
        // extreme.
        float timeInterval = 21600;
        float rand = UnityEngine.Random.value;
        if (rand < 0.1f)
        {
            timeInterval = 14400;
        } else if (rand > 0.9f)
        {
            timeInterval = 28800;
        }
            
        EncryptedPlayerPrefs.SetFloat("CampaignTown" + townNo + "TimeInterval", timeInterval);
    }

    private void SetLevelStartTime(int townNo)
    {
        System.DateTime now = System.DateTime.Now;
        // Fields are not zero-padded, so a reader must split on commas, as GetRemainingTime does,
        // instead of parsing fixed positions.
        String startTime = now.Year + "," + now.Month + "," + now.Day + "," + now.Hour + "," + now.Minute + "," + now.Second;
        EncryptedPlayerPrefs.SetString("CampaignTown" + townNo + "StartTime", startTime);
    }

    /// <summary>
    /// Public entry point for crediting a town reward and playing the coin flight from that town's
    /// popup.
    /// </summary>
    public void CoinAddAnim(int reward, int levelNo)
    {
        CoinAdd(reward);
        StartCoroutine(_CoinAddAnim(levelNo));
    }

    private System.Collections.IEnumerator _CoinAddAnim(int levelNo)
    {
        SoundController.instance.PlayMapCollectCoin(0f);
        // The coin starts at the town's coin popup and is parented to the object tagged "Canvas"
        // so it draws in the UI.
        GameObject coin = Instantiate(coinPrefab, townCoinPopup[levelNo].transform.position, Quaternion.identity);
        coin.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        float coincaseanimTime = 0.7f;
        var ctp = coinPlace.position;
        // The move and the fade to 0.2 alpha both run for coincaseanimTime, and the coroutine
        // waits the same time before destroying the coin.
        LeanTween.move(coin, new Vector3(ctp.x, ctp.y, 0), coincaseanimTime).setEaseInBack();
        LeanTween.alpha(coin.GetComponent<RectTransform>(), 0.2f, coincaseanimTime).setEaseInBack();

        yield return new WaitForSeconds(coincaseanimTime);
        Destroy(coin);
    }

    private System.Collections.IEnumerator _CoinAddAnim(Vector3 pos)
    {
        SoundController.instance.PlayMapCollectCoin(0f);
        // Same flight as the town version, but starting from any screen position.
        GameObject coin = Instantiate(coinPrefab, pos, Quaternion.identity);
        coin.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        float coincaseanimTime = 0.7f;
        var ctp = coinPlace.position;
        LeanTween.move(coin, new Vector3(ctp.x, ctp.y, 0), coincaseanimTime).setEaseInBack();
        LeanTween.alpha(coin.GetComponent<RectTransform>(), 0.2f, coincaseanimTime).setEaseInBack();

        yield return new WaitForSeconds(coincaseanimTime);
        Destroy(coin);
    }

    private System.Collections.IEnumerator _DiamondAddAnim(Vector3 pos)
    {
        SoundController.instance.PlayMapCollectCoin(0f);
        // Same flight for a diamond, ending at diamondPlace; it plays the coin collect sound.
        GameObject diamond = Instantiate(diamondPrefab, pos, Quaternion.identity);
        diamond.transform.SetParent(GameObject.FindGameObjectWithTag("Canvas").transform);
        float coincaseanimTime = 0.7f;
        var ctp = diamondPlace.position;
        LeanTween.move(diamond, new Vector3(ctp.x, ctp.y, 0), coincaseanimTime).setEaseInBack();
        LeanTween.alpha(diamond.GetComponent<RectTransform>(), 0.2f, coincaseanimTime).setEaseInBack();

        yield return new WaitForSeconds(coincaseanimTime);
        Destroy(diamond);
    }

    private void CoinAdd(int n)
    {
        // The balance is read from storage each time, so the text always matches the saved value
        // after the call.
        int coin = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
        coin = coin + n;
        coinText.text = "" + coin;
        EncryptedPlayerPrefs.SetInt("CoinCount", coin);
    }

    public void DiamondAdd(int n)
    {
        int dia = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);
        dia = dia + n;
        diamondsText.text = "" + dia;
        EncryptedPlayerPrefs.SetInt("DiamondCount", dia);
    }

    /// <summary>
    /// Spends only when the balance covers n and returns true. Otherwise it changes nothing and
    /// returns false, which callers use to open the IAP panel.
    /// </summary>
    private bool DiamondRemove(int n)
    {
        int dia = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);
        if (dia >= n)
        {
            dia = dia - n;
            EncryptedPlayerPrefs.SetInt("DiamondCount", dia);
            diamondsText.text = "" + dia;
            SoundController.instance.PlayDiamondSpend(0f);
            return true;
        } else
        {
            return false;
        }
    }
}
