/*
 * Plays campaign levels end to end through the engine's command strings. Map seeds the random
 * generator, marks the player as returning and boots the map with a level unlocked; Tap clicks
 * that town and runs a tenth of a second so the level starts, returning what was printed. Tests
 * then fire arrow hits by object name, advance time with Engine.Run and read the HUD, the saved
 * prefs and the enemies on the field. Saved pre-writes the campaign state that Back stores, so
 * restoring and dropping it can be checked, and each lineup of foes depends on the fixed seed.
 */
using System;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CampaignLevelTests : TestHost
{
    /// <summary>
    /// Paths are relative to the UI canvas, so "CampSlider/Text" means "Canvas/CampSlider/Text".
    /// </summary>
    static GameObject Find(string path) => GameObject.Find("Canvas/" + path);
    static string Text(string path) => Find(path).GetComponent<Text>().text;
    /// <summary>
    /// Sorting the names makes the equality asserts independent of spawn order; spawned enemies
    /// keep the "(Clone)" suffix.
    /// </summary>
    static string[] Enemies() => GameObject.FindGameObjectsWithTag("Enemy").Select(e => e.name).OrderBy(n => n).ToArray();
    /// <summary>
    /// The last ArrowMovement returned is taken as the player's current arrow; its name is the
    /// hitting object in trigger commands.
    /// </summary>
    static string Arrow() => ((ArrowMovement[])UnityEngine.Object.FindObjectsOfType(typeof(ArrowMovement))).Last().name;

    /// <summary>A returning player (no tutorial) opens the map with the given level unlocked.</summary>
    static void Map(int unlocked, int seed)
    {
        UnityEngine.Random.InitState(seed);
        EncryptedPlayerPrefs.SetInt("FirstStart", 0);
        PlayerPrefs.SetInt("CampaignUnlockedLevel", unlocked);
        Boot("CampaignMap");
    }

    /// <summary>Taps the town and runs the level's first frames; what was printed.</summary>
    static string Tap(int level) => Output(() => { Do("click UICampaignMap.ButtonLevel " + level); Engine.Run(0.1f); });

    /// <summary>A campaign state saved by Back at the given level and score.</summary>
    static void Saved(int level, int score)
    {
        EncryptedPlayerPrefs.SetInt("StateCampaignLevel", level);
        EncryptedPlayerPrefs.SetInt("StateCampaignScore", score);
    }

    [Fact]
    public void ALevelCountsDownFromItsCountWithItsOwnWavesAndMusic()
    {
        Map(4, 1);
        Assert.Contains("plays campaignClip", Tap(4));
        // Level 4 starts with 40 enemies to beat.
        Assert.Equal("Enemies left: 40", Text("CampSlider/Text"));
        Assert.Equal(new[] { "EnemyGreen(Clone)", "EnemyYellow(Clone)" }, Enemies());

        Do($"trigger EnemyGreen(Clone)/head {Arrow()}");
        Do($"trigger EnemyYellow(Clone)/head {Arrow()}");
        // Two head shots take the counter from 40 to 38, and after 2.1 s one green and one yellow
        // foe stand again, so each kill is replaced from the level's waves.
        Engine.Run(2.1f);
        Assert.Equal("Enemies left: 38", Text("CampSlider/Text"));
        Assert.Equal(new[] { "EnemyGreen(Clone)", "EnemyYellow(Clone)" }, Enemies());
    }

    [Fact]
    public void LevelTwentyNineDrawsEachFoeOnceAgainstItsCutoffs()
    {
        // All five fogs are marked open before the map boots, which this test needs to reach level
        // 29.
        for (int fog = 1; fog <= 5; fog++) PlayerPrefs.SetInt("CampaignFogUnlock" + fog + "Open", 1);
        Map(29, 6);
        Tap(29);
        int templars = 0;
        // Each of 20 passes counts the living Templars, sets every living foe's health to 0
        // through Kit.Set and runs 2.1 s for the next wave; skipping dying foes keeps one foe from
        // being counted in two passes.
        for (int wave = 0; wave < 20; wave++)
        {
            EnemyBehaviour[] foes = ((EnemyBehaviour[])UnityEngine.Object.FindObjectsOfType(typeof(EnemyBehaviour))).Where(e => !e.dying).ToArray();
            templars += foes.Count(e => e.Type == EnemyType.Templar);
            foreach (EnemyBehaviour foe in foes) Kit.Set(foe, "health", 0f);
            Engine.Run(2.1f);
        }
        // Over 20 waves between 5 and 20 Templars must have appeared.
        Assert.InRange(templars, 5, 20);
    }

    [Fact]
    public void VictoryUnlocksTheNextLevelAndAFogScreenAddsPlayTimeAndItsButtonReturnsToTheMap()
    {
        // A saved level 5 with 39 points means the single head shot below completes 40, the total
        // the victory screen later reports.
        Saved(5, 39);
        EncryptedPlayerPrefs.SetInt("ShowAd", 1);
        Map(5, 2);
        Tap(5);
        Engine.Run(3f);
        Do($"trigger EnemyRed(Clone)/head {Arrow()}");
        Engine.Run(2.1f);
        Assert.NotNull(Find("CampVictoryX2CoinsScreen"));
        // With the ad not ready, Yes on the double-coins screen leaves that screen up and brings
        // no game over; the finally block restores readiness so other tests see ads ready.
        UnityEngine.Advertisements.Advertisement.ReadyForTests(false);
        try { Do("click UIMain.ButtonCampVictoryX2CoinsScreenYes"); }
        finally { UnityEngine.Advertisements.Advertisement.ReadyForTests(true); }
        Engine.Run(1.6f);
        Assert.NotNull(Find("CampVictoryX2CoinsScreen"));
        Assert.Null(Find("GameoverScreen"));

        Do("click UIMain.ButtonCampVictoryX2CoinsScreenNo");
        // Choosing No unlocks level 6, opens fog screen 1 and gives town 5 a 14400 s interval, and
        // the stored 6 in HoursPlayed matches the 00:00:06 shown below.
        Assert.Equal(6, PlayerPrefs.GetInt("CampaignUnlockedLevel"));
        Assert.Equal(1, PlayerPrefs.GetInt("CampaignFogUnlockScreen1"));
        Assert.Equal(14400f, PlayerPrefs.GetFloat("CampaignTown5TimeInterval"));
        Assert.Equal(6, PlayerPrefs.GetInt("HoursPlayed"));
        Assert.Equal(new[] { "Total kills: 40", "High score: 40", "Coins earned: 30", "Time played: 00:00:06" },
            Find("CampVictoryScreen").GetComponentsInChildren<Text>().Select(t => t.text));

        // ShowAd was set to 1 above, so going back to the map prints the interstitial.
        Assert.Contains("[Admob] interstitial shown", Output(() => Do("click UIMain.ButtonVictoryScreenBack2Map")));
        Engine.Run(0.1f);
        Assert.Equal("CampaignMap", Active);
        // Returning to the map leaves HoursPlayed at the value stored at victory.
        Assert.Equal(6, PlayerPrefs.GetInt("HoursPlayed"));
        Assert.NotNull(Find("Content/Fog1/FogUnlockBoard1"));
        Assert.NotNull(Find("Content/Page0/Town-5/Coin5"));
    }

    [Fact]
    public void DefeatInACampaignLevelDropsItsSavedState()
    {
        // The run resumes from 3 saved kills, which the game over screen then reports.
        Saved(1, 3);
        Map(1, 3);
        Tap(1);
        Engine.Run(3.1f);
        // An enemy arrow to the head ends the level; 5.1 s later the game over screen is up and
        // the saved level is -1.
        Do("trigger Player/head EnemyArrow(Clone)");
        Engine.Run(5.1f);
        Assert.Equal("Total kills: 3", Text("GameoverScreen/totalKillsText"));
        Assert.Equal(-1, EncryptedPlayerPrefs.GetInt("StateCampaignLevel", 0));
        Do("click UIMain.ButtonHome");
        Assert.Equal("CampaignMap", Active);
    }

    [Fact]
    public void BackAtTheHighestLevelPausesYesSavesAndPlayingAgainRestoresAfterTheCountdown()
    {
        // At the highest unlocked level, Back opens a pause screen with timeScale 0 and No resumes
        // at 1; from the pause menu Home then No stays at 0, because the pause screen is still
        // open until Resume.
        Map(3, 3);
        Tap(3);
        Do($"trigger EnemyGreen(Clone)/head {Arrow()}");
        Engine.Run(2.1f);
        Do("trigger Player/body1 EnemyArrow(Clone)");
        Vector3 enemy = GameObject.FindGameObjectWithTag("Enemy").transform.position;
        Do("key Escape");
        Assert.NotNull(Find("UIMain/campBack2MapScreen"));
        Assert.Equal(0f, Time.timeScale);
        Do("click UIMain.ButtonCampBack2MapNo");
        Assert.Equal(1f, Time.timeScale);
        Do("click UIMain.ButtonPause");
        Do("click UIMain.ButtonPauseScreenHome");
        Do("click UIMain.ButtonCampBack2MapNo");
        Assert.Equal(0f, Time.timeScale);
        Do("click UIMain.ButtonPauseScreenResume");

        Do("key Escape");
        Do("click UIMain.ButtonCampBack2MapYes");
        Engine.Frame();
        Assert.Equal("CampaignMap", Active);
        // Playing level 3 again restores the saved run: no enemies during the first 2.8 s, then at
        // 3 s health 50 from the earlier body hit, 39 left, and two foes, one at the position
        // saved before leaving.
        Tap(3);
        Engine.Run(2.8f);
        Assert.Empty(Enemies());
        Engine.Run(0.2f);
        Assert.Equal(50, Health);
        Assert.Equal("Enemies left: 39", Text("CampSlider/Text"));
        Vector3[] restored = GameObject.FindGameObjectsWithTag("Enemy").Select(e => e.transform.position).ToArray();
        Assert.Equal(2, restored.Distinct().Count());
        Assert.Contains(enemy, restored);
    }

    [Fact]
    public void BackAtAnEarlierLevelWarnsThatProgressIsLostNoResumesAndYesLeavesWithoutSaving()
    {
        // A start time of now, in the comma form the map reads, leaves town 1 running its timer,
        // so tapping it asks to fight again instead of paying coins.
        DateTime now = DateTime.Now;
        PlayerPrefs.SetString("CampaignTown1StartTime", $"{now.Year},{now.Month},{now.Day},{now.Hour},{now.Minute},{now.Second}");
        Map(2, 5);
        Tap(1);
        Do("click UICampaignMap.ButtonFightAgainYes 1");
        Engine.Run(0.1f);
        Do("key Escape");
        Assert.NotNull(Find("UIMain/campFigtAgainProgressLostScreen"));
        Do("click UIMain.ButtonCampFightAgainProgressLostNo");
        Assert.Equal(1f, Time.timeScale);
        Assert.Null(Find("UIMain/campFigtAgainProgressLostScreen"));

        Do("key Escape");
        Do("click UIMain.ButtonCampFightAgainProgressLostYes");
        Assert.Equal("CampaignMap", Active);
        // With -1 as default this passes whether the key was cleared to -1 or never written.
        Assert.Equal(-1, EncryptedPlayerPrefs.GetInt("StateCampaignLevel", -1));
    }

    [Fact]
    public void APlacedDragonFlamesEveryTenSecondsTakesNeckAndBodyHitsAndDiesReportingTheKill()
    {
        Map(1, 6);
        // With DragonLevel set before the tap, level 1 starts with the dragon music.
        InventoryController.instance.DragonLevel = 1;
        Assert.Contains("plays dragonClip", Tap(1));
        // The dragon prefab is read from the game's "enemyDragon" field and placed directly rather
        // than waiting for a wave.
        DragonBehaviour dragon = UnityEngine.Object.Instantiate(Kit.Get<GameObject>(Game, "enemyDragon")).GetComponent<DragonBehaviour>();
        Engine.Run(6.1f);
        // After 6.1 s ten flames are on the field.
        Assert.Equal(10, UnityEngine.Object.FindObjectsOfType(typeof(DragonFlameMovement)).Length);
        Do("trigger DragonFlame(Clone) Player/body1");
        // A flame on the body costs one health point, 100 to 99; after a touch at (4,0) a second
        // flame costs nothing.
        Assert.Equal(99, Health);
        Do("touch 4 0");
        Do("trigger DragonFlame(Clone) Player/body1");
        Assert.Equal(99, Health);

        Do($"trigger EnemyDragon(Clone)/body/head/neck {Arrow()}");
        Do($"trigger EnemyDragon(Clone)/body/wing_left {Arrow()}");
        // A neck hit and a wing hit leave the dragon at 64 health.
        Assert.Equal(64f, Kit.Get<float>(dragon, "health"));
        // Splitting on "dragonFlame" gives one more piece than there are occurrences, so after
        // Skip(1) Single demands exactly one flame sound in these 10 s.
        Assert.Single(Output(() => Engine.Run(10f)).Split("dragonFlame").Skip(1));

        Do($"trigger EnemyDragon(Clone)/body/head/neck {Arrow()}");
        Do($"trigger EnemyDragon(Clone)/body/head/neck {Arrow()}");
        Engine.Run(1.1f);
        // Two more neck hits kill it: within 1.1 s the score is 1 and its head is turned to 90°
        // about z, compared to one decimal place.
        Assert.Equal(1, Kit.Get<int>(Game, "score"));
        Assert.Equal(90f, dragon.transform.Find("body/head").localRotation.eulerAngles.z, 1);
        Engine.Run(1f);
        // A destroyed Unity object converts to false, so this checks the dragon is gone a second
        // later and counted off the 40.
        Assert.False(dragon);
        Assert.Equal("Enemies left: 39", Text("CampSlider/Text"));
    }
}
