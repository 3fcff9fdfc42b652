/*
 * Drives the Shop, Training and Profile scenes through the TestHost commands. Each test seeds
 * PlayerPrefs before Boot wherever the result depends on stored coins, diamonds, ownership or
 * statistics. It then sends command strings through Do and reads results back from scene objects
 * found by hierarchy path, or from the InventoryController and TrainingManager singletons. Scene
 * changes go through Load so lookups run in the newly loaded scene. Later steps in a test build on
 * the purchases and selections left by earlier ones.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class ShopTrainingProfileTests : TestHost
{
    static InventoryController Inventory => InventoryController.instance;
    /// <summary>
    /// GameObject.Find returns only active objects, so this is false both for a missing path and
    /// for an object that exists but is deactivated.
    /// </summary>
    static bool Shown(string path) => GameObject.Find(path) != null;
    /// <summary>
    /// A missing path or a missing Text component throws a NullReferenceException rather than
    /// failing an assertion.
    /// </summary>
    static string TextAt(string path) => GameObject.Find(path).GetComponent<Text>().text;
    /// <summary>
    /// The null-conditional returns null for a renderer with no sprite; a missing object or
    /// renderer still throws.
    /// </summary>
    static string SpriteAt(string path) => GameObject.Find(path).GetComponent<SpriteRenderer>().sprite?.name;

    /// <summary>A button that loads a scene, and the new scene's first frame.</summary>
    static void Load(string click)
    {
        Do("click " + click);
        // Advances exactly one frame so the following lookups run after the new scene's first
        // update.
        Engine.Frame();
    }

    [Fact]
    public void ShopTabShowsItsContainerAndShopReopensOnTheTabLeftForTraining()
    {
        Boot("Shop");
        Assert.True(Shown("Canvas/Characters/Janissary"));
        // Container 2 swaps the default Characters container for Helmets, so both are checked to
        // show the previous container is hidden.
        Do("click UIShop.ButtonContainers 2");
        Assert.True(Shown("Canvas/Helmets/Helmet1"));
        Assert.False(Shown("Canvas/Characters"));

        // Tries armor 1 in Training and comes back; the shop reopens on Armors, the category of
        // the tried item, not on the Helmets tab clicked last or the default Characters.
        Load("UIShop.ButtonTryArmor 1");
        Load("UITraining.ButtonShop");
        Assert.Equal("Shop", Active);
        Assert.True(Shown("Canvas/Armors/Armor1"));
        Assert.False(Shown("Canvas/Characters"));
    }

    [Fact]
    public void BuyingChargesCoinsOrDiamondsAndWearsTheItemOnce()
    {
        PlayerPrefs.SetInt("CoinCount", 5000);
        PlayerPrefs.SetInt("DiamondCount", 900);
        Boot("Shop");
        // With 900 diamonds seeded, the label drops to 0, so character 1 costs 900 diamonds;
        // buying it also puts on the Janissary bow.
        Do("click UIShop.ButtonBuyCharacter 1");
        Assert.Equal("0", TextAt("Canvas/DiamondsText"));
        Assert.Equal(BowType.Janissary, Inventory.CurrentBow);

        // The second click on the now-owned bow does not charge again: 5000 - 3000 = 2000 coins
        // remain and CoinsSpent records 3000 once. Buying the bow also sets the character back to
        // Standard.
        Do("click UIShop.ButtonBuyBow 2");
        Do("click UIShop.ButtonBuyBow 2");
        Assert.Equal("2000", TextAt("Canvas/CoinsText"));
        Assert.Equal(3000, PlayerPrefs.GetInt("CoinsSpent"));
        Assert.Equal(CharacterType.Standard, Inventory.CurrentCharacter);
        Assert.Equal(BowType.Bow2, Inventory.CurrentBow);
        // In the Bows container an owned, worn item hides Buy and Try and shows only the tick.
        Do("click UIShop.ButtonContainers 1");
        Assert.False(Shown("Canvas/Bows/Bow2/Buy"));
        Assert.False(Shown("Canvas/Bows/Bow2/Try"));
        Assert.True(Shown("Canvas/Bows/Bow2/Tick"));
    }

    [Fact]
    public void TooFewCoinsOffersDiamondsAndTooFewDiamondsOpensThePurchasePanel()
    {
        PlayerPrefs.SetInt("DiamondCount", 4);
        Boot("Shop");
        // With no coins seeded, helmet 1 offers diamonds for coins at 4, exactly the stored 4
        // diamonds, so accepting wears the helmet and closes the popup.
        Do("click UIShop.ButtonBuyHelmet 1");
        Assert.Equal("4", TextAt("Canvas/Diamonds4CoinsPopup/Button/Text"));
        Do("click UIShop.ButtonDiamond4CoinsPopupYes");
        Assert.Equal(HelmetType.Helmet1, Inventory.CurrentHelmet);
        Assert.False(Shown("Canvas/Diamonds4CoinsPopup"));

        // Character 3 asks 1000 diamonds against the 4 - 4 = 0 left, so accepting opens the
        // purchase panel and the Templar stays unowned.
        Do("click UIShop.ButtonBuyCharacter 3");
        Assert.Equal("1000", TextAt("Canvas/Diamonds4CoinsPopup/Button/Text"));
        Do("click UIShop.ButtonDiamond4CoinsPopupYes");
        Assert.True(Shown("Canvas/IAPPanel"));
        Assert.DoesNotContain(CharacterType.Templar, Inventory.OwnedCharacters);
    }

    [Fact]
    public void ChukonuCountsDownTwoHoursAndIsHandedBackWhenExpired()
    {
        PlayerPrefs.SetInt("DiamondCount", 20);
        Boot("Shop");
        // Bow 8 is the Chukonu, worn at once. Its label counts down from two hours, so shortly
        // after buying it reads 01:59:5x, which the StartsWith prefix allows.
        Do("click UIShop.ButtonBuyBow 8");
        Do("click UIShop.ButtonContainers 1");
        Assert.Equal(BowType.Chukonu, Inventory.CurrentBow);
        Assert.StartsWith("Remaining time\n01:59:5", TextAt("Canvas/Bows/Chukonu/ChukonuText"));

        // Rewrites the stored start two hours back in the comma-separated
        // year,month,day,hour,minute,second form, so the next frame finds the rental over.
        DateTime start = DateTime.Now.AddHours(-2);
        PlayerPrefs.SetString("ChukonuStartTime", string.Join(",", start.Year, start.Month, start.Day, start.Hour, start.Minute, start.Second));
        // One frame is enough: the label reads Expired, the bow leaves the owned list and Buy
        // returns.
        Engine.Frame();
        Assert.Equal("Expired", TextAt("Canvas/Bows/Chukonu/ChukonuText"));
        Assert.DoesNotContain(BowType.Chukonu, Inventory.OwnedBows);
        Assert.True(Shown("Canvas/Bows/Chukonu/Buy"));
    }

    [Fact]
    public void TryingSetsOnlyThatItemAndTrainingWearsIt()
    {
        Boot("Shop");
        // Trying bow 3 opens Training with the bow renderer showing bow1Sprites2.
        Load("UIShop.ButtonTryBow 3");
        Assert.Equal("bow1Sprites2", SpriteAt("bow"));
        Load("UITraining.ButtonShop");

        // Trying character 3 resets the tried bow to Standard, yet Training equips the Templar bow
        // with that character's weapon, helmet and armor sprites.
        Load("UIShop.ButtonTryCharacter 3");
        Assert.Equal(BowType.Standard, Inventory.TryBow);
        Assert.Equal(BowType.Templar, TrainingManager.instance.CurrentBow);
        Assert.Equal("sadak11", SpriteAt("Player/sadak"));
        Assert.Equal("helmet13", SpriteAt("Player/head/helmet"));
        Assert.Equal("armor9", SpriteAt("Player/armor"));
    }

    [Fact]
    public void TrainingThrowsAndTheTargetTakesHitsFadesAndRespawns()
    {
        // A fixed seed keeps the spawned target's behaviour repeatable between runs.
        UnityEngine.Random.InitState(1);
        Boot("Training");
        Inventory.ArrowBought(ArrowType.Flamed);
        Slider health = GameObject.Find("Canvas/SamanHealthSlider").GetComponent<Slider>();
        Assert.Equal(100f, health.value);
        Do("wait 1.1");
        // Drags from (-3,-2) to (-4.2,-2.5) and runs one frame. Carriage returns are stripped so
        // the sound line matches on any line ending.
        string output = Output(() => { Do("drag -3 -2 -4.2 -2.5"); Engine.Frame(); });
        Assert.Contains("yayGerme1", output);
        Assert.Contains("[Sound] arrowThrow\n", output.Replace("\r", ""));
        // The thrown arrow is still ArrowStandard, so buying the flamed arrow does not by itself
        // change what is loaded.
        Assert.True(GameObject.Find("ArrowStandard(Clone)").GetComponent<ArrowMovementTraining>().isThrown);

        Do("trigger SamanAdam(Clone)/body ArrowStandard(Clone)");
        Do("trigger SamanAdam(Clone)/leg ArrowStandard(Clone)");
        // A body hit and a leg hit together take 100 - 16 = 84.
        Assert.Equal(16f, health.value);
        // The head hit finishes it: 0.3 s later the target is fading (alpha below 1), and 0.3 s
        // after that a new target has full health.
        Do("trigger SamanAdam(Clone)/head ArrowStandard(Clone)");
        Do("wait 0.3");
        Assert.True(GameObject.Find("SamanAdam(Clone)").GetComponent<SpriteRenderer>().color.a < 1f);
        Do("wait 0.3");
        Assert.Equal(100f, health.value);
    }

    [Fact]
    public void ShieldUsesFollowTheCharacterAndLastAsLongAsTheShieldType()
    {
        Boot("Training");
        // Character 1 grants one shield use. Character 3 then raises the shield with a touch at
        // (3,-2), and the shield has dropped within 1.3 s.
        Do("click UITraining.ButtonCharacters 1");
        Assert.Equal(1, TrainingManager.instance.ShieldUse);
        Do("click UITraining.ButtonCharacters 3");
        Do("touch 3 -2");
        Assert.True(Shown("Player/Shield"));
        Do("wait 1.3");
        Assert.False(Shown("Player/Shield"));

        // Shield type 1 lasts longer: still up at 1.3 s, gone by 2.3 s. The last touch raises
        // nothing because the uses are spent.
        Do("click UITraining.ButtonShields 1");
        Do("touch 3 -2");
        Do("wait 1.3");
        Assert.True(Shown("Player/Shield"));
        Do("wait 1");
        Assert.False(Shown("Player/Shield"));
        Do("touch 3 -2");
        Assert.False(Shown("Player/Shield"));
    }

    [Fact]
    public void FlamedArrowKeepsDrainingTheTarget()
    {
        Boot("Training");
        // Arrow power 1 lights the fire animation on the bow's loaded arrow. One second after a
        // body hit, health is checked as a range because the drain depends on the time that
        // passes.
        Do("click UITraining.ButtonArrowPowers 1");
        Assert.True(TrainingManager.instance.PlayerBow.transform.Find("Arrow/fireAnim").gameObject.activeSelf);
        Do("trigger SamanAdam(Clone)/body ArrowFlamed(Clone)");
        Do("wait 1");
        Assert.InRange(GameObject.Find("Canvas/SamanHealthSlider").GetComponent<Slider>().value, 30f, 36f);
    }

    [Fact]
    public void TutorialPausesTheBowAndStopsTheButtonShake()
    {
        Boot("Training");
        Do("click UITraining.ButtonTutorial");
        // After 2.5 s the button is back at scale one, so opening the tutorial stopped its shake.
        // A drag meanwhile throws nothing, and Escape closes the screen and unpauses.
        Do("wait 2.5");
        Assert.Equal(Vector3.one, GameObject.Find("Canvas/TutorialButton").transform.localScale);
        Do("drag -3 -2 -4.2 -2.5");
        Assert.False(GameObject.Find("ArrowStandard(Clone)").GetComponent<ArrowMovementTraining>().isThrown);
        Do("key Escape");
        Assert.False(Shown("Canvas/TutorialScreen"));
        Assert.False(TrainingManager.instance.IsGamePaused);
    }

    [Fact]
    public void ProfileShowsStatisticsGreysLockedItemsAndWearsChosenOnes()
    {
        PlayerPrefs.SetInt("CoinsSpent", 4000);
        // HoursPlayed holds seconds: 90061 = 25 h 1 min 1 s, shown as 25:01:01 without wrapping at
        // a day. Two kills and one death give 2/3, shown truncated as 66%.
        PlayerPrefs.SetInt("HoursPlayed", 90061);
        PlayerPrefs.SetInt("SingleTotalKills", 2);
        PlayerPrefs.SetInt("SingleTotalDeaths", 1);
        // MusicOn 0 turns the music toggle off, while sfx, left unset, stays on.
        PlayerPrefs.SetInt("MusicOn", 0);
        PlayerPrefs.SetInt("Janissary", 1);
        Boot("Profile");
        Assert.Equal("Coins spent: 4000", TextAt("Canvas/Profile/CoinsSpentText"));
        Assert.Equal("Hours played: 25:01:01", TextAt("Canvas/Profile/HoursPlayedText"));
        Assert.Equal("Success rate: 66%", TextAt("Canvas/Profile/SingleKillDeathRatioText"));
        Assert.False(GameObject.Find("Canvas/Profile/musicToggle").GetComponent<Toggle>().isOn);
        Assert.True(GameObject.Find("Canvas/Profile/sfxToggle").GetComponent<Toggle>().isOn);

        // Only owned characters are clickable: Janissary was seeded as owned, Templar was not.
        Do("click UIProfile.ButtonContainers 0");
        Assert.True(GameObject.Find("Canvas/Characters/Janissary").GetComponent<Button>().enabled);
        Assert.False(GameObject.Find("Canvas/Characters/Templar").GetComponent<Button>().enabled);
        // Choosing character 1 wears the Janissary armor and shows bow9 in the profile preview.
        Do("click UIProfile.ButtonCharacters 1");
        Assert.Equal(ArmorType.Janissary, Inventory.CurrentArmor);
        Assert.Equal("bow9", SpriteAt("Canvas/Profile/bowSR"));
        // Choosing a shield and a helmet leaves the character and bow at Standard.
        Do("click UIProfile.ButtonShields 0");
        Do("click UIProfile.ButtonHelmets 0");
        Assert.Equal(CharacterType.Standard, Inventory.CurrentCharacter);
        Assert.Equal(BowType.Standard, Inventory.CurrentBow);

        Load("UIProfile.ButtonHome");
        Assert.Equal("MainMenu", Active);
    }
}
