/*
 * Exercises the splash and main menu: remote ad switches, music and effect settings, language
 * choice, scene buttons, invite link, rate panel, Back handling, daily reward, practice bow and
 * purchases. Menu boots the menu and closes the daily reward popup, so most tests start from a
 * plain menu. Tests that change the language set it back to 0 afterwards so later tests read the
 * first language.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

public class MainMenuTests : TestHost
{
    static string TextAt(string path) => GameObject.Find(path).GetComponent<Text>().text;

    static void Menu()
    {
        Boot("MainMenu");
        Do("click DailyRewardController.ButtonPopupClose");
    }

    [Fact]
    public void SplashFetchesRemoteAdSwitchesThenOpensMenu()
    {
        // Binding to port 0 lets the system pick a free port, which is then released and reused
        // for the HTTP server.
        System.Net.Sockets.TcpListener free = new System.Net.Sockets.TcpListener(IPAddress.Loopback, 0);
        free.Start();
        int port = ((IPEndPoint)free.LocalEndpoint).Port;
        free.Stop();
        using HttpListener server = new HttpListener();
        server.Prefixes.Add("http://127.0.0.1:" + port + "/");
        server.Start();
        // The server answers a single request on a background task, checks its raw URL and returns
        // banner off and interstitial after game over on.
        Task.Run(() =>
        {
            HttpListenerContext c = server.GetContext();
            Assert.Equal("/.json?print=pretty", c.Request.RawUrl);
            byte[] body = Encoding.UTF8.GetBytes("{\"banner_ad_android\":\"0\",\"interstitial_after_gameover_android\":\"1\"}");
            c.Response.OutputStream.Write(body, 0, body.Length);
            c.Response.Close();
        });
        // This variable points the remote fetch at the local server.
        Environment.SetEnvironmentVariable("FIREBASE_URL", "http://127.0.0.1:" + port);

        Engine.LoadScene("Splash");
        // The reply arrives on another thread, so up to 140 frames with 20 ms sleeps, about 2.8 s,
        // are run until the banner flag turns false; the splash must still be showing then and
        // give way to the menu 3 s later.
        for (int frame = 0; frame < 140 && FirebaseController.instance.BannerAdValue; frame++)
        {
            Engine.Frame();
            System.Threading.Thread.Sleep(20);
        }
        Assert.Equal("Splash", Active);
        Assert.False(FirebaseController.instance.BannerAdValue);
        Assert.True(FirebaseController.instance.InterstitialAfterGameoverValue);
        Engine.Run(3f);
        Assert.Equal("MainMenu", Active);
    }

    [Fact]
    public void MusicFollowsScenesAndSettingsAndEffectsHonourSfxOff()
    {
        Menu();
        // The music source is read from BGMusicController's "source" field by name.
        AudioSource music = Example.Kit.Get<AudioSource>(BGMusicController.instance, "source");
        Assert.Equal("mainMenuClip", music.clip.name);
        Do("click IUMainMenu.MusicButtonPressed");
        Assert.Equal(0f, music.volume);
        Assert.Equal(0, PlayerPrefs.GetInt("MusicOn", 1));
        Do("click IUMainMenu.SFXButtonPressed");
        // With effects switched off, opening the purchase panel and waiting prints no "[Sound]"
        // line.
        Assert.DoesNotContain("[Sound]", Output(() => { Do("click IUMainMenu.ButtonIAP"); Do("wait 0.1"); }));
        Do("click IUMainMenu.ButtonIAPDone");
        Do("click IUMainMenu.ButtonTraining");
        Assert.Equal("trainingClip", music.clip.name);
    }

    [Fact]
    public void LanguageChoiceIsStoredAndRefreshesLabels()
    {
        Menu();
        Assert.Equal("Single", TextAt("Canvas/LabelSINGLE"));
        Do("click IUMainMenu.ButtonSettings");
        Do("click Dropdown.value 1");
        // Dropdown index 1 is stored as language 1, and labels and GetText switch to that language
        // at once.
        Assert.Equal(1, PlayerPrefs.GetInt("CurrentLanguageID"));
        Assert.Equal("فردي", TextAt("Canvas/LabelSINGLE"));
        Assert.Equal("مجموع القتلى: ", LocalizationManager.Instance.GetText("TOTAL_KILLS"));
        // Language 0 is restored for later tests.
        LocalizationManager.Instance.SetCurrentLanguage(0);
    }

    [Fact]
    public void EveryKeyTheCodeReadsHasATextInEachLanguage()
    {
        // Walks up from the output folder until the project file is found, then scans every source
        // file under src for GetText calls with a plain word-character string literal.
        string src = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(src, "Game.csproj"))) src = Path.GetDirectoryName(src);
        string[] keys = Directory.GetFiles(Path.Combine(src, "src"), "*.cs", SearchOption.AllDirectories)
            .SelectMany(f => Regex.Matches(File.ReadAllText(f), "GetText\\s*\\(\"(\\w+)\"\\)").Select(m => m.Groups[1].Value)).Distinct().ToArray();
        // Confirms the scan found keys at all, using one known key.
        Assert.Contains("OPPONENT_LEFT_ROOM_MESSAGE", keys);
        foreach (int language in new[] { 0, 1 })
        {
            LocalizationManager.Instance.SetCurrentLanguage(language);
            // GetText giving back the key itself counts as a missing text.
            Assert.All(keys, k => Assert.NotEqual(k, LocalizationManager.Instance.GetText(k)));
        }
        LocalizationManager.Instance.SetCurrentLanguage(0);
    }

    [Fact]
    public void MenuButtonsOpenTheirScenes()
    {
        Menu();
        // Both values are set so the buttons below can be seen to reset them: Shop sets the return
        // category to 0 and single game clears campaign mode.
        InventoryController.instance.CampaignMode = true;
        InventoryController.instance.ShopReturnCategory = 3;
        Do("click IUMainMenu.ButtonShop");
        Assert.Equal("Shop", Active);
        Assert.Equal(0, InventoryController.instance.ShopReturnCategory);
        Engine.LoadScene("MainMenu");
        Assert.Contains("[Sound] buttonClick", Output(() => { Do("click IUMainMenu.ButtonSingleGame"); Do("wait 0.1"); }));
        Assert.Equal("SingleMain", Active);
        Assert.False(InventoryController.instance.CampaignMode);
    }

    [Fact]
    public void InviteAnswersWithALink()
    {
        Menu();
        Assert.Contains("Branch.shareLink: https://link.invalid/id12345?feature=invite&channel=Twitter",
            Output(() => Do("click IUMainMenu.ButtonInviteWithBranch")));
    }

    [Fact]
    public void RatePanelShowsAfterHalfAnHourAndStoresTheAnswer()
    {
        // HoursPlayed at 1800 makes the rate panel appear on boot.
        PlayerPrefs.SetInt("HoursPlayed", 1800);
        Menu();
        GameObject rate = GameObject.Find("Canvas/RatePanel");
        Assert.NotNull(rate);
        // Three stars fill stars up to 3, and rating sends mail, while five stars open the store;
        // either answer stores -1.
        Do("click IUMainMenu.ButtonRate12345stars 3");
        Assert.Equal("ratePopupStarFull", rate.transform.Find("ButtonStar3").GetComponent<Image>().sprite.name);
        Assert.Equal("ratePopupStarEmpty", rate.transform.Find("ButtonStar4").GetComponent<Image>().sprite.name);
        Assert.Contains("[OpenURL] mailto:", Output(() => Do("click IUMainMenu.ButtonRatePopupRateUs")));
        Assert.Equal(-1, PlayerPrefs.GetInt("ShowRatePanel"));

        // ShowRatePanel is reset to 0 so the panel shows again on the next boot.
        PlayerPrefs.SetInt("ShowRatePanel", 0);
        Menu();
        Do("click IUMainMenu.ButtonRate12345stars 5");
        Assert.Contains("[OpenURL] market://", Output(() => Do("click IUMainMenu.ButtonRatePopupRateUs")));

        PlayerPrefs.SetInt("ShowRatePanel", 0);
        Menu();
        // Escape instead stores 1 and closes the panel.
        Do("key Escape");
        Assert.Equal(1, PlayerPrefs.GetInt("ShowRatePanel"));
        Assert.Null(GameObject.Find("Canvas/RatePanel"));
    }

    [Fact]
    public void BackClosesPanelsInOrderThenSendsTheAppBack()
    {
        Menu();
        Do("click IUMainMenu.ButtonSettings");
        Do("click IUMainMenu.ButtonIAP");
        // Escape closes the most recently opened panel first, then the one below, and only with
        // none left sends the app back.
        Do("key Escape");
        Assert.Null(GameObject.Find("Canvas/IAPPanel"));
        Assert.NotNull(GameObject.Find("Canvas/SettingsPanel"));
        Do("key Escape");
        Assert.Null(GameObject.Find("Canvas/SettingsPanel"));
        Assert.Contains("moveTaskToBack", Output(() => Do("key Escape")));
    }

    [Fact]
    public void DailyRewardContinuesRestartsOrGivesNothing()
    {
        int today = DateTime.Now.DayOfYear;
        // The last day was yesterday, wrapping day 1 to 365, and the last reward day 14, so the
        // streak continues to day 15 and pays 15000 coins.
        PlayerPrefs.SetInt("DR_LastDOY", today == 1 ? 365 : today - 1);
        PlayerPrefs.SetInt("DR_LastRewardDay", 14);
        Boot("MainMenu");
        // Find gives null while the close button is hidden, which converts to false; it appears
        // after 2.1 s.
        Assert.False(GameObject.Find("Canvas/DailyRewardPopup/Close"));
        Do("wait 2.1");
        Assert.True(GameObject.Find("Canvas/DailyRewardPopup/Close"));
        Assert.Equal("15000", TextAt("Canvas/DailyRewardPopup/coinRewardTexts1"));
        Assert.Equal("15000", TextAt("Canvas/DailyRewardPopup/coinRewardTexts2"));
        Assert.Equal(15000, PlayerPrefs.GetInt("CoinCount"));
        Assert.Equal(15, PlayerPrefs.GetInt("DR_LastRewardDay"));
        Assert.InRange(PlayerPrefs.GetInt("DiamondCount"), 2, 7);

        InventoryController.instance.DailyRewardShow = true;
        // A second load on the same day pays nothing more.
        Engine.LoadScene("MainMenu");
        Engine.Run(2.1f);
        Assert.Equal(15000, PlayerPrefs.GetInt("CoinCount"));

        // A last day five days off, forward early in the year, breaks the streak: it restarts at
        // day 1 and pays 1000.
        PlayerPrefs.SetInt("DR_LastDOY", today > 10 ? today - 5 : today + 5);
        InventoryController.instance.DailyRewardShow = true;
        Engine.LoadScene("MainMenu");
        Engine.Run(2.1f);
        Assert.Equal(16000, PlayerPrefs.GetInt("CoinCount"));
        Assert.Equal(1, PlayerPrefs.GetInt("DR_LastRewardDay"));
    }

    /// <summary>
    /// Every non-kinematic Rigidbody2D counts, which these tests take as arrows in flight.
    /// </summary>
    static Rigidbody2D[] FlyingArrows() =>
        UnityEngine.Object.FindObjectsOfType(typeof(Rigidbody2D)).Cast<Rigidbody2D>().Where(b => !b.isKinematic).ToArray();

    [Fact]
    public void PracticeBowPullsThrowsAndReloadsButNotUnderAPanel()
    {
        Menu();
        Do("click IUMainMenu.ButtonIAP");
        // Dragging under the open purchase panel throws nothing.
        Do("drag -6 -1 -7.5 -1.5");
        Assert.Empty(FlyingArrows());
        Do("click IUMainMenu.ButtonIAPDone");
        string log = Output(() => Do("drag -6 -1 -7.5 -1.5"));
        Assert.Contains("[Sound] yayGerme1", log);
        Rigidbody2D arrow = Assert.Single(FlyingArrows());
        Do("wait 0.4");
        Assert.True(arrow.transform.position.x > 3f);
        // One arrow flies and one is reloaded, so two ArrowRotationMM exist.
        Assert.Equal(2, UnityEngine.Object.FindObjectsOfType(typeof(ArrowRotationMM)).Length);

        InventoryController.instance.BowBought(BowType.Chukonu);
        InventoryController.instance.SetCurrentBow(BowType.Chukonu);
        Engine.LoadScene("MainMenu");
        Do("drag -6 -1 -7.5 -1.5");
        // With the Chukonu one arrow flies first and 0.45 s later three are in flight.
        Assert.Single(FlyingArrows());
        Do("wait 0.45");
        Assert.Equal(3, FlyingArrows().Length);
    }

    [Fact]
    public void PurchasePanelFailsUnpaidAndCreditsAPaidPackAndTurnsAdsOff()
    {
        PlayerPrefs.SetInt("ShowAd", 1);
        Menu();
        Do("click IUMainMenu.ButtonIAP");
        Do("wait 0.1");
        // In this unpaid setup the 90-diamond label is empty and buying it leaves the diamonds
        // unchanged.
        Assert.Equal("", TextAt("Canvas/IAPPanel/d90Text"));
        int before = PlayerPrefs.GetInt("DiamondCount");
        Do("click IAPPanelScript.Buy90Diamonds");
        Do("wait 0.3");
        Assert.Equal(before, PlayerPrefs.GetInt("DiamondCount"));

        // Paying and a price are switched on, then the engine is reset and the menu rebooted so
        // the store starts with them; finally switches paying off for other tests.
        UnityPurchasing.PayForTests(true);
        UnityPurchasing.SetPriceForTests("diamonds_500", "$4.99");
        try
        {
            Engine.Reset();
            Boot("MainMenu");
            Do("click IUMainMenu.ButtonIAP");
            Do("wait 0.1");
            Assert.Equal("$4.99", TextAt("Canvas/IAPPanel/d500Text"));
            Do("click IAPPanelScript.Buy500Diamonds");
            Do("wait 0.3");
        }
        finally { UnityPurchasing.PayForTests(false); }
        // A paid pack credits 500 diamonds, turns ads off and updates the label.
        Assert.Equal(before + 500, PlayerPrefs.GetInt("DiamondCount"));
        Assert.Equal(0, PlayerPrefs.GetInt("ShowAd"));
        Assert.Equal("" + (before + 500), TextAt("Canvas/DiamondsText"));
    }
}
