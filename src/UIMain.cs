using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class UIMain : SingletonBehaviour<UIMain>
{
    [SerializeField] GameObject iAPPanel;
    [SerializeField] GameObject diamonds4CoinsPopup;
    [SerializeField] GameObject pauseScreen;
    [SerializeField] GameObject homePressedScreen;
    [SerializeField] GameObject campBack2MapScreen;
    [SerializeField] GameObject campFigtAgainProgressLostScreen;
    [SerializeField] GameObject checkInternetPopup;
    [SerializeField] GameObject tutorialScreen;

    int diamond4CoinDcnt = 0;

    public GameObject IAPPanel
    {
        get { return iAPPanel; }
    }

    public GameObject PauseScreen
    {
        get { return pauseScreen; }
    }

    public GameObject CampBack2MapScreen
    {
        get { return campBack2MapScreen; }
    }

    public GameObject CampFigtAgainProgressLostScreen
    {
        get { return campFigtAgainProgressLostScreen; }
    }

    public GameObject TutorialScreen
    {
        get { return tutorialScreen; }
    }

    void Start()
    {
        if (EncryptedPlayerPrefs.GetInt("FirstStart", 1) == 1)
        {
            tutorialScreen.SetActive(true);
            GameManager.instance.IsGamePaused = true;

            EncryptedPlayerPrefs.SetInt("FirstStart", 0);
        }

        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1 && FirebaseController.instance.BannerAdValue)
            AdmobController.instance.BannerShow();
    }

    void Update()
    {
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (tutorialScreen.activeSelf)
                ButtonTutorialBack();
            else if (pauseScreen.activeSelf)
                ButtonPause();
            else if (iAPPanel.activeSelf)
                ButtonIAPDone();
            else if (diamonds4CoinsPopup.activeSelf)
                ButtonDiamonds4CoinsPopupCross();
            else if (InventoryController.instance.CampaignMode)
                CampaignSaveStateAndGo2Map();
            else
            {
                SaveState();
                SceneManager.LoadScene("MainMenu");
            }
        }
    }

    void SaveState()
    {
        if (!GameManager.instance.IsGameOver)
        {
            EncryptedPlayerPrefs.SetInt("StateReturn", 1);
            GameManager.instance.SaveState();
        }
        else
        {
            EncryptedPlayerPrefs.SetInt("StateReturn", 0);
        }
    }

    void CampaignSaveStateAndGo2Map()
    {
        int campLevelUnLo = EncryptedPlayerPrefs.GetInt("CampaignUnlockedLevel", 1);
        int campCurLevel = InventoryController.instance.CampaignLevel;
        if (!GameManager.instance.IsGameOver)
        {
            if (campCurLevel == campLevelUnLo)
            {
                Time.timeScale = 0f;
                campBack2MapScreen.SetActive(true);
            }
            else
            {
                Time.timeScale = 0f;
                campFigtAgainProgressLostScreen.SetActive(true);
            }
        }
        else
        {
            if (campCurLevel == campLevelUnLo)
                EncryptedPlayerPrefs.SetInt("StateCampaignLevel", -1);
            Back2CampaignMap();
        }
    }

    public void DiscardCampaignState()
    {
        int campLevelUnLo = EncryptedPlayerPrefs.GetInt("CampaignUnlockedLevel", 1);
        int campCurLevel = InventoryController.instance.CampaignLevel;
        if (GameManager.instance.IsGameOver)
        {
            if (campCurLevel == campLevelUnLo)
                EncryptedPlayerPrefs.SetInt("StateCampaignLevel", -1);
        }
    }

    public void ButtonTutorialBack()
    {
        tutorialScreen.SetActive(false);
        GameManager.instance.IsGamePaused = false;
        GameManager.instance.ResetEnemyArrows();
    }

    public void ButtonRestart()
    {
#if UNITY_ANDROID
        Fabric.Answers.Answers.LogCustom("SinglePlayer", new Dictionary<string, object> { { "Button", "Game over restart" } });
#endif
        SoundController.instance.PlayButtonClickSound();
        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1 && FirebaseController.instance.InterstitialAfterGameoverValue)
        {
            AdmobController.instance.InterstitialShow();
            AdmobController.instance.InterstitialSetup();
        }
        SceneManager.LoadScene("SingleMain");
    }

    public void ButtonHome()
    {
        SoundController.instance.PlayButtonClickSound();
        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1 && FirebaseController.instance.InterstitialAfterGameoverValue)
        {
            AdmobController.instance.InterstitialShow();
            AdmobController.instance.InterstitialSetup();
        }
        if (!InventoryController.instance.CampaignMode)
            SceneManager.LoadScene("MainMenu");
        else
            SceneManager.LoadScene("CampaignMap");
    }

    IEnumerator _Wait4UnityAd()
    {
        for (int i = 0; i < 10; i++)
        {
            if (UnityAdsManager.instance.IsRewardedAdReady())
                break;
            Debug.Log("Unity ad not readyyyyy");
            yield return new WaitForSeconds(0.2f);
        }
        UnityAdsManager.instance.ShowRewardedAd();
    }

    public void ButtonPause()
    {
        SoundController.instance.PlayButtonClickSound();
        if (Time.timeScale == 0.0f)
        {
            pauseScreen.SetActive(false);
            Time.timeScale = 1.0f;
            if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1 && FirebaseController.instance.BannerAdValue)
                AdmobController.instance.BannerShow();
        }
        else
        {
#if UNITY_ANDROID
            Fabric.Answers.Answers.LogCustom("SinglePlayer", new Dictionary<string, object> { { "Button", "Pause" } });
#endif
            pauseScreen.SetActive(true);
            Time.timeScale = 0.0f;
        }
    }

    public void ButtonPauseScreenHome()
    {
        SoundController.instance.PlayButtonClickSound();
        if (!InventoryController.instance.CampaignMode)
        {
            SaveState();
            SceneManager.LoadScene("MainMenu");
        }
        else
        {
            CampaignSaveStateAndGo2Map();
        }
    }

    public void ButtonPauseScreenRestart()
    {
#if UNITY_ANDROID
        Fabric.Answers.Answers.LogCustom("SinglePlayer", new Dictionary<string, object> { { "Button", "Pause restart" } });
#endif
        homePressedScreen.SetActive(true);
    }

    public void ButtonPauseScreenResume()
    {
        SoundController.instance.PlayButtonClickSound();
        pauseScreen.SetActive(false);
        Time.timeScale = 1.0f;
        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1 && FirebaseController.instance.BannerAdValue)
            AdmobController.instance.BannerShow();
    }

    public void ButtonHomePressedScreenYes()
    {
        ButtonRestart();
    }

    public void ButtonHomePressedScreenNo()
    {
        SoundController.instance.PlayButtonClickSound();
        homePressedScreen.SetActive(false);
    }

    public void ButtonCampBack2MapYes()
    {
        EncryptedPlayerPrefs.SetInt("StateCampaignLevel", InventoryController.instance.CampaignLevel);
        GameManager.instance.SaveStateCampaign();
        SoundController.instance.PlayButtonClickSound();
        Back2CampaignMap();
    }

    public void ButtonCampBack2MapNo()
    {
        campBack2MapScreen.SetActive(false);
        if (!pauseScreen.activeSelf)
            Time.timeScale = 1.0f;
    }

    public void ButtonCampFightAgainProgressLostYes()
    {
        SoundController.instance.PlayButtonClickSound();
        Back2CampaignMap();
    }

    public void ButtonCampFightAgainProgressLostNo()
    {
        campFigtAgainProgressLostScreen.SetActive(false);
        if (!pauseScreen.activeSelf)
            Time.timeScale = 1.0f;
    }

    public void ButtonContinueScreenVideoAd()
    {
        if (UnityAdsManager.instance.IsRewardedAdReady())
            GameManager.instance.ContinueGame(true);
        else
            StartCoroutine(_CheckInternetPopupShow(false));
    }

    IEnumerator _CheckInternetPopupShow(bool showGameOverScreen)
    {
        checkInternetPopup.SetActive(true);
        yield return new WaitForSeconds(1.5f);
        checkInternetPopup.SetActive(false);
        if (showGameOverScreen)
            GameManager.instance.GameOverScreenShow();
    }

    public void ButtonContinueScreenPayCoin()
    {
        GameManager.instance.ContinueGame(false);
    }

    public void ButtonX2CoinsScreenYes()
    {
        if (UnityAdsManager.instance.IsRewardedAdReady())
        {
#if UNITY_ANDROID
            Fabric.Answers.Answers.LogCustom("SinglePlayer", new Dictionary<string, object> { { "Button", "X2 Popup Yes" } });
#endif
            UnityAdsManager.instance.ShowRewardedAd4X2Coins();
        }
        else
            StartCoroutine(_CheckInternetPopupShow(true));
    }

    public void ButtonX2CoinsScreenNo()
    {
        GameManager.instance.GameOverScreenShow();
    }

    public void ButtonCampVictoryX2CoinsScreenYes()
    {
        if (UnityAdsManager.instance.IsRewardedAdReady())
        {
#if UNITY_ANDROID
            Fabric.Answers.Answers.LogCustom("SinglePlayer", new Dictionary<string, object> { { "Button", "Campaign Victory X2 Popup Yes" } });
#endif
            UnityAdsManager.instance.ShowRewardedAdCampaignVictory();
        }
        else
            StartCoroutine(_CheckInternetPopupShow(false));
    }

    public void ButtonCampVictoryX2CoinsScreenNo()
    {
        CampaignManager.instance.LevelPassed();
    }

    public void ButtonIAP()
    {
#if UNITY_ANDROID
        Fabric.Answers.Answers.LogCustom("IAP", new Dictionary<string, object> { { "Button", "SinglePlayer IAP button" } });
#endif
        SoundController.instance.PlayButtonClickSound();
        iAPPanel.SetActive(true);
        GameManager.instance.IsGamePaused = true;
    }

    public void ButtonIAPDone()
    {
        SoundController.instance.PlayButtonClickSound();
        iAPPanel.SetActive(false);
        GameManager.instance.IsGamePaused = false;
    }

    public void ButtonVictoryScreenBack2Map()
    {
        SoundController.instance.PlayButtonClickSound();
        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1 && FirebaseController.instance.InterstitialAfterGameoverValue)
        {
            AdmobController.instance.InterstitialShow();
            AdmobController.instance.InterstitialSetup();
        }
        Back2CampaignMap();
    }

    public void Back2CampaignMap()
    {
        SceneManager.LoadScene("CampaignMap");
    }

    public void Diamonds4CoinsPopupShow(int cost)
    {
        SoundController.instance.PlayButtonClickSound();
        diamonds4CoinsPopup.SetActive(true);
        diamond4CoinDcnt = Mathf.CeilToInt(cost / 250.0f);
        diamonds4CoinsPopup.transform.Find("Button").Find("Text").GetComponent<Text>().text = string.Empty + diamond4CoinDcnt;
    }

    public void ButtonDiamond4CoinsPopupYes()
    {
        if (DiamondRemove(diamond4CoinDcnt))
        {
            SoundController.instance.PlayBuyItemSound();
            diamonds4CoinsPopup.SetActive(false);
            GameManager.instance.ContinueGameAfterDiamondPayment();
        }
        else
        {
            ButtonIAP();
        }
    }

    public void ButtonDiamonds4CoinsPopupCross()
    {
        SoundController.instance.PlayButtonClickSound();
        diamonds4CoinsPopup.SetActive(false);
        GameManager.instance.ContinueScreen.SetActive(true);
    }

    bool DiamondRemove(int n)
    {
        int curCnt = EncryptedPlayerPrefs.GetInt("DiamondCount", 0);

        if (curCnt >= n)
        {
            curCnt -= n;
            EncryptedPlayerPrefs.SetInt("DiamondCount", curCnt);
            GameManager.instance.DiamondsText.text = string.Empty + curCnt;
            SoundController.instance.PlayDiamondSpend();
            return true;
        }
        return false;
    }

    private void OnDestroy()
    {
        Time.timeScale = 1.0f;
        if (EncryptedPlayerPrefs.GetInt("ShowAd", 0) == 1 && FirebaseController.instance.BannerAdValue)
            AdmobController.instance.BannerHide();
    }
}
