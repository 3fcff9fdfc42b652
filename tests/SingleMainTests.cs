/*
 * Plays the SingleMain match scene through TestHost commands, mostly via Open, which seeds Unity's
 * Random and marks the player as returning before Boot. The helpers share one model of the arrows:
 * Loaded names the last ArrowMovement, the arrow on the bow, while Throw drags, advances a frame
 * and names the first, the one just fired. Tests seed EncryptedPlayerPrefs for gear and currency
 * and trigger collisions by object path. They advance game time with Engine.Run and read private
 * fields through Kit, plus the Game and Health accessors.
 */
using System;
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.Advertisements;
using UnityEngine.UI;
using Xunit;

public class SingleMainTests : TestHost
{
    static bool Shown(string path) => GameObject.Find(path) != null;
    static string Text(string path) => GameObject.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// Returns active objects tagged Enemy; names keep the (Clone) suffix Unity gives instantiated
    /// prefabs, which the assertions compare against.
    /// </summary>
    static string[] Enemies() => GameObject.FindGameObjectsWithTag("Enemy").Select(e => e.name).ToArray();
    /// <summary>
    /// Returns active instances only; inactive ones are left out.
    /// </summary>
    static T[] All<T>() where T : UnityEngine.Object => (T[])UnityEngine.Object.FindObjectsOfType(typeof(T));
    /// <summary>
    /// The tests treat the last ArrowMovement as the arrow on the bow and the first as the oldest
    /// one in flight.
    /// </summary>
    static ArrowMovement[] Arrows() => All<ArrowMovement>();
    static string Loaded() => Arrows().Last().name;

    /// <summary>Opens the match as a returning player (no tutorial), with Random seeded.</summary>
    static void Open(int seed)
    {
        UnityEngine.Random.InitState(seed);
        // FirstStart 0 keeps the tutorial from opening, which would otherwise pause the match.
        EncryptedPlayerPrefs.SetInt("FirstStart", 0);
        Boot("SingleMain");
        // 0.1 s of play lets the first enemy and the loaded arrow be created before callers look
        // them up.
        Engine.Run(0.1f);
    }

    /// <summary>The stored gear the shop leaves: the standard set and the item of the given name worn.</summary>
    static void Own(string item, string current, int value)
    {
        // Marks the standard set and the named item as owned, then writes the item's enum value
        // into the Current key (for example CurrentBow) that selects what is worn.
        EncryptedPlayerPrefs.SetInt("Standard", 1);
        EncryptedPlayerPrefs.SetInt(item, 1);
        EncryptedPlayerPrefs.SetInt(current, value);
    }

    static string Throw()
    {
        // Pulls from (-4,-1) back to (-5,-1.5) and releases. A second arrow is then loaded behind
        // the fired one, so the first in the list is returned.
        Do("drag -4 -1 -5 -1.5");
        Engine.Frame();
        return Arrows().First().name;
    }

    static void Die()
    {
        // A head hit from the enemy arrow ends the match for the default character; 2 s carries
        // play past the death.
        Do("trigger Player/head EnemyArrow(Clone)");
        Engine.Run(2f);
    }

    /// <summary>Opens a match, earns 30 coins with one kill and dies.</summary>
    static void DieHavingEarned()
    {
        // Seed 9 pays the kill in coins rather than diamonds. The 2.1 s lets the enemy finish
        // dying before the player dies.
        Open(9);
        Do($"trigger EnemyGreen(Clone)/head {Loaded()}");
        Engine.Run(2.1f);
        Die();
    }

    [Fact]
    public void FirstStartShowsTheTutorialAndPausesUntilItsBackButton()
    {
        // No FirstStart is stored, so the tutorial opens. After 5 s no enemy arrow has been
        // thrown, since the match is paused behind it.
        Boot("SingleMain");
        Engine.Run(5f);
        Assert.True(Shown("Canvas/UIMain/tutorialScreen"));
        Assert.DoesNotContain(All<EnemyArrowMovement>(), a => a.isThrown);

        // The back button closes the tutorial and unpauses, an enemy throw follows within 4.1 s,
        // and FirstStart is stored as 0.
        Do("click UIMain.ButtonTutorialBack");
        Assert.False(Shown("Canvas/UIMain/tutorialScreen") || Game.IsGamePaused);
        Assert.Contains("arrowThrow", Output(() => Engine.Run(4.1f)));
        Assert.Equal(0, EncryptedPlayerPrefs.GetInt("FirstStart", 1));
    }

    [Fact]
    public void WavesFollowTheScoreAndStartOnlyWhenEverySlotIsFree()
    {
        Open(2);
        for (int score = 0; score <= 20; score++)
        {
            // The score before each kill selects the single enemy: 0-5 green, 6-12 yellow, 13-20
            // red. Each head kill adds one to the score, and 2.1 s lets the replacement spawn.
            string expected = score <= 5 ? "EnemyGreen(Clone)" : score <= 12 ? "EnemyYellow(Clone)" : "EnemyRed(Clone)";
            Assert.Equal(new[] { expected }, Enemies());
            Do($"trigger {expected}/head {Loaded()}");
            Engine.Run(2.1f);
        }
        // After 21 kills a wave fills two slots, green and yellow.
        Assert.Equal(new[] { "EnemyGreen(Clone)", "EnemyYellow(Clone)" }, Enemies());

        // Killing only the green starts no new wave: 4 s later just the yellow remains.
        Do($"trigger EnemyGreen(Clone)/head {Loaded()}");
        Engine.Run(4f);
        Assert.Equal(new[] { "EnemyYellow(Clone)" }, Enemies());
    }

    [Fact]
    public void DragPullsTheBowAimsWithinLimitsAndReleaseThrowsWithTheDragsForce()
    {
        Own("Bow3", "CurrentBow", (int)BowType.Bow3);
        Open(3);
        string first = Loaded();
        // A drag straight after opening leaves the single arrow on the bow, so the throw needs the
        // 1 s that follows.
        Do("drag -4 -1 -5 -1.5");
        Assert.False(Arrows().Single().isThrown);

        Engine.Run(1f);
        // The pull (-1,-0.5) fires in the opposite direction (1,0.5): atan(0.5) = 26.6 degrees,
        // inside 24-27, at a speed of 12.5-13.2. A fresh arrow is loaded, making two.
        Assert.Equal(first, Throw());
        ArrowMovement thrown = Arrows().First();
        Vector2 velocity = thrown.GetComponent<Rigidbody2D>().velocity;
        Assert.True(thrown.isThrown);
        Assert.InRange(velocity.magnitude, 12.5f, 13.2f);
        Assert.InRange(Math.Atan2(velocity.y, velocity.x) * 180 / Math.PI, 24, 27);
        Assert.Equal(2, Arrows().Length);

        Engine.Run(1f);
        // A drag to (-4,3.5) that is still held shows bow stage 4 and the trajectory line. The
        // arrow points opposite (1,-4.5): atan2(-4.5,1) = -77.5, that is 282.5 degrees, inside
        // 275-285.
        Do("drag -3 -1 -4 3.5");
        Assert.False(Arrows().Last().isThrown);
        Assert.NotNull(GameObject.Find("BowStage4(Clone)"));
        Assert.NotEmpty(All<LineRenderer>());
        Assert.InRange(Arrows().Last().transform.eulerAngles.z, 275f, 285f);
    }

    [Fact]
    public void HitsTakeHealthByPartOnceAnArrowAndADeathCountsPaysAndFreesItsSlot()
    {
        Open(4);
        EnemyBehaviour enemy = All<EnemyBehaviour>().Single();
        string arrow = Loaded();
        // The same arrow triggers the body twice but health is 50 after both, so an arrow damages
        // an enemy once.
        Do($"trigger EnemyGreen(Clone)/body {arrow}");
        Do($"trigger EnemyGreen(Clone)/body {arrow}");
        Assert.Equal(50f, Kit.Get<float>(enemy, "health"));
        Engine.Run(1f);
        Throw();
        // A new arrow in the legs takes 34 more, leaving 16.
        Do($"trigger EnemyGreen(Clone)/legs {Loaded()}");
        Assert.Equal(16f, Kit.Get<float>(enemy, "health"));

        // The head kill logs a reported score of 1, pays 30 coins and sets both total kills and
        // best streak to 1.
        string output = Output(() => { Do($"trigger EnemyGreen(Clone)/head {Loaded()}"); Engine.Run(0.6f); });
        Assert.Contains("[GPGS] score reported: 1", output);
        Assert.Equal("30", Text("Canvas/CoinsText"));
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("SingleTotalKills", 0));
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("SingleMaxKillStreak", 0));
        // The enemy is still dying 0.6 + 1.3 = 1.9 s after the kill. By 2.1 s the single enemy is
        // no longer dying, as a new one fills the slot.
        Engine.Run(1.3f);
        Assert.True(All<EnemyBehaviour>().Single().dying);
        Engine.Run(0.2f);
        Assert.False(All<EnemyBehaviour>().Single().dying);
    }

    [Fact]
    public void ALuckyKillPaysTwoDiamonds()
    {
        // With seed 66 this kill pays 2 diamonds and no coins.
        Open(66);
        Do($"trigger EnemyGreen(Clone)/head {Loaded()}");
        Engine.Run(2f);
        Assert.Equal("2", Text("Canvas/DiamondsText"));
        Assert.Equal("0", Text("Canvas/CoinsText"));
    }

    [Fact]
    public void EnemyArrowWaitsThrowsAfterTheBowAnimationAndStrikesThePlayersPart()
    {
        Open(5);
        EnemyArrowMovement arrow = All<EnemyArrowMovement>().Single();
        // The enemy arrow draws a wait of 1-4 s. It is unthrown 0.1 s before the wait ends and
        // thrown 0.1 s after, with bow stage 5 on the enemy.
        float wait = Kit.Get<float>(arrow, "randomWaitTime");
        Assert.InRange(wait, 1f, 4f);
        Engine.Run(wait - 0.1f);
        Assert.False(arrow.isThrown);
        Engine.Run(0.2f);
        Assert.True(arrow.isThrown);
        Assert.NotNull(GameObject.Find("EnemyGreen(Clone)/EnemyBowStage5(Clone)"));
        Rigidbody2D body = arrow.GetComponent<Rigidbody2D>();
        int slot = All<EnemyBehaviour>().Single().SpawnPointIndex;
        // The arrow flies left, so -vx is used, and vx * mass / (0.5 * fixedDeltaTime) is compared
        // with the slot's speed tables. For example, foot 10 and head 16 allow 8 to 12.
        float foot = Game.FootShotSpeeds[slot], speed = -body.velocity.x * body.mass / (0.5f * Time.fixedDeltaTime);
        Assert.InRange(speed, foot - 2f, foot + (Game.HeadShotSpeeds[slot] - foot) / 3f);

        // Both trigger directions are sent. The body hit leaves the player on 50 and the arrow,
        // now kinematic, stuck under body1.
        Do("trigger EnemyArrow(Clone) Player/body1");
        Do("trigger Player/body1 EnemyArrow(Clone)");
        Assert.Equal(50, Health);
        Assert.True(body.isKinematic && arrow.transform.parent.name == "body1");
        // After the next enemy throw a leg hit takes 34 more, to 16, the same leg damage enemies
        // take.
        Engine.Run(4.1f);
        Do("trigger Player/legs EnemyArrow(Clone)");
        Assert.Equal(16, Health);
    }

    [Fact]
    public void ATouchOnTheRightRaisesTheShieldOncePerWaveAndItHoldsTheBow()
    {
        Open(6);
        Engine.Run(1f);
        // A touch at (8,4) raises nothing, while (4,0) raises the shield with its timer and hides
        // the shield icon.
        Do("touch 8 4");
        Assert.False(Game.Shield.activeSelf);
        Do("touch 4 0");
        Assert.True(Game.Shield.activeSelf && Shown("ShieldTimer"));
        Assert.False(Shown("Canvas/ShieldIcon"));
        // While the shield is up a drag throws nothing and shows the wait warning. An enemy arrow
        // that hits the shield lodges under it.
        Do("drag -4 -1 -5 -1.5");
        Assert.False(Arrows().Single().isThrown);
        Assert.True(Game.ShieldWaitWarning.activeSelf);
        Do("trigger EnemyArrow(Clone) Shield");
        Assert.Equal("Shield", All<EnemyArrowMovement>().First().transform.parent.name);

        // 0.6 s later shield and warning are gone, and a further touch in the same wave raises
        // nothing.
        Engine.Run(0.6f);
        Assert.False(Game.Shield.activeSelf || Game.ShieldWaitWarning.activeSelf);
        Do("touch 4 0");
        Assert.False(Game.Shield.activeSelf);
    }

    [Fact]
    public void GiftsDropAboveTheRightmostEnemyOnlyAsNeededAndAShotCoinCasePays()
    {
        Open(7);
        // Each of three 10 s drops leaves exactly one PotionTimer, on a CoinCase.
        for (int drop = 0; drop < 3; drop++)
        {
            Engine.Run(10f);
            Assert.Equal("CoinCase(Clone)", All<PotionTimer>().Single().transform.parent.name);
        }
        GameObject gift = GameObject.Find("CoinCase(Clone)");
        Vector3 enemy = GameObject.FindGameObjectWithTag("Enemy").transform.position;
        // The gift sits 2.7 above the enemy's position.
        Assert.Equal(enemy + new Vector3(0f, 2.7f, 0f), gift.transform.position);

        // Shooting the case pays 25 coins within 0.7 s. The gift is destroyed, and Unity's bool
        // conversion makes a destroyed object test false.
        Do($"trigger {Loaded()} CoinCase(Clone)");
        Engine.Run(0.7f);
        Assert.Equal("25", Text("Canvas/CoinsText"));
        Assert.False(gift);
    }

    [Fact]
    public void GameOverOffersARevivePricedByRevivesAndThenTheResults()
    {
        // With 300 coins, dying plays the death and defeat sounds and offers a revive for 250
        // coins.
        EncryptedPlayerPrefs.SetInt("CoinCount", 300);
        Open(8);
        string output = Output(Die);
        Assert.Contains("deathPlayer", output);
        Assert.Contains("defeat", output);
        Assert.Equal("250", Text("Canvas/ContinueScreen/PayCoinButton/Text"));

        // Paying revives the player at 100 health after 3 s and leaves 300 - 250 = 50 coins.
        Do("click UIMain.ButtonContinueScreenPayCoin");
        Engine.Run(3f);
        Assert.False(Game.IsGameOver);
        Assert.Equal(100, Health);
        Assert.Equal("50", Text("Canvas/CoinsText"));

        // The next revive costs more than the 50 coins left, so the button offers diamonds at 2,
        // and accepting opens the purchase panel.
        Die();
        Do("click UIMain.ButtonContinueScreenPayCoin");
        Assert.Equal("2", Text("Canvas/Diamonds4CoinsPopup/Button/Text"));
        Do("click UIMain.ButtonDiamond4CoinsPopupYes");
        Assert.True(Shown("Canvas/IAPPanel"));
        // Two Escapes back out of the panel and the continue screen; 3 s later the results show no
        // kills and under a minute played.
        Do("key Escape");
        Do("key Escape");
        Engine.Run(3f);
        Assert.Equal("Total kills: 0", Text("Canvas/GameoverScreen/totalKillsText"));
        Assert.StartsWith("Time played: 00:00:", Text("Canvas/GameoverScreen/timePlayedText"));
        // HoursPlayed holds seconds, 10-20 here, and going home does not add to it again.
        int played = EncryptedPlayerPrefs.GetInt("HoursPlayed", 0);
        Assert.InRange(played, 10, 20);
        Do("click UIMain.ButtonHome");
        Assert.Equal(played, EncryptedPlayerPrefs.GetInt("HoursPlayed", 0));
    }

    [Fact]
    public void RewardedAdsReviveDoubleTheCoinsAndDoubleACampaignVictory()
    {
        DieHavingEarned();
        // A rewarded video watched to the end revives the player.
        Assert.Contains("rewardedVideo Finished", Output(() => Do("click UIMain.ButtonContinueScreenVideoAd")));
        Engine.Run(3f);
        Assert.False(Game.IsGameOver);

        // The second death no longer offers the video revive. The double-coins screen offers the
        // 30 earned, and accepting makes 60 and moves on to the results.
        Die();
        Assert.False(Shown("Canvas/ContinueScreen/VideoAdButton"));
        Engine.Run(3f);
        Assert.Contains("30", Text("Canvas/X2CoinsScreen/Text"));
        Do("click UIMain.ButtonX2CoinsScreenYes");
        Assert.Equal("60", Text("Canvas/CoinsText"));
        Assert.True(Shown("Canvas/GameoverScreen"));
        Assert.False(Shown("Canvas/X2CoinsScreen"));

        // With a campaign level set, the victory double-coins button doubles again, 60 to 120.
        InventoryController.instance.CampaignLevel = 1;
        Do("click UIMain.ButtonCampVictoryX2CoinsScreenYes");
        Assert.Equal("120", Text("Canvas/CoinsText"));
        Assert.True(Shown("Canvas/CampVictoryScreen"));
    }

    [Fact]
    public void AnAdNotWatchedToTheEndGivesNothingAndTheMatchGoesOnWithoutIt()
    {
        DieHavingEarned();
        // SkipNextForTests ends the next ad unfinished. The revive is refused and play moves to
        // double-coins, where a skipped ad keeps 30 coins.
        Advertisement.SkipNextForTests();
        Do("click UIMain.ButtonContinueScreenVideoAd");
        Assert.True(Shown("Canvas/X2CoinsScreen"));
        Advertisement.SkipNextForTests();
        Do("click UIMain.ButtonX2CoinsScreenYes");
        Assert.Equal("30", Text("Canvas/CoinsText"));
        Assert.True(Shown("Canvas/GameoverScreen"));

        // A skipped campaign-victory ad also leaves 30 coins while the victory screen still shows.
        InventoryController.instance.CampaignLevel = 1;
        Advertisement.SkipNextForTests();
        Do("click UIMain.ButtonCampVictoryX2CoinsScreenYes");
        Assert.Equal("30", Text("Canvas/CoinsText"));
        Assert.True(Shown("Canvas/CampVictoryScreen"));
    }

    [Fact]
    public void WithNoAdReadyTheCheckInternetPopupShows()
    {
        Open(9);
        Die();
        // With no ad ready the check-internet popup opens and the game stays over. The finally
        // block restores readiness even if the click throws.
        Advertisement.ReadyForTests(false);
        try { Do("click UIMain.ButtonContinueScreenVideoAd"); }
        finally { Advertisement.ReadyForTests(true); }
        Assert.True(Shown("Canvas/UIMain/checkInternetPopup"));
        Assert.True(Game.IsGameOver);
    }

    [Fact]
    public void PauseAndPurchasePanelStopTheMatchAndBackClosesThemInOrderThenLeaves()
    {
        // ShowAd 1 makes Restart show an interstitial.
        EncryptedPlayerPrefs.SetInt("ShowAd", 1);
        Boot("SingleMain");
        // Pausing sets timeScale to 0, and Escape resumes.
        Do("click UIMain.ButtonPause");
        Assert.Equal(0f, Time.timeScale);
        Do("key Escape");
        Assert.False(Shown("Canvas/UIMain/tutorialScreen"));
        // The purchase panel keeps the game flagged as paused while time runs at 1. The first
        // Escape closes the pause, the second closes the panel and unpauses.
        Do("click UIMain.ButtonIAP");
        Do("key Escape");
        Assert.Equal(1f, Time.timeScale);
        Assert.True(Game.IsGamePaused && Shown("Canvas/IAPPanel"));
        Do("key Escape");
        Assert.False(Game.IsGamePaused || Shown("Canvas/IAPPanel"));

        // Restart reloads SingleMain. Escape then leaves for MainMenu and stores StateReturn 1.
        Assert.Contains("[Admob] interstitial shown", Output(() => Do("click UIMain.ButtonRestart")));
        Assert.Equal("SingleMain", Active);
        Do("key Escape");
        Assert.Equal("MainMenu", Active);
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("StateReturn", 0));
    }

    [Fact]
    public void BackSavesTheMatchAndSingleRestoresItAfterTheCountdown()
    {
        Open(11);
        // The score is forced to 20 and two kills make it 22. After a body hit and 4 s, Escape
        // saves one enemy arrow and one enemy.
        Kit.Set(Game, "score", 20);
        Do($"trigger EnemyGreen(Clone)/head {Loaded()}");
        Engine.Run(2.1f);
        Do($"trigger EnemyGreen(Clone)/head {Loaded()}");
        Engine.Run(2.1f);
        Do("trigger Player/body1 EnemyArrow(Clone)");
        Engine.Run(4f);
        Vector3 enemy = GameObject.FindGameObjectWithTag("Enemy").transform.position;
        Do("key Escape");
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("StateNumOfEnemyArrows", 0));
        Assert.Equal(1, EncryptedPlayerPrefs.GetInt("StateNumOfEnemies", 0));

        // Starting a single game from the menu restores the saved match after the 3.1 s countdown:
        // score 22, health 50, an enemy at the saved position and the saved arrow as
        // EnemyArrowState.
        Do("click IUMainMenu.ButtonSingleGame");
        Engine.Run(3.1f);
        Assert.Equal(22, Kit.Get<int>(Game, "score"));
        Assert.Equal(50, Health);
        Assert.Contains(enemy, GameObject.FindGameObjectsWithTag("Enemy").Select(e => e.transform.position));
        Assert.NotNull(GameObject.Find("EnemyArrowState(Clone)"));

        // Dying and then leaving stores StateReturn 0, so the finished match is not offered again.
        Die();
        Do("key Escape");
        Assert.Equal(0, EncryptedPlayerPrefs.GetInt("StateReturn", 1));
    }

    [Fact]
    public void PlainArrowsKnockHelmetsOffButABogatyrsStaysOn()
    {
        Open(13);
        // Plain arrows knock the green's helmet off, while the campaign bogatyr's helmet stays on.
        Game.InstantiateCampaignEnemy("bogatyr");
        foreach (string enemy in new[] { "EnemyGreen(Clone)", "EnemyBogatyr(Clone)" })
        {
            Engine.Run(1f);
            Do($"trigger {Throw()} {enemy}/head/helmet");
        }
        Assert.False(Shown("EnemyGreen(Clone)/head/helmet"));
        Assert.True(Shown("EnemyBogatyr(Clone)/head/helmet"));
    }

    [Fact]
    public void AStrongArrowPassesThroughAndLeavesTheHelmetOn()
    {
        Own("Strong", "CurrentArrow", (int)ArrowType.Strong);
        Open(14);
        Engine.Run(1f);
        // A Strong arrow that passes through the helmet and body leaves the helmet on; the arrow
        // stays in the scene and is not stuck as kinematic.
        string arrow = Throw();
        Do($"trigger {arrow} EnemyGreen(Clone)/head/helmet");
        Do($"trigger {arrow} EnemyGreen(Clone)/body");
        Assert.True(Shown("EnemyGreen(Clone)/head/helmet") && Shown(arrow));
        Assert.False(GameObject.Find(arrow).GetComponent<Rigidbody2D>().isKinematic);
    }

    [Fact]
    public void AFlamedArrowBurnsOnUntilTheEnemyDies()
    {
        Own("Flamed", "CurrentArrow", (int)ArrowType.Flamed);
        Open(15);
        EnemyBehaviour enemy = All<EnemyBehaviour>().Single();
        // Burning after one body hit leaves 1-40 health after 1 s and kills within 3.5 s.
        Do($"trigger EnemyGreen(Clone)/body {Loaded()}");
        Engine.Run(1f);
        Assert.InRange(Kit.Get<float>(enemy, "health"), 1f, 40f);
        Engine.Run(2.5f);
        Assert.True(enemy.dying);

        // The campaign janissary also dies from burning within 8 s.
        Game.InstantiateCampaignEnemy("janissary");
        Engine.Run(0.1f);
        EnemyBehaviour janissary = All<EnemyBehaviour>().Single(e => e.Type == EnemyType.Janissary);
        Do($"trigger EnemyJanissary(Clone)/body {Loaded()}");
        Engine.Run(8f);
        Assert.True(janissary.dying);
    }

    [Fact]
    public void AJanissaryRegeneratesAfterABodyHitYetDiesFromAHeadShot()
    {
        Open(16);
        Game.InstantiateCampaignEnemy("janissary");
        Engine.Run(0.1f);
        EnemyBehaviour janissary = All<EnemyBehaviour>().Single(e => e.Type == EnemyType.Janissary);
        // One second after a body hit the janissary is back to 100.
        Do($"trigger EnemyJanissary(Clone)/body {Loaded()}");
        Engine.Run(1.1f);
        Assert.Equal(100f, Kit.Get<float>(janissary, "health"));
        // A legs hit followed by a body hit from the earlier thrown arrow also heals back to 100
        // within 2 s.
        string first = Throw();
        Engine.Run(1.1f);
        Do($"trigger EnemyJanissary(Clone)/legs {Loaded()}");
        Engine.Run(0.2f);
        Do($"trigger EnemyJanissary(Clone)/body {first}");
        Engine.Run(2f);
        Assert.Equal(100f, Kit.Get<float>(janissary, "health"));
        // A head shot kills it at once.
        Do($"trigger EnemyJanissary(Clone)/head {Loaded()}");
        Assert.True(janissary.dying);
    }

    [Fact]
    public void ABogatyrKeepsHisHelmetAndOutlivesAHeadShot()
    {
        Own("Bogatyr", "CurrentCharacter", (int)CharacterType.Bogatyr);
        Open(17);
        // As Bogatyr, the enemy arrow on the helmet and head leaves the helmet on, full health and
        // the match running.
        Do("trigger EnemyArrow(Clone) Player/head/helmet");
        Do("trigger Player/head EnemyArrow(Clone)");
        Assert.True(Shown("Player/head/helmet"));
        Assert.Equal(100, Health);
        Assert.False(Game.IsGameOver);
    }

    [Fact]
    public void ATemplarRaisesTheShieldTwiceAWaveAndALongShieldHoldsLonger()
    {
        Own("Templar", "CurrentCharacter", (int)CharacterType.Templar);
        Own("Long", "CurrentShield", (int)ShieldType.Long);
        Open(18);
        // As Templar the match starts with two shield icons, and the first touch removes the
        // second icon.
        Assert.True(Shown("Canvas/ShieldIcon2"));
        Do("touch 4 0");
        Assert.False(Shown("Canvas/ShieldIcon2"));
        // The Long shield is still up 2.1 s after raising. The second use hides the last icon, and
        // 2.3 s later a third touch raises nothing.
        Engine.Run(2.1f);
        Assert.True(Game.Shield.activeSelf);
        Engine.Run(0.2f);
        Do("touch 4 0");
        Assert.True(Game.Shield.activeSelf);
        Assert.False(Shown("Canvas/ShieldIcon"));
        Engine.Run(2.3f);
        Do("touch 4 0");
        Assert.False(Game.Shield.activeSelf);
    }

    [Fact]
    public void WhenHurtAndBareHeadedAShotPotionHealsAndAShotHelmetIsWorn()
    {
        Open(5);
        // A body hit brings the player to 50 and a helmet hit knocks the helmet off. After 9.4 s a
        // health potion drops, and shooting it heals to 100.
        Do("trigger Player/body1 EnemyArrow(Clone)");
        Do("trigger EnemyArrow(Clone) Player/head/helmet");
        Engine.Run(9.4f);
        Do($"trigger {Throw()} HealthPotion(Clone)");
        Engine.Run(1.1f);
        Assert.Equal(100, Health);
        // 9 s later a helmet gift drops, and shooting it puts the helmet back on.
        Engine.Run(9f);
        Do($"trigger {Loaded()} HelmetGift(Clone)");
        Assert.True(Shown("Player/head/helmet"));
    }

    [Fact]
    public void AnExpiredChukonuIsHandedBackAtMatchStart()
    {
        // Bow2 is owned, the Chukonu is worn, and its start time is three hours back. Opening the
        // match falls back to Bow2, drops the Chukonu and shows the bowSprites sprite for Bow2.
        Own("Bow2", "CurrentBow", (int)BowType.Chukonu);
        EncryptedPlayerPrefs.SetInt("Chukonu", 1);
        DateTime bought = DateTime.Now.AddHours(-3);
        EncryptedPlayerPrefs.SetString("ChukonuStartTime", $"{bought.Year},{bought.Month},{bought.Day},{bought.Hour},{bought.Minute},{bought.Second}");
        Open(12);
        Assert.Equal(BowType.Bow2, InventoryController.instance.CurrentBow);
        Assert.DoesNotContain(BowType.Chukonu, InventoryController.instance.OwnedBows);
        Assert.Equal("bowSprites" + (int)BowType.Bow2, GameObject.Find("bow").GetComponent<SpriteRenderer>().sprite.name);
    }
}
