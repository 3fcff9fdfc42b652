/*
 * Checks the campaign map: town timers and coin collection, the paid auto-collect, fog boards that
 * open new pages and the town buttons that start levels. Progress writes the unlocked level and
 * start times for the first towns into PlayerPrefs before Boot builds the map, so each assertion
 * reads what the map derived from those saved times, and Ago writes those times in the game's
 * comma-separated form.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CampaignMapTests : TestHost
{
    /// <summary>A stored start time, as the game writes it, the given hours ago.</summary>
    static string Ago(double hours)
    {
        DateTime t = DateTime.Now.AddHours(-hours);
        // Fields are joined unpadded in year, month, day, hour, minute, second order.
        return t.Year + "," + t.Month + "," + t.Day + "," + t.Hour + "," + t.Minute + "," + t.Second;
    }

    /// <summary>
    /// The child's name ends in the town number, so Part(7, "NextTownImage") finds NextTownImage7
    /// under Town-7.
    /// </summary>
    static GameObject Part(int town, string child) => GameObject.Find("Town-" + town).transform.Find(child + town).gameObject;

    static GameObject Find(string path) => GameObject.Find("Canvas/" + path);

    static void Progress(int unlockedLevel, int townTimers = 0, double hoursAgo = 1)
    {
        PlayerPrefs.SetInt("CampaignUnlockedLevel", unlockedLevel);
        for (int i = 1; i <= townTimers; i++) PlayerPrefs.SetString("CampaignTown" + i + "StartTime", Ago(hoursAgo));
    }

    [Fact]
    public void FinishedTownsRunTimersCurrentOneBurnsAndBouncesLaterOnesLockedPagesFollowOpenFogs()
    {
        // Level 7 unlocked and towns 1 to 6 started one hour ago.
        Progress(7, 6);
        PlayerPrefs.SetInt("CampaignFogUnlock1Open", 1);
        Boot("CampaignMap");
        float markerY = Part(7, "NextTownImage").transform.position.y;
        Do("wait 0.7");

        // Town 1's slider, one hour into its timer, reads between 83 and 83.4.
        Assert.InRange(Part(1, "Slider").GetComponent<Slider>().value, 83f, 83.4f);
        Assert.False(Part(6, "FireUIAnim").activeSelf);
        Assert.True(Part(7, "FireUIAnim").activeSelf);
        // The current town's marker must drop more than 30 units within 0.7 s, which is its
        // bounce.
        Assert.True(Part(7, "NextTownImage").transform.position.y < markerY - 30f);
        Assert.False(Part(8, "NextTownImage").activeSelf);
        Assert.False(GameObject.Find("Town-8").GetComponent<Button>().enabled);
        // Fog 1 is open, so page 1 shows; town 11 is absent and the content is 3840 wide.
        Assert.True(Find("Content/Page1").activeSelf);
        Assert.Null(GameObject.Find("Town-11"));
        Assert.Equal(3840f, Find("Content").GetComponent<RectTransform>().sizeDelta.x);
    }

    [Fact]
    public void ReadyTownShowsItsCoinsAndTappingCollectsThemAndRestartsItsTimer()
    {
        UnityEngine.Random.InitState(3);
        // Town 1 started 5 hours ago with a 14400 s (4 hour) interval, so its coins are ready;
        // seed 3 fixes which of the three amounts appears.
        Progress(2, 1, 5);
        PlayerPrefs.SetFloat("CampaignTown1TimeInterval", 14400f);
        Boot("CampaignMap");
        Do("wait 0.1");
        string coins = Part(1, "Coin").transform.Find("Text").GetComponent<Text>().text;
        Assert.Contains(coins, new[] { "150", "250", "400" });

        Do("click UICampaignMap.ButtonLevel 1");

        Assert.Equal(int.Parse(coins), PlayerPrefs.GetInt("CoinCount"));
        Assert.Equal(coins, Find("CoinsText").GetComponent<Text>().text);
        Assert.False(Part(1, "Coin").activeSelf);
        Do("wait 0.1");
        // After collecting, the slider is back above 99.9, so the timer restarted.
        Assert.True(Part(1, "Slider").GetComponent<Slider>().value > 99.9f);
    }

    [Fact]
    public void AutoCollectCostsTwentyFiveDiamondsAndCollectsWholePeriodsOnOpeningOrOpensPurchasePanel()
    {
        UnityEngine.Random.InitState(1);
        // Town 1 started only an hour ago, so tapping it opens the fight-again popup instead of
        // paying coins.
        Progress(2, 1);
        PlayerPrefs.SetInt("DiamondCount", 30);
        Boot("CampaignMap");
        Do("click UICampaignMap.ButtonLevel 1");
        Assert.True(Find("FightAgainPopup").activeSelf);
        Do("click UICampaignMap.ButtonAutoCollectYes");
        Assert.True(Part(1, "MagnetImage").activeSelf);
        // The first Yes spends 25 of 30 diamonds and shows the magnet; the second, with 5 left,
        // opens the purchase panel instead.
        Do("click UICampaignMap.ButtonAutoCollectYes");
        Assert.Equal(5, PlayerPrefs.GetInt("DiamondCount"));
        Assert.True(Find("IAPPanel").activeSelf);

        // 20 hours at a 4 hour interval are 5 whole periods; the 1250 shown is credited only after
        // OK.
        PlayerPrefs.SetString("CampaignTown1StartTime", Ago(20));
        PlayerPrefs.SetFloat("CampaignTown1TimeInterval", 14400f);
        Engine.LoadScene("CampaignMap");
        Do("wait 2");
        Assert.Contains("1250", Find("AutoColCoinsPopup/Text").GetComponent<Text>().text);
        Assert.Equal(0, PlayerPrefs.GetInt("CoinCount"));
        Do("click UICampaignMap.ButtonAutoColCoinsPopupOK");
        Assert.Equal(1250, PlayerPrefs.GetInt("CoinCount"));
    }

    [Fact]
    public void FogBoardExploresForADayAndInstantExploreCostsADiamondPerQuarterHourLeft()
    {
        Progress(6, 5);
        PlayerPrefs.SetInt("CampaignFogUnlockScreen1", 1);
        PlayerPrefs.SetInt("DiamondCount", 10);
        Boot("CampaignMap");
        Do("wait 0.1");
        Do("click FogUnlockTimer.ButtonExplore");
        Do("wait 0.1");
        // Exploring starts a 24 hour timer, so a tenth of a second later it reads 23:59:xx.
        Assert.StartsWith("23:59:", Find("Content/Fog1/FogUnlockBoard1/FogTimer1").GetComponent<Text>().text);
        Do("click UICampaignMap.ButtonInstantExplore 1");
        // 23 h 59 m left is 1439 minutes, 95.9 quarter hours, shown as 95, so the price drops the
        // part quarter.
        Assert.Equal("95", Find("InstantExplorePopup/Button/Text").GetComponent<Text>().text);
        Do("click UICampaignMap.ButtonInstantExploreYes");
        Assert.True(Find("IAPPanel").activeSelf);
        Assert.True(Find("Content/Fog1").activeSelf);

        PlayerPrefs.SetString("CampaignFogUnlock1StartTime", Ago(22.9));
        Do("click UICampaignMap.ButtonInstantExplore 1");
        // With 22.9 hours elapsed, 1.1 h is left: 66 minutes, 4.4 quarter hours, costing 4 of 10
        // diamonds, leaving 6.
        Do("click UICampaignMap.ButtonInstantExploreYes");

        Assert.Equal(6, PlayerPrefs.GetInt("DiamondCount"));
        Assert.Null(Find("Content/Fog1"));
        Assert.True(Part(6, "NextTownImage").activeSelf);
    }

    [Fact]
    public void FogOpensItsPageWhenItsDayIsOver()
    {
        Progress(6, 5);
        PlayerPrefs.SetInt("CampaignFogUnlockScreen1", 1);
        // 24.01 hours ago is just past the day, so booting opens fog 1, shows page 1 and sets town
        // 6 burning.
        PlayerPrefs.SetString("CampaignFogUnlock1StartTime", Ago(24.01));
        Boot("CampaignMap");
        Do("wait 0.1");

        Assert.Equal(1, PlayerPrefs.GetInt("CampaignFogUnlock1Open"));
        Assert.True(Find("Content/Page1").activeSelf);
        Assert.True(Part(6, "FireUIAnim").activeSelf);
    }

    [Fact]
    public void CurrentTownAndFightAgainYesStartThatCampaignLevel()
    {
        Progress(3, 2);
        Boot("CampaignMap");
        // Level 3 is the current town, so tapping it starts the campaign level directly.
        Do("click UICampaignMap.ButtonLevel 3");
        Assert.Equal("SingleMain", Active);
        Assert.True(InventoryController.instance.CampaignMode);
        Assert.Equal(3, InventoryController.instance.CampaignLevel);

        Engine.LoadScene("CampaignMap");
        Do("wait 0.1");
        // Town 1 is finished and its timer runs, so tapping stays on the map until fight-again
        // Yes.
        Do("click UICampaignMap.ButtonLevel 1");
        Assert.Equal("CampaignMap", Active);
        Do("click UICampaignMap.ButtonFightAgainYes 1");
        Assert.Equal("SingleMain", Active);
        Assert.Equal(1, InventoryController.instance.CampaignLevel);
    }
}
