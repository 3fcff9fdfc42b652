/*
 * Plays multiplayer from the lobby into matches against the bot, reading the match controller's
 * fields by name through Kit. BotMatch seeds the random generator, boots the lobby, presses Play
 * and runs 5.7 s so the countdown is over and the bot stands. Shoot waits 1.1 s for the next arrow
 * and drags it, Thrown takes the last thrown player arrow, BotArrow polls frames for the bot's
 * arrow, Hit sends a trigger between an arrow and a named body part, and Kill chains these into
 * whole rounds. The fixed seed decides the bot's gear, aim and answers.
 */
using System.Linq;
using Example;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Multiplayer on the Photon stand-in: the lobby, and matches against the bot.</summary>
public class MultiplayerTests : TestHost
{
    /// <summary>
    /// The current match controller, read anew on each use, so it follows a rematch that builds a
    /// new one.
    /// </summary>
    static MultiGameContPhoton Game => MultiGameContPhoton.instance;
    static GameObject Enemy => Kit.Get<GameObject>(Game, "enemy");
    static GameObject Player => Kit.Get<GameObject>(Game, "player");
    static string Text(string field) => Kit.Get<Text>(Game, field).text;
    /// <summary>
    /// side is "enemy" or "player", giving the field enemyHealthSlider or playerHealthSlider.
    /// </summary>
    static float Health(string side) => Kit.Get<Slider>(Game, side + "HealthSlider").value;

    /// <summary>From the lobby to a bot match whose countdown is over and whose bot stands.</summary>
    static void BotMatch(int seed, ArrowType arrow = ArrowType.Standard)
    {
        Random.InitState(seed);
        Boot("Lobby");
        Do("click LobbyPhoton.ButtonPlay");
        // Bought after Play and before the match runs; with ArrowType.Strong the bot then carries
        // that type too.
        InventoryController.instance.ArrowBought(arrow);
        Engine.Run(5.7f);
    }

    /// <summary>Waits for the next arrow and drags it up and to the right.</summary>
    static GameObject Shoot()
    {
        Engine.Run(1.1f);
        // Pulling from (-2,0) back to (-3.5,-0.5) launches the arrow up and to the right.
        Do("drag -2 0 -3.5 -0.5");
        return Thrown();
    }

    static GameObject Thrown()
    {
        Engine.Frame();
        // Last with a predicate throws if no player arrow has been thrown yet.
        return Object.FindObjectsOfType(typeof(ArrowMovementPhoton)).Cast<ArrowMovementPhoton>().Last(a => a.isThrown).gameObject;
    }

    /// <summary>Runs frames until the bot has an arrow aiming (or flying).</summary>
    static GameObject BotArrow(bool flying)
    {
        // Engine.Frame sits in the loop's step, so the first check comes before any frame; aiming
        // means not thrown and kinematic, flying means thrown and not kinematic, and after 300
        // frames null is returned.
        for (int i = 0; i < 300; i++, Engine.Frame())
        {
            BotArrowMovement arrow = Object.FindObjectsOfType(typeof(BotArrowMovement)).Cast<BotArrowMovement>()
                .LastOrDefault(a => a.isThrown == flying && a.GetComponent<Rigidbody2D>().isKinematic != flying);
            if (arrow != null) return arrow.gameObject;
        }
        return null;
    }

    static void Hit(GameObject arrow, GameObject target, string part) => Do("trigger " + arrow.name + " " + target.name + "/" + part);

    /// <summary>Head shots by the player on the enemy, or by the bot on the player, each round to its end.</summary>
    static void Kill(bool enemy, int times)
    {
        for (int i = 0; i < times; i++)
        {
            // A head shot ends the round and 2.1 s lets the next one start.
            Hit(enemy ? Shoot() : BotArrow(true), enemy ? Enemy : Player, "head");
            Engine.Run(2.1f);
        }
    }

    [Fact]
    public void MultiplayerFromMainMenuFindsNoOpponentAndStartsABotMatch()
    {
        Random.InitState(1);
        Boot("MainMenu");
        InventoryController inventory = InventoryController.instance;
        // The list is emptied first; after the match it holds every bot name but the chosen
        // enemy's, so it was refilled.
        inventory.MultiAvailableBotNames.Clear();
        Do("click IUMainMenu.ButtonMultiGame");
        Engine.Run(1f);
        Assert.Equal("Lobby", Active);
        Do("click LobbyPhoton.ButtonPlay");
        Engine.Run(2.3f);

        Assert.Equal("MultiMain", Active);
        Assert.True(inventory.MultiPlayWithBot);
        Assert.True(PhotonNetwork.offlineMode && PhotonNetwork.inRoom);
        Assert.Equal(Kit.Get<string[]>(inventory, "multiBotNames").Length - 1, inventory.MultiAvailableBotNames.Count);
        Assert.DoesNotContain(inventory.MultiEnemyName, inventory.MultiAvailableBotNames);
        int[] counts = { Kit.Count<BowType>(), Kit.Count<HelmetType>(), Kit.Count<ArmorType>(), Kit.Count<ArrowType>(), Kit.Count<ShieldType>() };
        // Each of the bot's five item indices lies within the size of its enum.
        Assert.All(inventory.MultiBotItems.Zip(counts), item => Assert.InRange(item.First, 0, item.Second - 1));
    }

    [Fact]
    public void MatchCountsDownThenDrawsBothSidesAndMirrorsTheBot()
    {
        Random.InitState(2);
        Boot("Lobby");
        Do("click InputField.text robin");
        Do("click LobbyPhoton.ButtonPlay");
        Engine.Run(2.3f);
        // At 2.3 s the message queue is paused; the countdown reads 3 at 2.4 s and 1 at 4.4 s, and
        // the enemy stays hidden until 5.7 s.
        Assert.False(PhotonNetwork.isMessageQueueRunning);
        Engine.Run(0.1f);
        Assert.Equal("3", Text("countDownText"));
        Engine.Run(2f);
        Assert.Equal("1", Text("countDownText"));
        Assert.False(Enemy.activeSelf);
        Engine.Run(1.3f);

        int[] bot = InventoryController.instance.MultiBotItems;
        Assert.True(PhotonNetwork.isMessageQueueRunning && Enemy.activeSelf);
        Assert.InRange(Player.transform.position.x, -6f, -3f);
        Assert.InRange(Enemy.transform.position.x, 3.3f, 6.3f);
        Assert.Equal("robin", Text("playerNameText"));
        Assert.Equal(InventoryController.instance.MultiEnemyName, Text("enemyNameText"));
        Assert.Equal("helmetSprites0", Player.transform.Find("head/helmet").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("enemyHelmetSprites" + bot[1], Enemy.transform.Find("head/helmet").GetComponent<SpriteRenderer>().sprite.name);
        Assert.Equal("enemyArmorSprites" + bot[2], Enemy.transform.Find("body").GetComponent<SpriteRenderer>().sprite.name);
    }

    [Fact]
    public void DraggedArrowFliesWithTheDragsForceAndItsHitsHurtTheEnemy()
    {
        BotMatch(3);
        Engine.Run(1.1f);
        // The touch is fed by hand, one frame per phase, to see the drawn state: BowState 4 and a
        // bow angle of 18 to 19°.
        Vector2 from = Camera.main.WorldToScreenPoint(new Vector3(-2f, 0f)), to = Camera.main.WorldToScreenPoint(new Vector3(-3.5f, -0.5f));
        Input.SetTouch(from, TouchPhase.Began);
        Engine.Frame();
        Input.SetTouch(to, TouchPhase.Moved);
        Engine.Frame();
        Assert.Equal(4, Game.BowState);
        Assert.InRange(Game.PlayerBow.transform.eulerAngles.z, 18f, 19f);
        Input.SetTouch(to, TouchPhase.Ended);
        Engine.Frame();
        GameObject arrow = Thrown();
        Vector2 velocity = arrow.GetComponent<Rigidbody2D>().velocity;
        // Speed 19 to 21 and a slope of 0.25 to 0.35, about 14° to 19°, so the drag's force sets
        // the launch.
        Assert.InRange(velocity.magnitude, 19f, 21f);
        Assert.InRange(velocity.y / velocity.x, 0.25f, 0.35f);
        Assert.InRange(Game.PlayerHead.transform.eulerAngles.z, 8f, 11f);

        // A body hit takes the enemy to 50 and the arrow sticks, turning kinematic; a lower leg
        // hit then leaves 16, and a head hit scores.
        Hit(arrow, Enemy, "body");
        Assert.Equal(50f, Health("enemy"));
        Assert.True(arrow.GetComponent<Rigidbody2D>().isKinematic);
        Hit(Shoot(), Enemy, "legLowerLeft");
        Assert.Equal(16f, Health("enemy"));
        Hit(Shoot(), Enemy, "head");
        Assert.Equal("1", Text("playerScoreText"));
    }

    [Fact]
    public void NewRoundsArrowIsNotThrownBeforeItIsDrawn()
    {
        BotMatch(11);
        Hit(Shoot(), Enemy, "head");
        // Up to 200 frames wait for the next round's arrow; the GameObject converts to false while
        // there is none.
        for (int i = 0; i < 200 && !Kit.Get<GameObject>(Game, "activeArrow"); i++) Engine.Frame();
        Do("drag -2 0 -3.5 -0.5");
        Assert.False(Kit.Get<GameObject>(Game, "activeArrow").GetComponent<ArrowMovementPhoton>().isThrown);
    }

    [Fact]
    public void BotAimsAtTheHeadFiresAndItsHitsHurtThePlayer()
    {
        BotMatch(4);
        GameObject aiming = BotArrow(false);
        // The ideal angle points from the arrow to 1.8 above the player's head, negated because
        // the bot shoots leftwards.
        Vector3 aim = Game.PlayerHead.transform.position + new Vector3(0f, 1.8f, 0f) - aiming.transform.position;
        float ideal = (float)(System.Math.Atan2(-aim.y, -aim.x) * 180 / System.Math.PI);
        Engine.Frame();
        // Adding 540 before the modulo and subtracting 180 wraps the difference into -180 to 180:
        // a bow at 350° against an ideal of -10° gives 900 % 360 - 180 = 0.
        Assert.InRange((Game.EnemyBow.transform.eulerAngles.z - ideal + 540f) % 360f - 180f, -5f, 5f);
        GameObject arrow = BotArrow(true);
        Engine.Frame();
        Assert.True(arrow.GetComponent<Rigidbody2D>().velocity.x < 0f);

        // The bot's hits mirror the player's: body to 50, lower leg to 16, head scores.
        Hit(arrow, Player, "body1");
        Assert.Equal(50f, Health("player"));
        Hit(BotArrow(true), Player, "legLowerRight");
        Assert.Equal(16f, Health("player"));
        Hit(BotArrow(true), Player, "head");
        Assert.Equal("1", Text("enemyScoreText"));
    }

    [Fact]
    public void RoundsRebuildBothSidesAndTheTenthKillWins()
    {
        BotMatch(5);
        int coins = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
        Vector3 enemyAt = Enemy.transform.position, playerAt = Player.transform.position;
        Hit(Shoot(), Enemy, "head");
        Engine.Run(0.5f);
        // Half a second after the head shot the enemy's body falls freely; by 2.1 s both sides
        // stand rebuilt at new positions.
        Assert.False(Enemy.transform.Find("body").GetComponent<Rigidbody2D>().isKinematic);
        Engine.Run(1.6f);
        Assert.True(Enemy.activeSelf);
        Assert.NotEqual(enemyAt, Enemy.transform.position);
        Assert.NotEqual(playerAt, Player.transform.position);

        // Nine more kills make ten, which wins 300 coins and records 10 kills.
        Kill(true, 9);
        Assert.Equal("10", Text("playerScoreText"));
        Assert.Equal("You win!", Text("gameOverText"));
        Assert.Equal("You earned coins: 300", Text("coinEarnedText"));
        Assert.Equal(coins + 300, EncryptedPlayerPrefs.GetInt("CoinCount", 0));
        Assert.Equal(10, EncryptedPlayerPrefs.GetInt("MultiTotalKills", 0));
        Assert.InRange(EncryptedPlayerPrefs.GetInt("HoursPlayed", 0), 30, 50);
    }

    [Fact]
    public void RematchTheBotAcceptsStartsANewMatchAndHomeLeavesIt()
    {
        BotMatch(6);
        Kill(true, 10);
        // The ended controller is kept to show the rematch builds a new one; with seed 3 the bot
        // accepts within 3.1 s.
        MultiGameContPhoton ended = Game;
        Random.InitState(3);
        Do("click MultiGameContPhoton.ButtonRematchTick");
        Assert.Equal("Waiting for the opponent to answer...", Text("gameOverText"));
        Engine.Run(3.1f);
        Assert.NotSame(ended, Game);
        Assert.False(PhotonNetwork.isMessageQueueRunning);

        // No closes the leave question; with ShowAd 1, Home then Yes prints the interstitial and
        // 1.1 s later the lobby shows.
        Do("key Escape");
        Do("click MultiGameContPhoton.ButtonSureLeaveScreenNo");
        Assert.False(Kit.Get<GameObject>(Game, "sureLeaveScreen").activeSelf);
        EncryptedPlayerPrefs.SetInt("ShowAd", 1);
        Do("click MultiGameContPhoton.ButtonHome");
        Assert.Contains("interstitial shown", Output(() => Do("click MultiGameContPhoton.ButtonSureLeaveScreenYes")));
        Engine.Run(1.1f);
        Assert.Equal("Lobby", Active);
    }

    [Fact]
    public void LeftMatchReturnsToALobbyThatWaitsWithTheNameAndBackReachesMainMenu()
    {
        Boot("Lobby");
        Do("click InputField.text robin");
        Do("click LobbyPhoton.ButtonPlay");
        Engine.Run(5.7f);
        Do("key Escape");
        Do("click MultiGameContPhoton.ButtonSureLeaveScreenYes");
        // After leaving, 11 s bring back a lobby that kept the name, and Escape there opens the
        // main menu.
        Engine.Run(11f);
        Assert.Equal("Lobby", Active);
        Assert.Equal("robin", GameObject.Find("Canvas/NameInputField").GetComponent<InputField>().text);
        Do("key Escape");
        Assert.Equal("MainMenu", Active);
    }

    [Fact]
    public void LossPaysNothingRefusedRematchGoesToLobbyAndADrawPaysHundred()
    {
        BotMatch(7);
        int coins = EncryptedPlayerPrefs.GetInt("CoinCount", 0);
        // Ten bot kills lose: no coins, a "Revenge" label and 10 recorded deaths; with seed 1 the
        // bot refuses the rematch and the game returns to the lobby.
        Kill(false, 10);
        Assert.Equal("You lose!", Text("gameOverText"));
        Assert.Equal("Revenge", Text("rematchText"));
        Assert.Equal(10, EncryptedPlayerPrefs.GetInt("MultiTotalDeaths", 0));
        Random.InitState(1);
        Do("click MultiGameContPhoton.ButtonRematchTick");
        Engine.Run(3.1f);
        Assert.Equal("Your opponent ran away!", Text("gameOverText"));
        for (int i = 0; i < 200 && Active == "MultiMain"; i++) Engine.Frame();
        Assert.Equal("Lobby", Active);

        Do("click LobbyPhoton.ButtonPlay");
        Engine.Run(5.5f);
        // Nine kills each make 9 to 9; the player's arrow is released first, then both head shots
        // land in the same round, so each side reaches 10 and the draw pays 100.
        for (int i = 0; i < 9; i++) { Kill(true, 1); Kill(false, 1); }
        GameObject arrow = Shoot();
        Hit(BotArrow(true), Player, "head");
        Hit(arrow, Enemy, "head");
        Engine.Run(2.1f);
        Assert.Equal("Draw", Text("gameOverText"));
        Assert.Equal(coins + 100, EncryptedPlayerPrefs.GetInt("CoinCount", 0));
    }

    [Fact]
    public void StrongArrowsPassThroughAndCountOnce()
    {
        BotMatch(10, ArrowType.Strong);
        Assert.Equal(ArrowType.Strong, BotController.instance.BotArrowType);

        // One strong arrow passes through body and leg but hurts only once, leaving 50, and keeps
        // flying; the bot's strong arrow does the same.
        GameObject arrow = Shoot();
        Hit(arrow, Enemy, "body");
        Hit(arrow, Enemy, "legLowerLeft");
        Assert.Equal(50f, Health("enemy"));
        Assert.False(arrow.GetComponent<Rigidbody2D>().isKinematic);
        GameObject botArrow = BotArrow(true);
        Hit(botArrow, Player, "body1");
        Hit(botArrow, Player, "legLowerLeft");
        Assert.Equal(50f, Health("player"));
        Assert.False(botArrow.GetComponent<Rigidbody2D>().isKinematic);
    }

    [Fact]
    public void FlamedArrowBurnsOnAfterTheHit()
    {
        BotMatch(9, ArrowType.Flamed);
        // A flamed leg hit leaves about 65, and 0.6 s later the burn has taken it to 54 to 57.
        Hit(Shoot(), Enemy, "legLowerRight");
        Assert.InRange(Health("enemy"), 64f, 66f);
        Engine.Run(0.6f);
        Assert.InRange(Health("enemy"), 54f, 57f);
    }
}
